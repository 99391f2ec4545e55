/*
 * Pins a text label over a world point: Init stores the point and text, and every LateUpdate maps
 * that point to screen space and moves the RectTransform there.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHang : MonoBehaviour
{
    private Vector3 target;
    private RectTransform _rectTransform;
    private Text text;

    void Awake()
    {
        _rectTransform=GetComponent<RectTransform>();
        text=_rectTransform.Find("Text").GetComponent<Text>();
    }

    public void Init(Vector3 aTarget,string txt)
    {
        target = aTarget;
        text.text=txt;
        // Places the label at once instead of waiting for this frame's LateUpdate.
        LateUpdate();
    }

    public void updatePosition()
    {
        Vector3 screenPosition=Tools.GetScreenPositionFromWorldPosition(target, 0);
        _rectTransform.anchoredPosition3D=screenPosition;
        _rectTransform.localRotation=Quaternion.Euler(0, 0, 0);
    }

    private void LateUpdate()
    {
        updatePosition();
    }
}
