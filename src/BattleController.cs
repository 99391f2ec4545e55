/*
 * Battle building panel whose Init derives a status that ChangeStatus acts on. BATTLE and
 * NO_TITANS_BATTLE both switch the UI camera to depth-only clearing and show the loading panel,
 * whose callback loads the BattleEditor scene, while IDLE does nothing. The static forceEditor
 * flag lets other code make the next Init pick NO_TITANS_BATTLE.
 */
using UnityEngine;

public class BattleController : MenuPanelController {
	
	private BattleBuilding pb;
	
	public BattleStatus status;
	
	/// <summary>
	/// One-shot: Init clears it after reading it, so only the next Init is affected.
	/// </summary>
	public static bool forceEditor = false;
	
	protected override void OnDestroyInternal() {
		pb = null;
	}
	
	// Use this for initialization
	private void Start () {
		showUpgradePopup = true;
	}
	
	public override void Init3D(){}
	
	public override void Unload3D() {}
	
	public override bool CanUpgrade(){ return true; }
	
	public override void UpgradePreFinished() {}
	
	public override InfoPanelType GetInfoPanelType() {
		return InfoPanelType.MAIN_MENU;
	}
	
	public override void Init() {
		pb = (BattleBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.BATTLE);
		if(forceEditor) {
			status = BattleStatus.NO_TITANS_BATTLE;
			forceEditor = false;
		} else {
			status = BattleStatus.IDLE;
		}
		ChangeStatus();
	}
	
	public override void UpgradeFinished() {
	}

	public void PopupYesNoClosed(bool res) {
		// A yes answer always opens the editor without titans; a no answer enters battle only if
		// the player has a team, otherwise it falls back to the same no-titans path.
		if(res) {
			status = BattleStatus.NO_TITANS_BATTLE;
			ChangeStatus();
		} else {
			if( PlayerManager.Instance.player.HasTeam() ) {
				status = BattleStatus.BATTLE;
				ChangeStatus ();
			} else {
				status = BattleStatus.NO_TITANS_BATTLE;
				ChangeStatus ();
			}
		}
	}
	
	public override void UpgradeStarted() {
		Init();
	}
	
	public override void PopupOpened() {}
	
	public override void PopupClosed() {}
	
	public override void OnExit() {
		this.initialized = false;
	}

	public void EasyPressed() {
	}

	public void MediumPressed() {
	}

	public void HardPressed() {
	}
	
	private void ChangeStatus() {
		if(this.status == BattleStatus.BATTLE) {
			CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
			UILoadingPanelControl.instance.callback = goToBattleScene;
			UILoadingPanelControl.instance.showHide(true);
		} else if(this.status == BattleStatus.NO_TITANS_BATTLE) {
			CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
			UILoadingPanelControl.instance.callback = goToBattleScene;
			UILoadingPanelControl.instance.showHide(true);
		}
	}

	private void goToBattleScene() {
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}
	
	public override bool HomePressed() {
		// Clears initialized, which Update checks before doing anything.
		MainMenuController.Instance.ReturnToMainMenu(this.gameObject.GetComponent<RectTransform>());
		initialized = false;
		return true;
	}

	
	// Update is called once per frame
	private void Update () {
		if(!initialized) return;
	}
}
