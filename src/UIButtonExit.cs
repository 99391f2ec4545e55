/*
 * Exit button. In the defense editor, the first click closes the loading doors. When they finish
 * closing, the scenario is saved and the menu or alliance scene is loaded. Elsewhere, during play
 * and outside tutorials, it pauses the battle through UIBattlePauseButtonControl and opens the
 * pause popup.
 */
using UnityEngine;
using SimpleJSON;

public class UIButtonExit : MonoBehaviour {
	
	public static int TOUCHED_IN_THE_ROW;
	public static bool WAS_THIS_TOUCHED_PREVIOUSLY;
	
	public bool defenseEditor;
	private bool _touched;
	
	private void Awake() {
		
		WAS_THIS_TOUCHED_PREVIOUSLY = false;
		TOUCHED_IN_THE_ROW = 0;
	}

	public void OnClick () {
		
		// The counter rises only while the flag is false, and Awake is the only place that clears
		// the flag. After Awake: first click gives 1, later clicks give 0.
		if(!WAS_THIS_TOUCHED_PREVIOUSLY) {
			TOUCHED_IN_THE_ROW ++;
		} else {
			TOUCHED_IN_THE_ROW = 0;
		}
		
		WAS_THIS_TOUCHED_PREVIOUSLY = true;
		
		if(defenseEditor) {
			// Only the first click starts the loading sequence, since _touched is never reset
			// here.
			if(_touched == false) {
				_touched = true;
                SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

                Time.timeScale = 1f;
                // A zero wait makes the loading panel run the callback immediately after its
                // shake.
                UILoadingPanelControl.instance.waitBeforeCallback = 0f;
				UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
				UILoadingPanelControl.instance.showHide(true);
			}
			return;
		}
		
		if(!GlobalVariables.IN_PLAY_MODE)
			return;
		
		if(TutorialManager.instance.active) {
			return;
		}
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		UIBattlePauseButtonControl.instance.startStopPause(true);
		UIManager.instance.hideShowPausePopup(true);
	}
	
	private void onCompletedLoadingScreen() {
		// Asks the next scene's loading panel to start closed and then open.
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1f;
		GlobalVariables.PAUSE = false;	
		if(defenseEditor) {
            Handheld.StartActivityIndicator();
			if (GlobalVariables.Defense.GO_TO_ALLIANCES) {
				// With INITIAL_EDITING the save reports through Saved or NotSaved, and both end in
				// LoadMainMenu.
				if (MegaManagerAllianceDefense.INITIAL_EDITING) {
					AllianceDefenseEditorManager.instance.SaveScenario(Saved, NotSaved);
				} else {
					MegaManagerAllianceDefense.instance.ContinueQuit ();
				}
			} else {
    			DefenseEditorManager.instance.SaveScenario(LoadMainMenu);
			}
		} else {
			ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
		}
	}

	/// <summary>
	/// On a successful alliance save, the edited titans are also sent as a command before leaving.
	/// </summary>
	private void Saved(JSONClass json) {
        Debug.Log(json.ToString());
		if (GlobalVariables.Defense.GO_TO_ALLIANCES) {
			CommandManager.Instance.SendAllianceWarTitanEditMapCommand(AllianceDefenseEditorManager.instance.GetTitansForCommand());
		}
		LoadMainMenu ();
	}

	private void NotSaved(string msg) {
		Debug.Log (msg);
		LoadMainMenu ();
	}

	private void LoadMainMenu() {
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		SoundManager.instance.CallBeforeLoadLevel();
        if (GlobalVariables.Defense.GO_TO_ALLIANCES) 
			ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
		else 
			ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
	}
}
