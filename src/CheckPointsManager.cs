/*
 * Loads tutorial checkpoints from a JSON object whose keys are integer checkpoint numbers and
 * whose values give a battle and step, plus the battle and step to go to.
 * CheckForCheckPointAndRegister sends a command for every checkpoint matching a given battle and
 * step. CheckCheckPoint acts on a checkpoint number: 0 starts the first normal PvE level, and any
 * other number activates the battle tutorial named by the next entry.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public struct CheckPoint
{
	public int battle, step, gotoBattle;
	/// <summary>
	/// Parsed from "step_to_go" as a short, unlike the int fields.
	/// </summary>
	public short gotoStep;
	public CheckPoint (JSONClass data)
	{
		battle = data["battle"].AsInt;
		step = data["step"].AsInt;

		gotoBattle = data["battle_to_go"].AsInt;
		gotoStep = data["step_to_go"].AsShort;
	}
}

public class CheckPointsManager
{
	public ObmelorDictionary<int, CheckPoint> checkPoints;

	public CheckPointsManager (JSONClass data)
	{
		checkPoints = new ObmelorDictionary<int, CheckPoint>();
		foreach (KeyValuePair<string, JSONNode> check in data) {
			// Each key goes through int.Parse, so a non-numeric key throws and stops the load.
			checkPoints.Add(int.Parse(check.Key), new CheckPoint(check.Value.AsObject));
		}
	}

	public void CheckCheckPoint (int checkPoint)
	{
		// The guard compares against the count, not the keys, and the code below reads entry
		// checkPoint+1. With keys 0, 1 and 2 (count 3), checkpoint 1 passes and reads entry 2,
		// while checkpoint 2 returns because no entry follows it.
		if (checkPoints.Count <= (checkPoint + 1))
			return;

		if (checkPoint == 0) {
			TutorialManager.instance.panscan.SetActive (false);
			UILoadingPanelControl.SHOW_ON_LOAD = true;

			// Pause and timeScale are reset before the scene load, so the battle does not open
			// frozen.
			GlobalVariables.PAUSE = false;
			Time.timeScale = 1f;

			GlobalVariables.SELECTED_TITANS = new Titan[1]{PlayerManager.Instance.player.titans["1"]};
			UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";

			// Level data comes from the NORMAL table at index 1, matching CURRENT_LOADED_LEVEL "1"
			// and the single titan keyed "1".
			LevelGeneratorData _LevelGeneratorData = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][1];
			GlobalVariables.ruinLevelGenerationData = _LevelGeneratorData;

			// Set this flag so that after the battle scene opens, the command will execute
			TutorialManager.instance.runPvEStartCommand = true;

			AnalyticsManager.Instance.BattleStart(GlobalVariables.ruinLevelGenerationData.levelId, 
			                           GlobalVariables.SELECTED_TITANS, 
			                           GlobalVariables.ruinLevelGenerationData.maxTitans);
			
			ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
		} else {
			// The battle and step are taken from the following checkpoint, not the one passed in.
			TutorialManager.instance.activeBattleTutorial = checkPoints[checkPoint+1].gotoBattle;

			// Start the tutorial if it is on the mainmenu
			if (Application.loadedLevelName == "MainMenuScene"){
				TutorialManager.instance.StartMainMenuBattleTutorial(TutorialManager.instance.activeBattleTutorial,
				                                                     checkPoints[checkPoint+1].gotoStep);
			}
		}
	}

	public void CheckForCheckPointAndRegister (int battle, int step) {
		foreach (var check in checkPoints) {
			CheckPoint value = check.Value;
			// Every matching entry sends its own command, so duplicate battle and step pairs send
			// several.
			if (value.battle == battle && check.Value.step == step) {
				SendCommand(check.Key);
			}
		}
	}

	private void SendCommand (int checkPoint){
		CommandManager.Instance.SendCheckPointCommand(checkPoint);
	}
}
