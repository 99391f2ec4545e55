/*
 * Floating damage label that rises above a world position and, after 0.6 seconds, fades toward 0.2
 * alpha. OnEnable resets position, color and timers, so a re-enabled object starts fresh.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIFloatingDamageNumberControl : TimeScaleIndependentComponent {

	private const float InitialAlpha = 1f;
	private const float AlphaDecreaseSpeed = .03f;
	private const float TargetAlpha = .2f;

	public Vector3 positionWorld;
		
	private Text _myText;
	private RectTransform _rectTransform;
	private Transform _transform;
	private float _addY = 0;
	
	private Vector3 _lastPosition;
	
	private GameObject _go;
	
	/// <summary>
	/// A negative value means inactive: Update does nothing until SetDamage stores a non-negative
	/// amount. SetTid alone does not start the motion.
	/// </summary>
	public float damage = -1;
	
	public float _alpha = 1f;
	private float _countTimeToStartFadeOut = .6f;

	private Color _initialColor;
	
	protected override void Awake () {
		base.Awake();
		_go = gameObject;
		_myText = GetComponent<Text>();
		_rectTransform = GetComponent<RectTransform>();
		_transform = GetComponent<Transform>();
		_initialColor = _myText.color;
	} 
	
	public RectTransform GetRectTransform() {
		return _rectTransform;
	}

    public void SetTid(string tid) {
        _myText.text = LocalizationManager.Instance.GetText(tid);
    }
	
	public void SetDamage(float damage) {
		this.damage = damage;
		// Shows the negated value with one decimal: SetDamage(12.34) displays "-12.3".
		_myText.text = (-damage).ToString("F1");
	}
	
	void OnEnable() {
		_addY = 0;
		_myText.color = _initialColor;
		_alpha = 1f;
		_countTimeToStartFadeOut = .6f;
	}

	public void UpdatePosition() {
		// Rises Screen.height/7 per second on top of a Screen.height/10 offset. For a 1080 px
		// screen, it starts 108 px up and climbs about 154 px per second. Scaled time stops the
		// rise while paused.
		_addY += Screen.height * Time.deltaTime / 7f;
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(positionWorld, Screen.height/10f+_addY);
	}
	
	protected override void Update () {
		base.Update();
		
		if(damage < 0) {
			return;
		}

		UpdatePosition();

		// Uses the base class deltaTime rather than Time.deltaTime.
		_countTimeToStartFadeOut -= deltaTime;
		if(_countTimeToStartFadeOut > 0) {
			return;
		}
		
		// Moves 3% of the remaining gap each frame toward 0.2, so alpha approaches but never falls
		// below 0.2.
		_alpha = Mathf.Lerp(_alpha, TargetAlpha, AlphaDecreaseSpeed);
		_myText.color = new Color(_initialColor.r, _initialColor.g, _initialColor.b, _alpha);
	}
}
