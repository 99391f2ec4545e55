/*
 * Sinks a platform as its panel nears the screen's horizontal center, and shows a locked alert
 * when pressed.
 */
using UnityEngine;

public class LockedTitanPanel : MonoBehaviour
{
    public Transform platform;

    public Vector3 initialPos;

    // Use this for initialization
    void Start()
    {
        initialPos = platform.localPosition;
    }

    public void Pressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_hangar_locked_title"), LocalizationManager.Instance.GetText("tid_hangar_locked_desc"));
    }

    void Update()
    {
        Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.GetChild(0).position);

        float distMiddle = pos.x - Screen.width / 2f;

        // The factor is 1 at the center and 0 at 300 pixels or more; 150 pixels off gives 0.5 and
        // lowers the platform 75 units.
        float factor = 1 - Mathf.Clamp(Mathf.Abs(distMiddle) / 300, 0, 1);

        float y = Mathf.Lerp(initialPos.y, initialPos.y - 150, factor);
		
		platform.localPosition = new Vector3(initialPos.x, y, initialPos.z);
    }
}
