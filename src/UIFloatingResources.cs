/*
 * Shows titanium, uranium and credit amounts in a given color. Labels for zero amounts are hidden.
 * The group rises 100 units over 1.2 seconds, after which LeanTween destroys it. The text starts
 * fading after 0.2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIFloatingResources : MonoBehaviour {

	public Vector3 positionWorld;
	
	public Text lblTitanium;
	public Text lblUranium;
	public Text lblCredits;
	
	public GameObject rootTitanium;
	public GameObject rootUranium;
	public GameObject rootCredits;
	
	private RectTransform _myTransform;
	
	private float _alpha = 1f;
	private float _countTimeToStartFadeOut = .2f;

	
	void Awake () {
		_myTransform = GetComponent<RectTransform>();
	}
	
	public void Init (int t, int u, int c, Color color) {	
		
		lblTitanium.text = Tools.GetFormatedNumberString(t);
		lblUranium.text = Tools.GetFormatedNumberString(u);
		lblCredits.text = Tools.GetFormatedNumberString(c);
		
		rootTitanium.gameObject.SetActive(t != 0);
		rootUranium.gameObject.SetActive(u != 0);
		rootCredits.gameObject.SetActive(c != 0);
		
		lblTitanium.color = color;
		lblUranium.color = color;
		lblCredits.color = color;

		// Destroy-on-complete removes the object when the rise ends, whatever alpha the fade has
		// reached.
		LeanTween.moveLocalY(_myTransform.gameObject, _myTransform.localPosition.y + 100, 1.2f).setDestroyOnComplete(true);
	}

	void LateUpdate () {

		_countTimeToStartFadeOut -= Time.deltaTime;
		
		if(_countTimeToStartFadeOut > 0) {
			return;
		}
		
		// Drops 3% of the remaining alpha per frame: 1 → 0.97 → 0.94.
		_alpha = Mathf.Lerp(_alpha, 0, .03f);
		lblTitanium.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
		// Uranium and credits take their RGB from the titanium label, so all three keep titanium's
		// color while fading.
		lblUranium.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
		lblCredits.color = new Color(lblTitanium.color.r, lblTitanium.color.g, lblTitanium.color.b, _alpha);
	}
}
