/*
 * Turns the player's pending timers into local notifications whenever the app goes to the
 * background, and cancels them all when it returns. Subclasses supply the platform-specific
 * scheduling, showing and cancelling. Start registers the instance with ApplicationPauseManager,
 * which drives OnBackground and OnForeground, and publishes it as Instance.
 * CreateLocalNotifications reads reminders, titan assembly and repair times, building upgrades,
 * extractor fill times and academy skill points. It hands each future delay to a Schedule method
 * that picks the localized text and a fixed id. SendToken posts the push token to the game server
 * for subclasses to call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public abstract class NotificationManager : MonoBehaviour, IForegroundController
{
    //--------------------------------------------------------------------------
	// PRIVATE CONSTANTS
	//--------------------------------------------------------------------------
	
	private const int FORGE_READY_NOTIFICATION_ID = 0;
	private const int ASSEMBLER_NOTIFICATION_ID = 1;
	/// <summary>
	/// Each kind of notification has one fixed id, so all building upgrades share
	/// UPGRADE_NOTIFICATION_ID and all reminders share REMINDER_NOTIFICATION_ID, whatever their
	/// text.
	/// </summary>
	private const int UPGRADE_NOTIFICATION_ID = 2;
	private const int TITAN_REPAIRED_NOTIFICATION_ID = 3;
	private const int URANIUM_FULL_NOTIFICATION_ID = 4;
	private const int TITANIUM_FULL_NOTIFICATION_ID = 5;
	private const int REMINDER_NOTIFICATION_ID = 6;
	private const int SKILLPOINTS_NOTIFICATION_ID = 7;
    private const int ATTACK_NOTIFICATION_ID = 8;
	
	//--------------------------------------------------------------------------
	// PRIVATE MEMBERS
	//--------------------------------------------------------------------------
	
    private static NotificationManager _instance;
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------
	
	public abstract void InitializeNotifications();
	
	//--------------------------------------------------------------------------
	// PROTECTED METHODS
	//--------------------------------------------------------------------------
	
	protected abstract void ScheduleNotification(string notificationStr, int remainingSeconds, int notificationId);
    protected abstract void ShowNotification(string notificationStr, int notificationId);
	protected abstract void CancelLocalNotifications();

	//--------------------------------------------------------------------------
	// GETTERS / SETTERS
	//--------------------------------------------------------------------------
	
	public static NotificationManager Instance
	{
		get { return _instance; }
	}	
    
    protected virtual void Start()
    {
        ApplicationPauseManager.Instance.Register(this);
        // Instance stays null until this Start has run, so callers that reach it earlier get null.
        _instance = this;
    }

    protected virtual void Update()
    {
        if (Input.GetKey(KeyCode.S))
            CreateLocalNotifications();
    }

    public void OnBackground()
	{
		// Clearing first means the schedule is rebuilt from the current game state instead of
		// being added to whatever was scheduled on the previous trip to the background.
		CancelLocalNotifications();
		
		// While the tutorial is active nothing is scheduled, only cleared.
		if (!TutorialManager.instance.active)
		{
			CreateLocalNotifications();
		}
    }

    public void OnForeground()
	{
		CancelLocalNotifications();
	}
    	
	private void OnLevelWasLoaded(int level)
	{
        // Loading any scene during a battle tutorial or the main tutorial leaves notifications
        // untouched; otherwise only the main menu scene triggers InitializeNotifications.
        if (TutorialManager.instance.activeBattleTutorial != BattleTutorialType.NONE || TutorialManager.instance.active)
            return;

        if (Application.loadedLevelName == "MainMenuScene" && !TutorialManager.instance.active)
        {
            InitializeNotifications();
        }
    }
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------
	
	public void ScheduleForgeReady(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_forge_ready"), remainingSeconds, FORGE_READY_NOTIFICATION_ID);
	}
	
	public void ScheduleAssemblerNotification(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titan_assembled"), remainingSeconds, ASSEMBLER_NOTIFICATION_ID);
	}
	
	public void ScheduleUpgradeNotification(int remainingSeconds, PlayerBuilding building)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_building_upgraded", building.buildingData.name), remainingSeconds, UPGRADE_NOTIFICATION_ID);
	}
	
	public void ScheduleTitanRepaired(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titan_repaired"), remainingSeconds, TITAN_REPAIRED_NOTIFICATION_ID);
	}
	
	public void ScheduleUraniumFull(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_uranium_full"), remainingSeconds, URANIUM_FULL_NOTIFICATION_ID);
	}
	
	public void ScheduleTitaniumFull(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titanium_full"), remainingSeconds, TITANIUM_FULL_NOTIFICATION_ID);
	}
	
	public void ScheduleReminderNotification(int id, int remainingSeconds)
	{
		// The reminder id only chooses the text key, e.g. id 3 reads tid_notification_reminder_3;
		// every reminder still uses REMINDER_NOTIFICATION_ID.
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_reminder_" + id), remainingSeconds, REMINDER_NOTIFICATION_ID);
	}
	
	public void ScheduleSkillPointsNotification(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_skillpoints_full"), remainingSeconds, SKILLPOINTS_NOTIFICATION_ID);
	}

    public void ShowAttackNotification()
    {
        ShowNotification(LocalizationManager.Instance.GetText("tid_notification_attacked"), ATTACK_NOTIFICATION_ID);
    }

    /// <summary>
    /// Posts the push token with player, device and release fields; the _method field asks the
    /// server to treat the form post as a PUT. It reports false without sending anything when no
    /// ConnectionManager exists, and otherwise reports true exactly when the request finished with
    /// an empty error.
    /// </summary>
    protected IEnumerator SendToken(string tokenStr, Action<bool> callback = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("platform", "android");
        form.AddField("player", ConnectionManager.userID);
        form.AddField("token", tokenStr);
        form.AddField("_method", "PUT");
        form.AddField("uuid", ConnectionManager.DeviceIdentifier);
        form.AddField("device", WWW.EscapeURL(ConnectionManager.DeviceModel));
        form.AddField("release", Constants.Release);

        var connectionMngr = ConnectionManager.Instance;
        
        if (connectionMngr == null)
        {
            if (callback != null)
                callback(false);

            yield break;
        }
        
        string url = "https://" + connectionMngr.GetUrl(ConnectionManager.SERVICE.GAME) + "/push_notification/token";

        Debug.Log(string.Format("Sending token.", url));

        WWW www = new WWW(url, form);
		
		// Suspends until the request completes, so this method must be run through StartCoroutine.
		yield return www;        
		
		if (!String.IsNullOrEmpty(www.error))
        {            
			Debug.LogError("Send Token: " + www.error);
        }
		else
		{		    
			Debug.Log("Send Token: " + www.text);
		}

        bool succeeded = String.IsNullOrEmpty(www.error);
        www.Dispose();

        if (callback != null)
            callback(succeeded);
    }
	
	private void CreateLocalNotifications()
    {
        // One timestamp is taken up front so that the titan and academy delays are measured from
        // the same moment, in seconds.
        int now = Utils.GetTimestamp();

		// REMINDERS SETUP

        ObmelorDictionary<int, int> reminders = GameDataManager.Instance.reminderNotifications;
        if (reminders != null)
		{
			// Reminder values are passed straight through as the delay, not subtracted from now,
			// so the dictionary is read as seconds remaining keyed by reminder id.
			foreach (var notification in reminders)
            {
				ScheduleReminderNotification(notification.Key, notification.Value);				
			}
		}
		
		// FORGE NOTIFICATIONS
        
		var player = PlayerManager.Instance.player;

        // Without a loaded player, only reminders are scheduled.
        if (player == null)
            return;

        foreach (var titan in player.titans.Values) 
        {
            if (titan == null)
                continue;

            // An assembly notification needs a complete titan that has not been collected, with a
            // collect time that is set (not -1) and still in the future; e.g. collect 5000 and now
            // 4200 schedule it in 800 seconds.
            if (titan.HasAllPieces() && titan.collected == false && titan.collect != -1 && titan.collect > now)
            {
                int remainingSeconds = titan.collect - now;
                ScheduleAssemblerNotification(remainingSeconds);
            }

            // A repair end of 0 or less is skipped, as is one already in the past.
            if (titan.endRepairTs > 0 && (titan.endRepairTs - now) > 0)
            {
                ScheduleTitanRepaired(titan.endRepairTs - now);
            }
        }

        if (player.upgradeInfo != null)
        {
            foreach (var kp in player.upgradeInfo)
            {
                var upgradeInfo = kp.Value;
                if (upgradeInfo == null || upgradeInfo.building == null)
                    continue;

                int remainingSeconds = upgradeInfo.upgradeTime - Utils.GetTimestamp();
                // Finished or overdue upgrades produce no notification.
                if (remainingSeconds > 0)
                {
                    ScheduleUpgradeNotification(remainingSeconds, upgradeInfo.building);
                }
            }
        }

		// EXTRACTORS NOTIFICATIONS
		
        var extractorUBuilding = (ExtractorUraniumBuilding)player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_U);
        if (extractorUBuilding != null)
        {
			int remainingTime = extractorUBuilding.timeToFill();
			// Only a positive fill time is scheduled.
			if (remainingTime > 0)
			{
				ScheduleUraniumFull(remainingTime);				
			}
        }
		
        var extractorTBuilding = (ExtractorTitaniumBuilding)player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T);
        if (extractorTBuilding != null)
        {
			int remainingTime = extractorTBuilding.timeToFill();
			if (remainingTime > 0)
			{
				ScheduleTitaniumFull(remainingTime);				
			}
        }

        // SKILL POINTS	
		
        var academyBuilding = (AcademyBuilding)player.GetBuildingByBuildingType(BuildingType.ACADEMY);
        // Skill points are only considered for an academy above level 0 that has a start time set.
        if (academyBuilding != null && academyBuilding.currentLevel > 0 && academyBuilding.startTs > 0)
		{
            SkillPointsData skillPointsData = GameDataManager.Instance.skillPointsData;
            // Points earned so far are elapsed seconds divided by seconds per point, rounded down
            // and capped at maxPoints; e.g. startTs 1000, now 2500, time2point 600 and maxPoints 5
            // give floor(2.5) = 2.
            int currentReps = Mathf.FloorToInt((now - academyBuilding.startTs)/(float)skillPointsData.time2point);
			
			currentReps = Mathf.Min(currentReps, skillPointsData.maxPoints);
			
			if (currentReps < skillPointsData.maxPoints)
			{
				// The full time is measured from startTs, not from now: with the numbers above it
				// is 1000 + 5 × 600 = 4000, so the notification fires in 1500 seconds.
				int fullsTs = academyBuilding.startTs + skillPointsData.maxPoints*skillPointsData.time2point;
                ScheduleSkillPointsNotification(fullsTs - now);
			}
		}
    }
}
