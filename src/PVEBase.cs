/*
 * Keeps the most recently awakened base widget in a static slot, records the background's starting
 * height along with random timing offsets when it starts, and shows a level number when asked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVEBase : MonoBehaviour
{
    public static PVEBase instance;
    public float alphaSpeed = 1.0f;
    public float movementSpeed = 1.0f;
    public float verticalMovement = 50.0f;

    public Image bg;
    public Image img;
    public Text levelText;

    float currentAlphaTime;
    float currentMovementTime;
    float initialY;

    void OnDestroy()
    {
        levelText = null;

        CleanUpUtils.CleanUp(ref bg);

        CleanUpUtils.CleanUp(ref img);
    
        // The static slot is cleared only while it still points at this object, so destroying an
        // older copy after a newer one has awoken leaves the newer reference in place.
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        currentAlphaTime = Random.Range(0.0f, 1.0f);
        currentMovementTime = Random.Range(0.0f, verticalMovement);

        initialY = bg.rectTransform.anchoredPosition.y;


    }

    public void SetLevel(int level)
    {
        levelText.text = level.ToString();
    }
}
