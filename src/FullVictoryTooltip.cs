/*
 * Keeps a full-victory badge 170 units above a world target's screen position each Update, and
 * opens the full-victory tooltip when pressed.
 */
using UnityEngine;

public class FullVictoryTooltip : MonoBehaviour
{
    Transform target;
    private RectTransform _rectTransform;

    public FullVictoryTooltip(){
    }

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Must run before the first Update, since updatePosition reads target.
    /// </summary>
    public void Init(Transform aTarget)
    {
        this.target = aTarget;
    }

    public void updatePosition()
    {
        Vector3 vtmp = Tools.GetScreenPositionFromWorldPosition(this.target.position, 0);
        Vector2 v = new Vector2(vtmp.x, vtmp.y);
        // Only x and y of the screen point are used, lifted 170 units so the badge clears the
        // target.
        this._rectTransform.anchoredPosition3D = v + Vector2.up * 170;
        this._rectTransform.localRotation = Quaternion.Euler(0, 0, 0);

    }

    public void Pressed()
    {
        PopupManager.Instance.ShowFullVictoryTooltip();
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }

    void Update()
    {
        updatePosition();
    }
}
