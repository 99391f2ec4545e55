/*
 * Keeps the goals button badge in step with claimable goals and clears daily goal progress when a
 * time window rolls over. Outside tutorials, scene loads refresh the badge in the main menu and
 * radar scenes. Main-menu loads also attach a callback to the loading panel after a short delay.
 * The badge count walks every goal in four categories and skips ids already in the player's
 * claimed sets. AddClaimedGoal and RefreshGoals change those sets or reset daily data before
 * recounting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class GoalsManager : MonoBehaviour {
    /// <summary>
    /// Because it is static, it outlives scene reloads and records whether the main menu has loaded
    /// once.
    /// </summary>
    static bool _MAIN_MENU_LOADED = false;
    public bool dontActivateMissionButton;
    public GameObject blocker;
    public const int GOAL_FINISHED_VALUE = -777;
    public const int GOAL_READY_TO_CLAIM_VALUE = -555;
    public const int GOAL_TITANS_LAST_GOAL_VALUE = -444;
    public PopupAllGoalsControl popupAllGoals;
    public static GoalsManager instance;

    void OnDestroy()
    {
        popupAllGoals = null;
        blocker = null;
        // Clears the static reference only if it still points here, so a newer instance set in
        // Awake is kept.
        if (instance == this) instance = null;
    }

    private void Awake()
    {
        instance = this;
    }

    void OnLevelWasLoaded(int level)
    {
        String nameScene = SceneManager.GetActiveScene().name;

        // While any tutorial runs, the badge is hidden in the main menu and no other goal handling
        // happens.
        if (TutorialManager.instance.active || TutorialManager.instance.activeMiniTutorial != 0)
        {
            if (TutorialManager.instance.active && nameScene == "MainMenuScene" && GotoGoalPopupButtonControl.instance != null) GotoGoalPopupButtonControl.instance.notificationObj.SetActive(false);
            return;
        }

        if ((nameScene == "MainMenuScene" || nameScene == "RadarScene"))
        {
            if (GotoGoalPopupButtonControl.instance == null) GotoGoalPopupButtonControl.instance = MegaManager.Instance.topBar.goalButton;
            UpdateNotifications();
        }
        if (nameScene == "MainMenuScene")
        {
            // The first main-menu load, unless the unlocked popup is showing, gets the callback
            // that ends in InitNextGoalsPopup; later loads get the empty one.
            if (!_MAIN_MENU_LOADED && !PopupManager.Instance.popupUnlocked.gameObject.activeSelf)
            {   
                // Invoke finds the method by its name string, so renaming these methods silently
                // stops the delayed call.
                Invoke("AssignCallbackToLoadingController", 0.2f);
                if (GotoGoalPopupButtonControl.instance == null) GotoGoalPopupButtonControl.instance = MegaManager.Instance.topBar.goalButton;
            }
            else
            {
                Invoke("AssignCallbackToLoadingControllerNoFirstTime", 0.2f);
            }
            _MAIN_MENU_LOADED = true;
        }

    }



    private void AssignCallbackToLoadingControllerNoFirstTime()
    {
        UILoadingPanelControl.instance.callbackWhenHide = CallWhenFinishedLoadingNoFirstTime;
    }

    private void AssignCallbackToLoadingController()
    {
        UILoadingPanelControl.instance.callbackWhenHide = CallWhenFinishedLoading;
    }

    private void CallWhenFinishedLoadingNoFirstTime()
    {
    }

    private void CallWhenFinishedLoading()
    {
        InitNextGoalsPopup();
    }


    public void InitNextGoalsPopup()
    {
        if (PopupManager.Instance.popupUnlocked.gameObject.activeSelf) return;
        if (MegaManager.Instance.currentPlayerBuilding != null) return;
    }



    public void Init()
    {
        UpdateNotifications();
    }

    public void GoToGoalsPressed()
    {
        popupAllGoals.gameObject.SetActive(true);
    }

    public void UpdateNotifications()
    {
        if (GotoGoalPopupButtonControl.instance == null)
        {
            return;
        }
        int numReadyToClaim = GetNumberOfReadyToClaimGoals(new GoalCategory[] { GoalCategory.BATTLE, GoalCategory.UPGRADE, GoalCategory.TITANS, GoalCategory.DAILY});
        if (numReadyToClaim > 0)
        {
            // Even with goals ready, the badge stays hidden while the main tutorial is active.
            GotoGoalPopupButtonControl.instance.notificationObj.SetActive(!TutorialManager.instance.active);
            // The badge text must already hold an integer, or int.Parse throws.
            if (int.Parse(GotoGoalPopupButtonControl.instance.notificationText.text) < numReadyToClaim)
            {
            }
            GotoGoalPopupButtonControl.instance.notificationText.text = numReadyToClaim.ToString();
            
        }
        else
        {
            
            GotoGoalPopupButtonControl.instance.notificationObj.SetActive(false);
        }
    }


    public int GetNumberOfReadyToClaimGoals(params GoalCategory[] cats)
    {
        int num = 0;
        foreach (GoalCategory cat in cats)
        {
            foreach (KeyValuePair<int,Goal> pair in GameDataManager.Instance.goals[cat])
            {
                // A goal counts when it is ready and its id is not in its category's claimed set.
                // Each category passed must exist in both dictionaries.
                if (pair.Value.readyToClaim() && !PlayerManager.Instance.player.goals.claimed[cat].Contains(pair.Value.id)) num++;
            }
        }
        return num;
    }


	public void RefreshGoals () {
        // The daily reset runs first, so the recount and the save see the cleared daily data.
        CheckDeleteProgressDaily();
        UpdateNotifications();
        PlayerManager.Instance.player.SaveData();
    }


    public void AddClaimedGoal(Goal g, bool saveData = false)
    {
        PlayerManager.Instance.player.goals.claimed[g.category].Add(g.id);
        UpdateNotifications();
        popupAllGoals.UpdateNotifications();
        if (saveData) PlayerManager.Instance.player.SaveData();
    }

    public void CheckDeleteProgressDaily()
    {
        double timeStampDouble = Utils.GetTimestampDouble();
        int timeStampInt = Utils.GetTimestamp();
        // Splits the day into numIntervals equal windows; a count of zero would divide by zero.
        int timeInterval = (86400 / GameDataManager.Instance.goalsConst.numIntervals);
        double value1 = (double)(PlayerManager.Instance.player.goals.goalsLastDeletedTs) / (double)(timeInterval);
        int value1Rounded = ((int)Math.Floor(value1)) * timeInterval;
        double value2 = timeStampDouble / timeInterval;
        int value2Rounded = (((int)Math.Floor(value2)) * timeInterval);
        int nextValue2Rounded = value2Rounded + timeInterval;

        // Example with numIntervals 4 (21600 s windows): a last delete at 50000 floors to 43200.
        // Now at 70000 floors to 64800, so daily progress and claims are cleared. Now at 60000
        // also floors to 43200, so they are kept.
        if (value1Rounded != value2Rounded)
        {
            PlayerManager.Instance.player.goals.dailyData.Reset();
            PlayerManager.Instance.player.goals.claimed[GoalCategory.DAILY].Clear();
            // Stores the current time rather than the window start; flooring on the next check
            // puts it in the same window.
            PlayerManager.Instance.player.goals.goalsLastDeletedTs = timeStampInt;
            PlayerManager.Instance.player.SaveData();
            Debug.Log($"Deleting because {value1Rounded} is different than {value2Rounded}");
        }

    }
}
