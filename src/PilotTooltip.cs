/*
 * Follows a world-space target on screen, showing a pilot's photo and a frame tinted by pilot
 * level. Init looks up both by pilot key, and LateUpdate re-projects the target every frame,
 * placing the tooltip distance units above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PilotTooltip : MonoBehaviour
{
    public float distance = 240;
    public Image img;
    public Image frameColor;
    Transform target;
    RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void Init(Transform aTarget, string pilot)
    {
        target = aTarget;

        img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot, true);

        frameColor.color = GameDataManager.Instance.pilots[pilot].GetPilotLevelColor();
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so the target has already moved for this frame. Init
        // must set target before the first frame, or target.position throws.
        updatePosition();
    }

    public void updatePosition()
    {
        Vector2 pos = Tools.GetScreenPositionFromWorldPosition(target.position);
        _rectTransform.anchoredPosition3D = pos + Vector2.up * distance;
        _rectTransform.localRotation = Quaternion.Euler(0, 0, 0); //Deshacemos la rotacion del padre para que siempre este mirando a la cam!
    }
}
