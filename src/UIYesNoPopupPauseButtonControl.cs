/*
 * Answers the yes/no pause popup. A no closes the popup, resumes play and resets the exit-touch
 * counters. A yes either retreats as a lost battle with reduced armor, or, for the home button,
 * leaves through the loading panel, whose completion callback saves the player and loads
 * sceneToLoad. A try-again retries only with titans that still have armor, and hides the titan
 * models behind an alert when none do.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIYesNoPopupPauseButtonControl : MonoBehaviour
{
    public List<Vector3> initialPositionsTitans = new List<Vector3>();
    public string sceneToLoad;
    public bool homeButton = false;
    public bool yes = true;
	public List<GameObject> titans;
	public bool tryAgain = false;

    public void OnClick()
    {
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        // The time scale is reset to 1 on every path, including the no answer.
        Time.timeScale = 1;
        if (yes)
        {
            UIButtonExit.TOUCHED_IN_THE_ROW = 0;
            SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
            if (!homeButton)
            {
                UIManager.instance.hideShowPausePopup(false);
                UIBattlePauseButtonControl.instance.startStopPause(false);
                // The end sequence is marked as coming from retreat and given
                // armorRetreatMultiplier before LoseGame(false) runs.
                EndSequenceManager.instance._fromReqatreatButton = true;
                EndSequenceManager.instance.AssignArmor(MegaManagerBattle.instance.armorRetreatMultiplier);
                PlayModeUIControl.instance.LoseGame(false);
            }
            else
            {

                if (TutorialManager.instance.active)
                {
                    TutorialManager.instance.arrowControl.gameObject.SetActive(false);
                }

                // In the tutorial's first battle, the planet show replaces the scene load
                // entirely.
                if (TutorialManager.instance.active && TutorialManager.instance.battleEntered == 1)
                {
                    TutorialManager.instance.ExecutePlanetShow();
                }
                else
                {
                    Time.timeScale = 1;
                    if (MegaManagerBattle.instance.isPvP)
                    {
                        // In PvP a RadarScene target becomes MainMenuScene. Any other target
                        // clears EXIT_TARGET unless it is ALLIANCE, which onCompletedLoadingScreen
                        // later turns into AllianceScene.
                        if (sceneToLoad == "RadarScene")
                        {
                            sceneToLoad = "MainMenuScene";
                        }
                        else
                        {
                            if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
                            {
                                GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
                            }
                        }
                    }
                    else if (!MegaManagerBattle.instance.isSelfDefenseTest)
                    {
                        // Retry applies only outside PvP and the self-defense test, and this
                        // branch always returns, skipping the loading panel below.
                        if (tryAgain)
                        {
                            bool atLeastOneTitanWillGoToBattle = false;
                            foreach (Titan tit in GlobalVariables.SELECTED_TITANS)
                            {
                                if (tit != null && tit.armor > 0)
                                {
                                    sceneToLoad = "BattleEditor";
                                    atLeastOneTitanWillGoToBattle = true;
                                    break;
                                }
                            }

                            if (atLeastOneTitanWillGoToBattle == false)
                            {
                                // With no usable titan, each model's local position is recorded
                                // and the model is lifted 5000 units. TurnOnTitans, the alert's
                                // callback, puts them back in the same order.
                                foreach (GameObject go in titans)
                                {
                                    initialPositionsTitans.Add(go.transform.localPosition);
                                    go.transform.localPosition += Vector3.up * 5000;
                                }
                                PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_title_need_repair_titans"), LocalizationManager.Instance.GetText("tid_desc_need_repair_titans"), TurnOnTitans, true, false);
                            }
                            else
                            {
                                UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
                                UILoadingPanelControl.instance.showHide(true);

                                // Example: selected titans [A with armor 10, null, B with armor 0]
                                // filter to [A]. SELECTED_TITANS is replaced by that array before
                                // the PvE start command is sent for the current level.
                                List<Titan> filteredTitan = new List<Titan>();
                                for(int i = 0;i < GlobalVariables.SELECTED_TITANS.Length;i++)
                                {
                                    if(GlobalVariables.SELECTED_TITANS[i] != null && GlobalVariables.SELECTED_TITANS[i].armor > 0)
                                    {
                                        filteredTitan.Add(GlobalVariables.SELECTED_TITANS[i]);
                                    }
                                }
                                GlobalVariables.SELECTED_TITANS = filteredTitan.ToArray();
                                CommandManager.Instance.SendPVEStartCommand(GlobalVariables.ruinLevelGenerationData.levelId, filteredTitan, false);
                            }
                            return;
                        }
                    }
                    
                    // Other exits register onCompletedLoadingScreen as the loading panel's
                    // callback before showing it.
                    UILoadingPanelControl.instance.callback = onCompletedLoadingScreen;
                    UILoadingPanelControl.instance.showHide(true);
                }
            }
        }
        else
        {
            SoundManager.instance.PlayClick(ButtonClicks.BACK);
            UIManager.instance.hideShowPausePopup(false);
            UIBattlePauseButtonControl.instance.startStopPause(false);
            UIButtonExit.WAS_THIS_TOUCHED_PREVIOUSLY = false;
            // The row counter is cleared only once it has reached 3.
            if (UIButtonExit.TOUCHED_IN_THE_ROW >= 3)
            {
                UIButtonExit.TOUCHED_IN_THE_ROW = 0;
            }
        }
    }

    public void TurnOnTitans()
    {
        int index = 0;
        foreach (GameObject go in titans)
        {
            // Positions are matched by index, so titans and initialPositionsTitans must stay in
            // the same order.
            go.transform.localPosition = initialPositionsTitans[index];
            index++;
        }
    }

    void onCompletedLoadingScreen()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;

        Time.timeScale = 1;
        GlobalVariables.PAUSE = false;

        // Goals are refreshed only outside PvP, when the map was not already conquered and the won
        // level is the current ruin level.
        if (!MegaManagerBattle.instance.isPvP && !SingleMapController.WAS_CONQUERED && GlobalVariables.LEVEL_WON == GlobalVariables.ruinLevelGenerationData.levelId)
        {
            bool wasPreviouslyConquered = PlayerManager.Instance.player.SectorComplete(GlobalVariables.ruinLevelGenerationData.sector);

            if (SingleMapController.ruins == null || SingleMapController.ruins.Count == 0)
            {
                wasPreviouslyConquered = false;
            }

            GoalsManager.instance.RefreshGoals();
        }

        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        PlayerManager.Instance.player.SaveData();

        // An ALLIANCE exit target overrides whatever scene was chosen.
        if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
        {
            sceneToLoad = "AllianceScene";
        }
        ConnectionManager.Instance.LoadLevelWithIndicator(sceneToLoad);
    }
}
