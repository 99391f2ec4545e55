/*
 * Singleton that shows or hides the loading tip panel. Each time it is shown, it picks a random
 * tip key.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingPanelText : MonoBehaviour {
	
	public GameObject panel;
	public Text text;
	
	public static UILoadingPanelText instance;
	
	private void OnDestroy() {
		panel = null;
		text = null;
		if (instance==this) {
			instance = null;
		}	
	}
	void Awake () {
		instance = this;
	}
	
	public void ShowHide(bool isOn) {
	
		panel.SetActive(isOn);
		
		if(isOn) {
			
			// The integer upper bound is exclusive, so keys range from tid_loading_text_1 to
			// tid_loading_text_15.
			int _ran = Random.Range(0, 15);
			text.text = LocalizationManager.Instance.GetText("tid_loading_text_"+(_ran+1));
		}
	}
}
