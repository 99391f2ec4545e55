/*
 * Message panel that shows its text in Start and drifts up 100 units over 2 seconds. It destroys
 * itself when the tween ends or when its fade reaches 0.1 alpha, whichever comes first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInvalidDestinationPanelControl : TimeScaleIndependentComponent {

	public string text;
	
	private Text _myText;
	private float _alpha = 1f;
	
	private float _countTimeToStartFadeOut = .1f;
	
	void Awake () {
		_myText = transform.Find("Text").GetComponent<Text>();
	}
	
	void Start () {
		_myText.text = text;
		
		RectTransform _randomTransform = GetComponent<RectTransform>();
		LeanTween.move(_randomTransform, new Vector2(_randomTransform.anchoredPosition.x, _randomTransform.anchoredPosition.y+100), 2f).setEase(LeanTweenType.linear).setOnComplete(destroyOnComplete);
	}
	
	private void destroyOnComplete() {
		Destroy(gameObject);
	}
	
	void LateUpdate () {
		// Calls the base Update to refresh deltaTime, which the countdown below depends on.
		base.Update();
		
		// At ten times speed, the 0.1 delay lasts about 0.01 seconds.
		_countTimeToStartFadeOut -= deltaTime*10;
		if(_countTimeToStartFadeOut > 0) {
			return;
		}
		
		_alpha = Mathf.Lerp(_alpha, 0, .03f);
		
		_myText.color = new Color(_myText.color.r, _myText.color.g, _myText.color.b, _alpha);
		
		// At 3% per frame, alpha falls from 1 to 0.1 after about 76 frames.
		if(_alpha <= .1f) {
			destroyOnComplete();
		}
	}
}
