/*
 * Pins a UI arrow over a world-space target by converting the target's position to screen space
 * each LateUpdate, while a looping tween bobs its Back child up and down.
 */
using UnityEngine;

public class ArrowPvE : MonoBehaviour {
    public Transform target;
    private RectTransform _rectTransform;
    
	public ArrowPvE(){
	}

    void Awake()
    {
        // The bob distance scales with the screen: on a 1080-pixel-high screen the Back child
        // rises 43.2 units over 0.7 s, then ping-pongs back.
        _rectTransform = GetComponent<RectTransform>();
        // up-down effect
        LeanTween.move(transform.Find("Back").GetComponent<RectTransform>(), transform.Find("Back").GetComponent<RectTransform>().anchoredPosition + Vector2.up * (Screen.height / 25f), 0.7f).setEase(LeanTweenType.linear).setLoopPingPong();
    }

    void LateUpdate()
    {
        updatePosition();
    }

    public void updatePosition()
    {
        
        // Rotation is reset each frame so the arrow stays upright whatever its parent does.
        this._rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this.target.position, 0);
        this._rectTransform.localRotation = Quaternion.Euler(0, 0, 0);

    }
}
