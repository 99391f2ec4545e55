/*
 * Runs the waiting screen before a war. It counts down to the next step, lets allowed ranks pay to
 * join, and watches the shared defense-map editing lock. Init sets everything up from
 * allianceInfoShared and the war data, computes the countdown target and fetches the lock. Update
 * polls the lock every updateTime seconds, turns the edit button on or off from the lock's expiry,
 * and moves the countdown slider. When the countdown ends, a joined alliance starts the
 * matchmaking animation on AllianceWarsCallCenter, then polls through panelWars.CheckForNextStep
 * and opens the map. Pressing edit tries a PUT on the lock, and only an acquired lock loads the
 * defense editor scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class AllianceWarsPrepareToWarPanel : MonoBehaviour {
	public PayResourcesButton btnJoin;
	public Button btnEditDefenses;
	public GameObject lblJoinedObj;

	public Slider timer;
	public Text lblTime;

	public Text lblTip;
	public UILocalization lblSliderExplanation;
	public Text lblPlayerOwningDefenseMap;

	/// <summary>
	/// Unix timestamp in seconds when the countdown ends; 0 until SetTimes runs, and Update ignores
	/// values of 0 or less.
	/// </summary>
	private int ts;
	/// <summary>
	/// Unix timestamp when the current editing lock counts as expired; 0 until a lock reply has
	/// been processed.
	/// </summary>
	private int tsEditing;
	
	private AlliancePlayer player;
	private MyAlliancePanel controller;
	
	private bool _matchMaking;
	
	/// <summary>
	/// Setting true hides the join, edit and tip controls and starts matchmaking. Setting false
	/// only stores the flag and restores nothing. Update stops checking the countdown once this is
	/// true, so matchmaking starts only once.
	/// </summary>
	private bool matchMaking
	{
		get{return _matchMaking;}
		set{
			_matchMaking = value;
			if(_matchMaking){
				btnJoin.gameObject.SetActive(false);
				btnEditDefenses.gameObject.SetActive(false);
				lblJoinedObj.SetActive(false);
				lblTip.gameObject.SetActive(false);
				lblSliderExplanation.SetNewTid("tid_matchmaking_progress");
				StartMatchMaking();
			}
		}
	}

    void OnDestroy() {
        btnJoin = null;
        lblJoinedObj = null;
        timer = null;
        lblTime = null;
        lblTip = null;
        lblSliderExplanation = null;
        lblPlayerOwningDefenseMap = null;
        player = null;
        controller = null;
        warData = null;
        CleanUpUtils.CleanUp(ref btnEditDefenses);
    }
	
	private AllianceWar warData;
	/// <summary>
	/// Full countdown length in seconds, used as the divisor for the slider fill.
	/// </summary>
	private int secondsToNextStep;

	/// <summary>
	/// Seconds left before the next silent lock poll in Update.
	/// </summary>
	private float countTimeToNextUpdate;
	
	public void Init(AlliancePlayer aPlayer, AllianceWar aWarData, MyAlliancePanel aController)
	{
		// The first silent poll comes updateTime seconds after Init; the lock request below runs
		// at once.
		countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;
		
		matchMaking = false;
		warData = aWarData;
		controller = aController;
		player = aPlayer;

        // The return comes before SetTimes and GetLock, so with wars off no countdown or lock
        // state is set up.
        if (!GameDataManager.Instance.allianceData.warsEnabled) {

            btnEditDefenses.gameObject.SetActive(false);
            btnJoin.gameObject.SetActive(false);
            lblJoinedObj.SetActive(false);
            timer.gameObject.SetActive(false);
            lblPlayerOwningDefenseMap.gameObject.SetActive(false);
            lblSliderExplanation.gameObject.SetActive(false);

            return;
        }

        SetTimes();

		timer.gameObject.SetActive(true);
		// The range 0 to 1.12 fits the countdown, which fills from 0.12 to 1.12, and the
		// matchmaking stages, which use the same values.
		timer.maxValue = 1.12f;
		timer.minValue = 0f;
		
		lblPlayerOwningDefenseMap.gameObject.SetActive(false);
		
		// The first lock check shows the blocker; GotLock then hands the reply to StartOcupiedMap.
		GetLock(true, GotLock, NotGetLock);
		
		// joinWarCosts is indexed by the alliance level from the shared state.
		ForgeResources forgeResource = GameDataManager.Instance.allianceData.joinWarCosts[MegaManagerAlliance.Instance.controller.allianceInfoShared["alliance"].AsObject["level"].AsInt];
		btnJoin.SetValues(forgeResource.t, forgeResource.u, true);
		
		if(MegaManagerAlliance.Instance.controller.allianceInfoShared["joined_war"].AsBool)
		{
			lblJoinedObj.SetActive(true);
			btnJoin.gameObject.SetActive(false);
		}
		else{
			lblJoinedObj.SetActive(false);
			// The join button stays visible, but only ranks whose join_war setting is on can press
			// it.
			if(GameDataManager.Instance.allianceData.ranks[player.rank].join_war)
			{
				btnJoin.gameObject.GetComponent<Button>().interactable = true;
			}
			else{
				btnJoin.gameObject.GetComponent<Button>().interactable = false;
			}
		}
	}

	/// <summary>
	/// Worked example: step01 = 3 and day = 1 give 2 days, or 172800 s. At 18:00 UTC the next UTC
	/// midnight is 21600 s away, so secondsToNextStep is 194400 and ts lands on a UTC midnight.
	/// When day equals step01, only the time to the next midnight is left.
	/// </summary>
	private void SetTimes() {
        int waitingTime = GameDataManager.Instance.allianceData.warsSteps[warData.war].step01 - warData.day;
        long seconds = (long)TimeSpan.FromDays(waitingTime).TotalSeconds;

        DateTime timeNow = DateTime.UtcNow;
        // Midnight at the start of the current UTC day; adding one day below gives the next
        // midnight.
        DateTime newDateTime = new DateTime(timeNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0);
        //Gives time at the begin of next day
        newDateTime = newDateTime.AddDays(1);

        //Gives sesconds until the beginning of next day
        int timestampTomorrowStart = (int)(newDateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds - Utils.GetTimestamp();
        secondsToNextStep = (int)seconds + timestampTomorrowStart;
        this.ts = Utils.GetTimestamp() + secondsToNextStep;
    }
	
	private void StartMatchMaking()
	{
		// The stages run as coroutines on the call center, and MatchMakingFinished is called about
		// 6 seconds later.
		AllianceWarsCallCenter.Instance.StartMatchMaking (timer, lblTime, MatchMakingFinished);
	}
	
	/// <summary>
	/// The polling coroutine belongs to panelWars but is started on this component, so it runs only
	/// while this panel's object is active.
	/// </summary>
	public void MatchMakingFinished()
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		StartCoroutine(controller.panelWars.CheckForNextStep(NextStepReady));
	}
	
	/// <summary>
	/// UpdateData(null) uses the state that CheckForNextStep stored in panelWars.
	/// </summary>
	private void NextStepReady()
	{
		controller.blocker.ShowMsg(string.Empty, 0);
		controller.panelWars.UpdateData(null);
		controller.panelWars.GoToMap();
	}

	public void EditDefensesPressed()
	{
		PutLock();
	}
	
	/// <summary>
	/// GET alliance/lock reports the current lock holder's data.ts. withBlocker is false for the
	/// periodic polls from Update, so they do not cover the screen.
	/// </summary>
	private void GetLock(bool withBlocker, Action<JSONClass> callback, Action<string> errorCollback)
	{
		if(withBlocker){
			controller.blocker.gameObject.SetActive(true);
			controller.blocker.Init("tid_loading");
		}
		
		ObmelorDictionary<string, string> tempDic = Utils.CreateCommonDictionary("-1");
		MegaManagerAlliance.Instance.StartCallService("alliance/lock", "GET", tempDic, callback, errorCollback);
	}
	
	/// <summary>
	/// The first lock reply also updates the blocker's message; the periodic version below does
	/// not.
	/// </summary>
	private void GotLock(JSONClass json){
		Debug.Log("GET LOCK: " + json);
		controller.blocker.ShowMsg(json.ToString(), 0);
		StartOcupiedMap(json);
	}
	
	private void NotGetLock(string msg){
		Debug.Log("GET LOCK: " + msg);
		controller.blocker.ShowMsg(msg, 0);
	}

	private void GotLockUpdate(JSONClass json){
		Debug.Log("GET LOCK: " + json);
		StartOcupiedMap(json);
	}
	
	/// <summary>
	/// Periodic poll failures are only logged, and the current editing state stays as it is.
	/// </summary>
	private void NotGetLockUpdate(string msg){
		Debug.Log("GET LOCK: " + msg);
	}

	/// <summary>
	/// PUT tries to take the editing lock for this player.
	/// </summary>
	private void PutLock()
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		
		ObmelorDictionary<string, string> tempDic = Utils.CreateCommonDictionary("-1");
		MegaManagerAlliance.Instance.StartCallService("alliance/lock", "PUT", tempDic, PutLockSuccess, PutLockNOTSuccess);
	}

	/// <summary>
	/// A reply can succeed as a request yet report acquired false. That case goes down the failure
	/// path with the full JSON text, so the holder's ts can be read again there.
	/// </summary>
	private void PutLockSuccess(JSONClass json){
		if(!json["data"].AsObject["acquired"].AsBool){
			PutLockNOTSuccess(json.ToString());
			return;
		}
		
		Debug.Log("PUT LOCK: " + json);
		// These static values are set before the scene change so the defense editor scene can read
		// the editing flag and the lock's start time.
		MegaManagerAllianceDefense.INITIAL_EDITING = true;
		GlobalVariables.PvP.TS_START_LOCK = json["data"].AsObject["ts"].AsInt;
		GoToDefense();
	}
	
	private void PutLockNOTSuccess(string msg){
		Debug.Log("PUT LOCK: " + msg);
		controller.blocker.ShowMsg(msg, 0);
		lblPlayerOwningDefenseMap.gameObject.SetActive(true);

		// Parses the message to get the data.ts of the player holding the lock.
		JSONNode node = JSON.Parse(msg);
		JSONClass json = node != null ? node.AsObject : null;
		if(json != null){
			StartOcupiedMap(json);
		}
	}

	/// <summary>
	/// Example: lock ts 1000, editingTime 600 and warsMarginTime 60 give 1660, and editing stays
	/// disabled until the clock passes it. Calling Update here applies the label and button state
	/// right away instead of on the next frame.
	/// </summary>
	private void StartOcupiedMap(JSONClass json)
	{
		tsEditing = json["data"].AsObject["ts"].AsInt + GameDataManager.Instance.allianceData.editingTime + GameDataManager.Instance.allianceData.warsMarginTime;
		lblPlayerOwningDefenseMap.gameObject.SetActive(true);
		btnEditDefenses.interactable = false;
		Update();
	}
	
	/// <summary>
	/// Shows the loading panel with goToEditorScene as its callback, so the scene switch happens
	/// through the loading panel; time scale is reset to 1 first.
	/// </summary>
	private void GoToDefense()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1;
		SoundManager.instance.CallBeforeLoadLevel();
		UILoadingPanelControl.instance.callback = goToEditorScene;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.showHide(true);
	}
	
	/// <summary>
	/// The alliance state, rank and defense building are stored statically before LoadLevel,
	/// because this panel is gone once the editor scene loads.
	/// </summary>
	private void goToEditorScene()
	{
		GlobalVariables.Defense.GO_TO_ALLIANCES = true;
		MegaManagerAllianceDefense.allianceInfo = MegaManagerAlliance.Instance.controller.allianceInfoShared;
		Debug.Log("SET THE ALLIANCE FOR DEFENSE: " + MegaManagerAllianceDefense.allianceInfo);
		MegaManagerAllianceDefense.myRank = player.rank;
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		Application.LoadLevel("AllianceDefenseEditor");
		Handheld.StartActivityIndicator();
	}
	
	/// <summary>
	/// Opens the rewards popup for the current war number and the alliance level.
	/// </summary>
	public void WonderPressed()
	{
		PopupManager.Instance.ShowPopupAllianceWarsRewards(warData.war, MegaManagerAlliance.Instance.controller.allianceInfoShared["alliance"].AsObject["level"].AsInt);
	}

    public void InfoPressed() {
        PopupManager.Instance.ShowPopupAllianceWarsTips();
    }

    public void JoinPressed() {
		
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		AllianceWarsCallCenter.Instance.JoinWars (player.alliance, Joined, NotJoined);
	}
	
	/// <summary>
	/// On success the join button is replaced by the joined label.
	/// </summary>
	private void Joined(JSONClass json)
	{
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString(), 0);
		MegaManagerAlliance.Instance.controller.allianceInfoShared["joined_war"].AsBool = true;
		lblJoinedObj.SetActive(true);
		btnJoin.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A failed join shows a localized alert and passes the message to the blocker.
	/// </summary>
	private void NotJoined(string msg)
	{
		Debug.Log(msg);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_cannot_join"), LocalizationManager.Instance.GetText("tid_cannot_join_desc"), null, true, false);
		controller.blocker.ShowMsg(msg, 0);
	}
	
	/// <summary>
	/// The order matters. The lock poll and lock display run every frame, even during matchmaking,
	/// and only the countdown after them stops once matchmaking has begun.
	/// </summary>
	void Update()
	{
        if (!GameDataManager.Instance.allianceData.warsEnabled) return;
		
		// This local value is the current time; this.ts is the countdown target field.
		int ts = Utils.GetTimestamp();
		
		countTimeToNextUpdate -= Time.deltaTime;
		
		if(countTimeToNextUpdate <= 0)
		{
			countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;
			GetLock(false, GotLockUpdate, NotGetLockUpdate);
		}
		
		// When the lock expiry has passed, the holder label is hidden and editing is enabled
		// again; before that, the label shows and editing stays disabled.
		if (tsEditing > 0 && tsEditing <= ts)
		{
			lblPlayerOwningDefenseMap.gameObject.SetActive(false);
			btnEditDefenses.interactable = true;
		}
		else if(tsEditing > 0)
		{
			lblPlayerOwningDefenseMap.gameObject.SetActive(true);
			btnEditDefenses.interactable = false;
		}
		
		if(matchMaking)
		{
		    return;
		}
		
		// At the end of the countdown a joined alliance starts matchmaking, and any other alliance
		// leaves the screen through controller.Init.
		if (this.ts > 0 && this.ts <= ts)
		{
			if(MegaManagerAlliance.Instance.controller.allianceInfoShared["joined_war"].AsBool)
			{
				matchMaking = true;
			}
			else{
				MegaManagerAlliance.Instance.controller.Init(string.Empty);
			}
		}
		else if(this.ts > 0)
		{
			// Example: with secondsToNextStep 194400 and 97200 s left, the value is 0.12 + (1 -
			// 0.5) = 0.62. It starts at 0.12 and reaches 1.12 at zero.
			timer.value = 0.12f + (1f - (float)(this.ts - ts) / (float)secondsToNextStep);
			lblTime.text = Utils.SecondsToDHMS(this.ts - ts);
		}
	}
}
