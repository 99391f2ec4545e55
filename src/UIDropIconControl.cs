/*
 * Moves a dropped artifact icon to screen point (60, ScreenHeight - 60) over 1.2 seconds, fading
 * it meanwhile. On arrival DropsManager decides whether to keep it. A kept icon is reparented to
 * the artifacts panel at full opacity; otherwise it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIDropIconControl : MonoBehaviour {

	public Artifact myDropClass;
	public Text myNumber;
	public Image myImage;
	
	private float _countTimeToStartFadeOut = .5f;
	private float _alpha = 1f;
	private bool _collected;

	private void OnDestroy() {
		myDropClass = null;
		myNumber = null;
		CleanUpUtils.CleanUp(ref myImage);
	}
	
	// Use this for initialization
	void Start () {
		// Estimated time keeps the move running when time scale is 0.
		LeanTween.move(GetComponent<RectTransform>(), new Vector2(60, Constants.ScreenHeight-60), 1.2f).setOnComplete(onCompleteMove).setEase(LeanTweenType.easeInOutCubic).setUseEstimatedTime(true);
	}
	
	public void onCompleteMove() {
		
		if(DropsManager.instance.collectDrop(this)) {
			_collected = true;
			transform.SetParent(UIManager.instance.panelArtifacts.transform);
			transform.localScale = Vector3.one;
			myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, 1f);
		}
		else {
			Destroy(gameObject);
		}
	}
	
	void Update () {
		if(_collected) {
			return;
		}
		// Time.deltaTime is 0 while paused, so the fade does not start during a pause.
		_countTimeToStartFadeOut -= Time.deltaTime;
		
		if(_countTimeToStartFadeOut > 0) {
			return;
		}
		
		// Eases 14% toward zero each frame, for example 1 → 0.86 → 0.74. The fade speed therefore
		// depends on frame rate.
		_alpha = Mathf.Lerp(_alpha, 0, .14f);
		myImage.color = new Color(myImage.color.r, myImage.color.g, myImage.color.b, _alpha);
	}
}
