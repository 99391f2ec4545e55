/*
 * Shows a building's name, level and upgrade state in a panel, and runs the countdown of an
 * upgrade in progress. SetInfo must run first, because it stores the BuildingData and
 * PlayerBuilding that Update reads every frame. Each method looks up the player's UpgradeInfo
 * under the building type's lowercase name. A building counts as upgrading only when that entry's
 * building is this panel's PlayerBuilding, and once the end time is reached UpgradeFinished
 * completes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfo : MonoBehaviour
{
	public Text lblBuildingName;
	public Text lblBuildingLevel;
	public TopBarController topbar;
	public Slider upgradeProgressBar;
	public Text lblTimeUpgrade;
	private PlayerBuilding playerBuilding;
	public GameObject btnSpeedUp;

	private BuildingData buildingData;
	private bool initialized;

	/// <summary>
	/// True if the progress bar was shown on the previous frame, so Update refreshes the top bar
	/// once when the countdown stops.
	/// </summary>
	private bool wasUpdatingBar;

	void OnDestroy()
	{
		btnSpeedUp = null;
		buildingData = null;
		lblBuildingName = null;
		lblBuildingLevel = null;
		topbar = null;
		upgradeProgressBar = null;
		lblTimeUpgrade = null;
		playerBuilding = null;
	}

	void Update()
	{
		bool showingBar = false;

		// Per-frame work stops while a caller panel exists with its upgrade popup hidden; with no
		// caller panel at all, Update carries on.
		if (MegaManager.Instance.callerPanel != null && MegaManager.Instance.callerPanel.showUpgradePopup == false)
			return;

		UpgradeInfo buildingUpgradeInfo = null;
		if (PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingData.type.ToString().ToLower()))
			buildingUpgradeInfo = PlayerManager.Instance.player.upgradeInfo[buildingData.type.ToString().ToLower()];

		if (playerBuilding != null)
		{
			// The speed-up button appears, and the name label hides, only while this exact
			// building has an upgrade with a nonzero end time.
			btnSpeedUp.gameObject.SetActive(buildingUpgradeInfo != null && buildingUpgradeInfo.building == playerBuilding && buildingUpgradeInfo.upgradeTime != 0);

			lblBuildingName.gameObject.SetActive(buildingUpgradeInfo == null || buildingUpgradeInfo.building == null || (buildingUpgradeInfo.building != playerBuilding));
		}


		if (playerBuilding != null && buildingUpgradeInfo != null && buildingUpgradeInfo.building != null && buildingUpgradeInfo.building == playerBuilding)
		{
			// upgradeTime holds the end timestamp, so an end of 1000 at a current time of 940
			// leaves 60 seconds; at 0 or below, the upgrade is finished here.
			int remainingSeconds = buildingUpgradeInfo.upgradeTime - Utils.GetTimestamp();
			if (remainingSeconds > 0)
			{
				lblTimeUpgrade.text = Utils.SecondsToTimer(remainingSeconds);

				int goldToFinish = playerBuilding.buildingData.GetSpeedupCost(remainingSeconds);




				int upgradeStartTimeStamp = buildingUpgradeInfo.upgradeTime;
				// The start is rebuilt as the end minus the next level's upgrade duration, and
				// that start and duration are passed on to get the bar fraction.
				upgradeProgressBar.value = Utils.GetProgressBarValue(upgradeStartTimeStamp - playerBuilding.buildingData.GetUpgradeTime(playerBuilding.currentLevel + 1), playerBuilding.buildingData.GetUpgradeTime(playerBuilding.currentLevel + 1));
				showingBar = true;
			}
			else
				UpgradeFinished();
		}
		if (wasUpdatingBar && !showingBar)
		{
			Debug.Log("only once");
			topbar.UpdateTopBar();
		}
		wasUpdatingBar = showingBar;
	}

	public void SetInfo(BuildingData building, PlayerBuilding aPlayerBuilding)
	{
		buildingData = building;
		UpgradeInfo buildingUpgradeInfo = null;
		if (PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingData.type.ToString().ToLower()))
			buildingUpgradeInfo = PlayerManager.Instance.player.upgradeInfo[buildingData.type.ToString().ToLower()];

		playerBuilding = aPlayerBuilding;
		lblBuildingName.text = building.name.ToUpper();
		lblBuildingLevel.text = playerBuilding.currentLevel.ToString();
		upgradeProgressBar.gameObject.SetActive(buildingUpgradeInfo != null && buildingUpgradeInfo.building == playerBuilding && buildingUpgradeInfo.upgradeTime != 0);

		// Completes at once an upgrade whose end time has already passed when the info is set;
		// this line requires callerPanel to be assigned.
		if (MegaManager.Instance.callerPanel.showUpgradePopup && buildingUpgradeInfo != null && buildingUpgradeInfo.building == playerBuilding && buildingUpgradeInfo.upgradeTime > 0 && buildingUpgradeInfo.upgradeTime < Utils.GetTimestamp())
		{
			UpgradeFinished();
		}
	}

    public void ButtonInfoPressed()
    {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		InfoPanelManager.instance.ShowMenu(MegaManager.Instance.callerPanel);
    }

    public void UpgradeBuildingPressed()
    {
		UpgradeInfo buildingUpgradeInfo = null;
		if (PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingData.type.ToString().ToLower()))
			buildingUpgradeInfo = PlayerManager.Instance.player.upgradeInfo[buildingData.type.ToString().ToLower()];

		// In the defense editor, the pending action of the selected defense icon is cancelled
		// before the upgrade popup opens.
		if (GridControl.instance != null && GridControl.instance.isDefenseEditor && DefenseIconControl.CURRENT_DEFENSE_ICON != null)
		{
			DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
		}

		SoundManager.instance.playSound(Sounds.SID_BUTTON_UPGRADE);
		PopupManager.Instance.ShowPopupBuildingUpgrade(MegaManager.Instance.callerPanel, buildingData.type);
	}

	public void UpgradeStarted()
	{
		if (upgradeProgressBar != null)
		{
			upgradeProgressBar.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Expects an UpgradeInfo entry for this building type, and both callers only run it when one
	/// matches. The caller panel is notified before and after the entry itself finishes, and the
	/// bars refresh for every type except RADAR.
	/// </summary>
	void UpgradeFinished()
	{
		UpgradeInfo buildingUpgradeInfo = null;
		if (PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingData.type.ToString().ToLower()))
			buildingUpgradeInfo = PlayerManager.Instance.player.upgradeInfo[buildingData.type.ToString().ToLower()];

		MegaManager.Instance.callerPanel.UpgradePreFinished();
		buildingUpgradeInfo.UpgradeFinished();
		upgradeProgressBar.gameObject.SetActive(false);
		MegaManager.Instance.callerPanel.UpgradeFinished();

		if (playerBuilding.buildingData.type != BuildingType.RADAR && MainMenuController.Instance != null)
		{
			MainMenuController.Instance.RefreshBars();
		}

		if (MainMenuController.Instance != null)
		{
			MainMenuController.Instance.RefreshImages();
		}
		
		topbar.UpdateTopBar();

		// The description key joins the building type in lowercase with the building's current
		// level.
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_buildining_upgraded_finish_title"), LocalizationManager.Instance.GetText("tid_" + playerBuilding.buildingType.ToString().ToLower() + "_upgraded_finish_desc_lvl_" + playerBuilding.currentLevel));
	}

	public void Empty()
	{
		// With no PlayerBuilding, Update skips the button toggles and the countdown.
		playerBuilding = null;
	}

	public void SpeedupPressed()
	{
		SoundManager.instance.playSound(Sounds.SID_BUTTON_LEVEL_UP_NOW);
		PopupManager.Instance.ShowPopupBuildingUpgrade(MegaManager.Instance.callerPanel, buildingData.type);
	}

}
