/*
 * Shows a pilot speech bubble beside a titan, with the pilot's face, a localized line and an
 * arrow, and keeps it at the titan's screen position every frame. initBubble picks the text and
 * side, and LateUpdate follows the titan and closes the bubble on a short tap outside tutorial
 * mode. hide may also advance the tutorial. In tutorial mode the bubble closes itself after three
 * seconds instead of on tap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityServiceLocator;

public class PilotBubbleControl : MonoBehaviour {
	public GameObject[] arrows;
	public GameObject bubble;
	public Image pilotFace;
	public Text text;

	RectTransform _bubbleRectTransform;
	Transform _currentTitan;

	Vector3 _addPosition;

	bool _show;

	public static PilotBubbleControl instance;

	TutorialStepTouchScreen _currentTouchStep;

	bool _ommitGoToNextStep;


	void OnDestroy() {
		bubble = null;
		text = null;
		_bubbleRectTransform = null;
		_currentTitan = null;

		CleanUpUtils.CleanUp(ref arrows);
		CleanUpUtils.CleanUp(ref pilotFace);

		if (instance == this) {
			instance = null;
		}
	}

	void Awake() {
		instance = this;
		_bubbleRectTransform = bubble.GetComponent<RectTransform>();
	}


	bool forTutorial, forcedown;

	public void initBubble(string pilotName, GameObject titan, bool forTutorial = false, string speachText = "", TutorialStepTouchScreen touch = null, bool ommitGoToNextTutorialStep = false, bool forcedown = false) {

		this.forTutorial = forTutorial;
		this.forcedown = forcedown;
		_ommitGoToNextStep = ommitGoToNextTutorialStep;

		// Random.Range with int bounds excludes the maximum, so rand is 1, 2 or 3 and forms keys
		// ending in 01 to 03.
		int rand = UnityEngine.Random.Range(1, 4);
		string theText = speachText;
		// Outside PvP, boss levels replace any given text with a boss line, even in tutorial mode;
		// otherwise only tutorial mode keeps speachText.
		if (!MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.isBoss) {
			theText = string.Format("tid_pilots_{0}_boss_sentence_0{1}", pilotName, rand);
		} else if (!forTutorial) {
			theText = string.Format("tid_pilots_{0}_sentence_0{1}", pilotName, rand);
		}

		bubble.SetActive(true);
		pilotFace.sprite = pilotName == "mentor" ? SharedImagesManagerEx.Instance.mentorIcon.Sprite : SharedImagesManagerEx.Instance.GetPilotPhoto(pilotName);
		
		text.text = LocalizationManager.Instance.GetText(theText);
		
		_currentTitan = titan.transform;
		
		findInitialPosition(_currentTitan);
		updatePosition();

		// A touch step stays stored until hide, and while one is stored hide does not advance the
		// tutorial.
		if (forTutorial && touch != null) {
			_currentTouchStep = touch;
			touch.Start();
		}

		if (forTutorial) {
			Invoke("hide", 3.0f);
		}

		_show = true;
	}

	/// <summary>
	/// Picks one of two layouts. If the titan's screen y is in the top 35% of the scaled height, or
	/// forcedown is set, arrow 1 shows with an offset down and right; otherwise arrow 0 shows with
	/// an offset up and right. On a 1000x1000 screen at scale 1 these offsets are (180, -90) and
	/// (180, 220). At least four arrows are needed.
	/// </summary>
	void findInitialPosition(Transform titan) {
		Vector3 screenPos = Tools.GetScreenPositionFromWorldPosition(titan.position, 0f);
		float scale = (Constants.ScreenWidth / Screen.width);
		if (screenPos.y >= Screen.height * scale - Screen.height * scale * 0.35f || forcedown) {
			arrows[0].SetActive(false);
			arrows[1].SetActive(true);
			arrows[2].SetActive(false);
			arrows[3].SetActive(false);
			_addPosition = new Vector3(Screen.width * scale * 0.18f, -(Screen.height * scale * 0.09f), 0);
		} else {
			arrows[0].SetActive(true);
			arrows[1].SetActive(false);
			arrows[2].SetActive(false);
			arrows[3].SetActive(false);
			_addPosition = new Vector3(Screen.width * scale * 0.18f, Screen.height * scale * 0.22f, 0);
		}
	}

	public void hide() {
		bubble.SetActive(false);
		_show = false;
		// Advances the tutorial only when not told to skip it and when no touch step was started
		// for this bubble.
		if (!_ommitGoToNextStep && TutorialManager.instance.active && _currentTouchStep == null) {
			TutorialManager.instance.GoToNextStep();
		}

		_currentTouchStep = null;
	}

	void LateUpdate() {
		if (!_show) {
			return;
		}

		if (!forTutorial && _currentTitan == null) {
			hide();
			return;
		}

		updatePosition();

		if (!forTutorial && Input.touchCount == 1) {
			Touch theTouch = Input.GetTouch(0);

			if ((theTouch.phase == TouchPhase.Ended)
				&& (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)) {
				hide();
			}
		}
	}

	public void updatePosition() {
		_bubbleRectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(_currentTitan.position, 0) + _addPosition;
	}
}
