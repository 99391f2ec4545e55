/*
 * Pins a boss marker over a world target's screen position each LateUpdate, with a back sprite and
 * a lights sprite chosen by the boss id in Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossIcon : MonoBehaviour
{
    public Sprite[] icons;
    public Sprite[] lights;
    public Transform target;
    private RectTransform _rectTransform;
    
	public BossIcon(){
	}

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Ids count from 1, so id maps to index id-1. Any id at or above the array length is clamped
    /// to the last sprite. For example, with 4 icons, id 7 becomes 4 and uses index 3.
    /// </summary>
    public void Init(int id)
    {
        if (id >= icons.Length)
        {
            id = icons.Length;
        }

        this.transform.Find("Back").GetComponent<Image>().sprite = icons[id - 1];
        this.transform.Find("Back").Find("Lights").GetComponent<Image>().sprite = lights[id - 1];
    }

    void LateUpdate()
    {
        updatePosition();
    }

    public void updatePosition()
    {
        
        this._rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this.target.position, 0);
        // Rotation is reset so the icon stays upright.
        this._rectTransform.localRotation = Quaternion.Euler(0, 0, 0);

    }

    
}
