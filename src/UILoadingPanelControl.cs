/*
 * Two-door loading curtain. showHide(true) slides both doors to the center and shakes the panel,
 * then onCompleteShow runs callback at once or after waitBeforeCallback. showHide(false) slides
 * the doors outward, and onCompleteHide runs both hide callbacks and then deactivates the panel.
 * Static flags set before a scene load tell the next scene's panel to start closed, and Start
 * clears them.
 */
using UnityEngine;
using System;
using System.Collections;

public class UILoadingPanelControl : MonoBehaviour {

	public delegate void CallBack();
	
	public CallBack callback;
	public CallBack callbackWhenHide;
	
	public GameObject _panel;
	private RectTransform _doorRight;
	private RectTransform _doorLeft;
	public Action callWhenHiden;
	
	
	/// <summary>
	/// Awake overwrites this with 0.3, so callers must set it after Awake. A value of exactly 0
	/// skips the coroutine.
	/// </summary>
	public float waitBeforeCallback = 0.2f;

	public static bool SHOW_ON_LOAD;
	public static bool DO_NOT_HIDE_ON_LOAD;
	
	public static UILoadingPanelControl instance;
	
	private void OnDestroy() {
		callbackWhenHide = null;
		callback = null;
		_panel = null;
		_doorRight = null;
		_doorLeft = null;	
		if (instance==this) {
			instance = null;
		}	
	}
	
	void Awake () {
		instance = this;
		
		waitBeforeCallback = 0.3f;
		
		_panel = transform.Find("panel").gameObject;
		
		_doorRight = _panel.transform.Find("DoorRight").GetComponent<RectTransform>();
		_doorLeft = _panel.transform.Find("DoorLeft").GetComponent<RectTransform>();
	}
	
	void Start() {
		if(SHOW_ON_LOAD) {
			
			_panel.SetActive(true);
			
			GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			_doorRight.anchoredPosition = Vector2.zero;
			_doorLeft.anchoredPosition = Vector2.zero;
			
			// In the DefenseEditor scene, or when requested, the doors stay closed after load.
			if (Application.loadedLevelName == "DefenseEditor" || DO_NOT_HIDE_ON_LOAD) {
				// do nothing :)
			} else {
				showHide(false);
			}
		} else {
			_panel.SetActive(false);
			// Parks the panel one screen width to the right, off screen.
			GetComponent<RectTransform>().anchoredPosition = new Vector2(Constants.ScreenWidth, 0);
		}
		
		SHOW_ON_LOAD = false;
		DO_NOT_HIDE_ON_LOAD = false;
	}
	
	public void showHide(bool isOn) {
		
		// Both directions first bring the root back on screen.
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		if(isOn) {
			
			if (MainMenuController.Instance != null) {
				MainMenuController.Instance.HideParticles();
			}

            // Loading tips appear only outside tutorials and the post-login map jump.
            if(!TutorialManager.instance.active && TutorialManager.instance.activeBattleTutorial != 1 && !TutorialManager.AFTER_LOGIN_GO_TO_MAP)
				UILoadingPanelText.instance.ShowHide(true);
		
			_panel.SetActive(true);
			
			LeanTween.move(_doorRight, Vector2.zero, .3f).setEase(LeanTweenType.linear).setOnComplete(ShakeTheLoadingPanel);
			LeanTween.move(_doorLeft, Vector2.zero, .3f).setEase(LeanTweenType.linear);

            ChatManager.Instance.Hide();
		} else {
			UILoadingPanelText.instance.ShowHide(false);
			
			// Each door travels ScreenWidth/1.6 outward: 1200 units for a 1920-wide screen.
			LeanTween.move(_doorRight, new Vector2(Constants.ScreenWidth/1.6f, 0), 1f).setEase(LeanTweenType.easeInExpo).setOnComplete(onCompleteHide);
			LeanTween.move(_doorLeft, new Vector2(-Constants.ScreenWidth/1.6f, 0), 1f).setEase(LeanTweenType.easeInExpo);

            // Chat returns only in the main menu with no hangar jump, open building, battle
            // manager or battle tutorial.
            if(MainMenuStaticVariables.inMainMenu && !GlobalVariables.Map.GO_TO_HANGAR && MegaManager.Instance.currentPlayerBuilding == null 
               && MegaManagerBattle.instance == null && TutorialManager.instance.activeBattleTutorial == 0) {
                ChatManager.Instance.Show();
            }
		}
	}
	
	private void ShakeTheLoadingPanel() {
		// The completion target is this object, so onCompleteShow runs here rather than on the
		// shaken panel.
		iTween.ShakeRotation(_panel,iTween.Hash("x",0f, "y",0f, "z", 3.1f, "time", 0.4f, "oncomplete","onCompleteShow", "oncompletetarget", gameObject));
	}
	
	private void onCompleteShow() {
		
		if(callback != null) {
			if(waitBeforeCallback == 0f)
				callback();
			else
				StartCoroutine(WaitBeforeCallback());
		
		}
	}
	
	private IEnumerator WaitBeforeCallback() {	
		// WaitForSeconds uses scaled time and does not finish while Time.timeScale is 0.
		yield return new WaitForSeconds(waitBeforeCallback);
		callback();
	}

	private void onCompleteHide() {

		if(callbackWhenHide != null)
			callbackWhenHide();

        if (callWhenHiden != null)
            callWhenHiden();

		_panel.SetActive(false);

	}
}
