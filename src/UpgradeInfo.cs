/*
 * Tracks one building upgrade. SpeedupUpgrade and UpgradeFinished both zero the time, raise the
 * building's level, update goals, notify the server and save. Speedup sends the finish command, a
 * normal completion sends the done command. Both need building to be set, and both clear it
 * afterwards.
 */
using UnityEngine;
 

public class UpgradeInfo {
    public PlayerBuilding building;
    private int _upts;
	
    public UpgradeInfo(){
    }
	

	public int upgradeTime{
		get{
			return _upts;
		}set{
			_upts = value;
		}
	}

	/// <summary>
	/// Saves the player and reports the upgrade to analytics under building's type and the target
	/// level.
	/// </summary>
	public void StartUpgrading(BuildingType aPlayerBuilding, int targetLevel){
		PlayerManager.Instance.player.SaveData();

		AnalyticsManager.Instance.BuildingUpgrade(building.buildingType.ToString(), targetLevel);
	}
	public void SpeedupUpgrade(){
		// The command reads building.buildingType, so building is cleared only after the command
		// is sent.
		upgradeTime = 0;
		building.currentLevel ++;
		PlayerManager.Instance.player.goals.BuildingUpgraded ();
		GoalsManager.instance.RefreshGoals ();
		CommandManager.Instance.SendUpgradeFinishCommand (building.buildingType);
		if (MegaManager.Instance != null && MainMenuController.Instance != null) {
			// Menu buttons and the top bar refresh only when the main menu and MegaManager exist.
			MainMenuController.Instance.InitBuildingButtons ();
			MegaManager.Instance.UpdateTopBar ();
		}
		building = null;
		PlayerManager.Instance.player.SaveData();
		if (MegaManager.Instance != null) MegaManager.Instance.UpdateTopBar();
		building = null;
	}
	public void UpgradeFinished () {
		upgradeTime = 0;
		building.currentLevel ++;
		PlayerManager.Instance.player.goals.BuildingUpgraded ();
		GoalsManager.instance.RefreshGoals ();
		// Clears building after sending the done command, then saves. The menu refresh runs only
		// if both managers exist.
		CommandManager.Instance.SendUpgradeDoneCommand(building.buildingType);
		building = null;
		PlayerManager.Instance.player.SaveData();
		if (MegaManager.Instance != null && MainMenuController.Instance != null) {
			MainMenuController.Instance.InitBuildingButtons ();
			MegaManager.Instance.UpdateTopBar ();
		}
	}
}
