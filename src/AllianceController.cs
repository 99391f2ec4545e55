/*
 * Menu panel for the alliance building. Start fills the shared top bar with the building's static
 * and player data and registers the panel as the caller panel. Init caches the player's alliance
 * building, and UpgradeStarted refreshes that cache. Leaving the scene goes through
 * onCompletedLoadingScreen, which resumes time and saves the defense layout through the alliance
 * or regular editor depending on GO_TO_ALLIANCES. It ends in LoadMainMenu, which picks the target
 * scene by the same flag.
 */
using UnityEngine;

public class AllianceController : MenuPanelController {

	private AlliancesBuilding pb;

	protected override void OnDestroyInternal() {
		pb = null;
	}

	// Use this for initialization
	private void Start () {
		showUpgradePopup = true;
		MegaManager.Instance.topBar.HideLeftInfo();
		MegaManager.Instance.callerPanel = this;
        MegaManager.Instance.topBar.SetBuildingInfo(GameDataManager.Instance.GetBuildingByType(BuildingType.ALLIANCE), PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.ALLIANCE));
		MegaManager.Instance.topBar.ShowResources();
	}

	public override void Init3D(){}

	public override void Unload3D() {}

	public override bool CanUpgrade(){ return true; }

	public override void UpgradePreFinished() {}

	public override InfoPanelType GetInfoPanelType() {
		return InfoPanelType.MAIN_MENU;
	}
	
	public override void Init() {
		// The cast assumes the player's ALLIANCE building is an AlliancesBuilding; UpgradeStarted
		// calls this again so the cached reference follows the upgrade.
		pb = (AlliancesBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE);
	}
	
	public override void UpgradeFinished() {
		MegaManager.Instance.UpdateTopBar();
	}
	
	public override void UpgradeStarted() {
		Init();
	}
	
	public override void PopupOpened() {}
	
	public override void PopupClosed() {}

	public override void OnExit() {
		this.initialized = false;
	}

	void ChangeStatus() {
	}
	
	public override bool HomePressed() {
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		return true;
	}

	private void onCompletedLoadingScreen() {
		// Restores normal time and clears the pause flag before saving, so the scene loaded
		// afterwards does not start paused.
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1;
		GlobalVariables.PAUSE = false;
		Handheld.StartActivityIndicator();

		if(GlobalVariables.Defense.GO_TO_ALLIANCES){
			// In the alliance flow, an initial editing session is saved first, and Saved or
			// NotSaved then load the scene; otherwise the alliance manager finishes quitting on
			// its own.
			if(MegaManagerAllianceDefense.INITIAL_EDITING){
				AllianceDefenseEditorManager.instance.SaveScenario( Saved, NotSaved );
			} else {
				MegaManagerAllianceDefense.instance.ContinueQuit();
			}
		} else {
			DefenseEditorManager.instance.SaveScenario( LoadMainMenu );
		}
	}

	private void Saved(SimpleJSON.JSONClass json) {
		Debug.Log(json.ToString());
		if(GlobalVariables.Defense.GO_TO_ALLIANCES){
			// The edited titans are sent as an alliance war edit-map command only on this success
			// path, before the scene loads.
			CommandManager.Instance.SendAllianceWarTitanEditMapCommand( AllianceDefenseEditorManager.instance.GetTitansForCommand() );
		}
		LoadMainMenu();
	}

	private void NotSaved(string msg) {
		Debug.Log(msg);
		if(GlobalVariables.Defense.GO_TO_ALLIANCES){
		}
		LoadMainMenu();
	}

	private void LoadMainMenu() {
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		SoundManager.instance.CallBeforeLoadLevel();
		if(GlobalVariables.Defense.GO_TO_ALLIANCES){
			ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
		} else {
			ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
		}
	}

	// Update is called once per frame
	private void Update () {
		if(!initialized) return;
	}
}
