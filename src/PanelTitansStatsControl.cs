/*
 * Shows a stats panel for a selected titan: a star rating from its four part categories, its
 * power, and the pilot's photo, level and progress toward the next level. It works like the
 * defense panel. initStatsPanel opens it and arms the tap logic, LateUpdate follows the titan
 * while it exists and closes on the second short single tap, and hide turns it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTitansStatsControl : MonoBehaviour {
	RectTransform _rectTransform;
	GameObject _statsPanel;

	Transform _currentTitan;

	Vector3 _addPosition;

	bool _show;
	bool _blockNextClick;

	public GameObject stars;
	public Text powerText;
	public Slider xpSlider;
	public Text levelText;
	public Image pilotIcon;

	public static PanelTitansStatsControl instance;

	void OnDestroy() {
		_rectTransform = null;
		_statsPanel = null;
		_currentTitan = null;

		stars = null;
		powerText = null;
		xpSlider = null;
		levelText = null;
		CleanUpUtils.CleanUp(ref pilotIcon);

		if (instance == this) {
			instance = null;
		}
	}

	void Awake() {
		instance = this;
		_rectTransform = GetComponent<RectTransform>();
		_statsPanel = transform.Find("PanelTitansStats").gameObject;
	}

	public void initStatsPanel(Titan titan, PlayerPilot pilot, GameObject tObj) {
		_statsPanel.SetActive(true);

		if (tObj) {
			_currentTitan = tObj.transform;
			updatePosition();
		}

		CameraControl.DELTA_MOVE = 0f;

		// Each part's category enum is shifted by one and summed, then divided by four. Four parts
		// at category 0 give 4, or 1 star; categories 2, 2, 1, 1 give 10, or 2.5 stars.
		int power = (int)titan.body.titanPart.titanCategory + 1 + ((int)titan.legs.titanPart.titanCategory + 1) + ((int)titan.arm_left.titanPart.titanCategory + 1) + ((int)titan.arm_right.titanPart.titanCategory + 1);

		Utils.ChangeStars(stars, power / 4f);

		powerText.text = titan.power.ToString();
		pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot.name);

		int lvl = pilot.level;
		int xp = pilot.xp;
		int previous_level_xp = 0;
		xpSlider.value = 0;
		// Progress is the fraction of XP earned within the current level. At level 3 with
		// getXP(2)=100, getXP(3)=250 and xp 175, the slider gets (175-100)/(250-100) = 0.5. At
		// level 1 or below the base is zero, and equal thresholds would divide by zero.
		if (lvl <= 1) {
			previous_level_xp = 0;
			xpSlider.value = (float)xp / (float)GameDataManager.Instance.pilots[pilot.name].getXP(lvl);
		} else {
			previous_level_xp = GameDataManager.Instance.pilots[pilot.name].getXP(lvl - 1);
			xpSlider.value = ((float)xp - previous_level_xp) / ((float)GameDataManager.Instance.pilots[pilot.name].getXP(lvl) - previous_level_xp);
		}

		levelText.text = LocalizationManager.Instance.GetText("tid_level") + " " + lvl.ToString();

		_blockNextClick = true;
		_show = true;
	}

	void setPostionDependingOnTitanPosition(GameObject turret) {
		Vector3 screenPos = Tools.GetScreenPositionFromWorldPosition(turret.transform.position, 0f);
		float scale = (Constants.ScreenWidth / Screen.width);

		if (screenPos.y >= Screen.height * scale - Screen.height * scale * 0.35f) {
			_statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -287);
		} else {
			_statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 287);
		}
	}

	public void hide() {
		_statsPanel.SetActive(false);
		_show = false;
	}

	void LateUpdate() {
		if (!_show) {
			return;
		}

		// A missing titan does not close this panel; the panel just stops moving.
		if (_currentTitan) {
			updatePosition();
		}

		if (!_blockNextClick && Input.touchCount == 1) {
			Touch theTouch = Input.GetTouch(0);

			if ((theTouch.phase == TouchPhase.Ended)
				&& (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)) {
				hide();
				return;
			}
		}

		// Clearing the block after the close check means the first ended tap after opening only
		// arms closing.
		if (Input.touchCount == 1) {
			Touch firstTouch = Input.GetTouch(0);

			if ((firstTouch.phase == TouchPhase.Ended)
				&& (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)) {

				_blockNextClick = false;
			}
		}
	}

	public void updatePosition() {
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(_currentTitan.position, 0) + _addPosition;
	}
}
