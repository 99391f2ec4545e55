/*
 * Shows a stats panel for a selected defense, with its icon, localized texts and four bar-style
 * ratings. The panel is either pinned horizontally to a given UI element or made to follow a
 * turret's screen position each frame. initStatsPanel opens the panel and sets the shared flags,
 * LateUpdate repositions it and closes it on a short single tap, and hide turns it off. The
 * _blockNextClick flag makes the first qualifying tap after opening only arm closing, so that tap
 * does not close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityServiceLocator;

public class PanelDefensesStatsControl : MonoBehaviour {
	RectTransform _rectTransform;
	GameObject _statsPanel;

	Transform _currentTurret;

	Vector3 _addPosition;

	bool _show;
	bool _blockNextClick;
	bool _pve;

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one other code reaches; OnDestroy clears
	/// it only if it still points at this object.
	/// </summary>
	public static PanelDefensesStatsControl instance;

	void OnDestroy() {
		_rectTransform = null;
		_statsPanel = null;
		_currentTurret = null;

		if (instance == this) {
			instance = null;
		}
	}

	void Awake() {
		instance = this;
		_rectTransform = GetComponent<RectTransform>();
		_statsPanel = transform.Find("PanelDefensesStats").gameObject;
	}	

	/// <summary>
	/// A non-null rectT wins and only its x is copied, so the panel keeps its own y. Otherwise a
	/// turret makes the panel track it. With neither, the panel stays where it last was.
	/// </summary>
	public void initStatsPanel(DefensesDescriptionClass stats, Sprite icon, GameObject turret, bool pve = false, RectTransform rectT = null) {	
		// With pve true, LateUpdate neither tracks a turret nor closes the panel for a missing
		// one.
		_pve = pve;	
		_statsPanel.SetActive(true);

		if (rectT != null) {
			_rectTransform.anchoredPosition = new Vector2(rectT.anchoredPosition.x, _rectTransform.anchoredPosition.y);
		} else if (turret) {
			_currentTurret = turret.transform;
			setPostionDependingOnTurretPosition(turret);
			updatePosition();
		}
		
		Image sprite = _statsPanel.transform.Find("Icon").GetComponent<Image>();
		sprite.sprite = icon;
		sprite.SetNativeSize();

		Image attackType = _statsPanel.transform.Find("IconAttack").GetComponent<Image>();
		// The attack-type icon is looked up by the localized type text rather than the raw key,
		// and is hidden when the lookup yields no sprite.
		attackType.sprite = SharedImagesManagerEx.Instance.GetAttackType(LocalizationManager.Instance.GetText(stats.type));
		UIHelper.SetNativeSizeEx(attackType, EUIHelperImageSize.NativeSize);
		attackType.enabled = attackType.sprite != null;
		
		_statsPanel.transform.Find("Name").GetComponent<Text>().text	  = LocalizationManager.Instance.GetText(stats.name);
		_statsPanel.transform.Find("TypeEdit").GetComponent<Text>().text = LocalizationManager.Instance.GetText(stats.type);
		_statsPanel.transform.Find("Desc").GetComponent<Text>().text	  = LocalizationManager.Instance.GetText("tid_description_" + stats.technicalName);
		
		SetThePower(_statsPanel.transform.Find("Damage").Find("Grid"), stats.damage);
		SetThePower(_statsPanel.transform.Find("Range").Find("Grid"), stats.range);
		SetThePower(_statsPanel.transform.Find("Cadency").Find("Grid"), stats.cadency);
		SetThePower(_statsPanel.transform.Find("Armor").Find("Grid"), stats.armor);

		// Resetting the shared drag amount makes the tap checks in LateUpdate start from no
		// movement.
		CameraControl.DELTA_MOVE = 0f;

		_blockNextClick = true;
		_show = true;
	}

	/// <summary>
	/// Lights the first N of four fills in the grid: VERY HIGH 4, HIGH 3, MEDIUM 2, LOW 1, NONE 0.
	/// The match ignores case, so "High" lights three. Any other string leaves the fills as they
	/// were, and a null power throws on ToUpper. The grid needs at least four children, each with
	/// Back/Fill.
	/// </summary>
	private void SetThePower(Transform grid, string power) {
		switch (power.ToUpper()) {
			case "VERY HIGH":
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(true);
				break;
			case "HIGH":
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case "MEDIUM":
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case "LOW":
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
			case "NONE":
				grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
				grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Compares the turret's screen y with 65% of the scaled screen height. For scale 1 and height
	/// 1000 the cutoff is 1000 - 350 = 650, so y 700 puts the panel 249 units below its anchor and
	/// y 400 puts it 249 above.
	/// </summary>
	void setPostionDependingOnTurretPosition(GameObject turret) {
		Vector3 screenPos = Tools.GetScreenPositionFromWorldPosition(turret.transform.position, 0f);
		float scale = (Constants.ScreenWidth / Screen.width);

		if (screenPos.y >= Screen.height * scale - Screen.height * scale * 0.35f) {
			_statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -249);
		} else {
			_statsPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 249);
		}
	}

	void findInitialPosition(Transform defense)
	{
		_addPosition = Vector3.zero;
	}

	public void hide() {
		_statsPanel.SetActive(false);
		_show = false;
	}

	void LateUpdate() {
		if (!_show) {
			return;
		}

		// Outside pve, a destroyed or never-set turret closes the panel; Unity's null comparison
		// also catches destroyed objects.
		if (_currentTurret == null && !_pve) {
			hide();
			return;
		}

		if (!_pve) {
			updatePosition();
		}

		// A tap closes the panel only when a single touch ends and the shared drag amount is
		// within 22, so camera drags do not count as taps.
		if (!_blockNextClick && Input.touchCount == 1) {
			Touch theTouch = Input.GetTouch(0);

			if ((theTouch.phase == TouchPhase.Ended)
				&& (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)) {
				hide();
				return;
			}
		}

		// This runs after the close check, so the tap that clears the block cannot also close the
		// panel in the same frame; the next such tap will.
		if (Input.touchCount == 1) {
			Touch firstTouch = Input.GetTouch(0);

			if ((firstTouch.phase == TouchPhase.Ended)
				&& (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22)) {

				_blockNextClick = false;
			}
		}
	}

	/// <summary>
	/// Needs _currentTurret to be set; the offset is added to the converted screen position.
	/// </summary>
	public void updatePosition() {
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(_currentTurret.position, 0) + _addPosition;
	}
}
