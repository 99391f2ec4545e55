/*
 * Floating text that Init colors and moves up 250 units over 1.2 seconds. It fades toward zero
 * alpha starting 0.2 seconds after creation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingText : MonoBehaviour {
	public Vector3 positionWorld;

	private Text _myText;
	private RectTransform _myTransform;
	
	private float _alpha = 1f;
	private float _countTimeToStartFadeOut = .2f;
	
	void Awake () {
		_myText = GetComponent<Text>();
		_myTransform = GetComponent<RectTransform>();
	}
	
	public void Init (string s, Color color) {	
		_myText.text = s;
		_myText.color = color;
		
		LeanTween.move(_myTransform, _myTransform.anchoredPosition+ Vector2.up*250, 1.2f);
	}
	
	void LateUpdate () {
		
		_countTimeToStartFadeOut -= Time.deltaTime;
		
		if(_countTimeToStartFadeOut > 0) {
			return;
		}
		
		// Frame-based easing, so the fade speed varies with frame rate.
		_alpha = Mathf.Lerp(_alpha, 0, .03f);
		
		_myText.color = new Color(_myText.color.r, _myText.color.g, _myText.color.b, _alpha);
	}
}
