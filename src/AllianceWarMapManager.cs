/*
 * Drives the alliance-war map screen: it lays out the alliance countries and the wonder, counts
 * down to the war's stage changes, and tracks the player's attack quota. Init picks a stage from
 * warData.step. Stage 2 waits for its deadline, then fetches the alliance state, and GotAlliance
 * moves the war to stage 3. In stage 3, Update polls the alliance state and the wonder lock every
 * updateTime seconds, and the country buttons are refreshed from the lock's holder and expiry.
 * Acquiring the lock through AttackWonder sends the player either to a battle scene (to attack the
 * wonder) or to the defense editor (if they already own it).
 */
using System;
using Valteren.Popups;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AllianceWarMapManager : MonoBehaviour
{
	[Header("All")]
	public GameObject all;

	[Header("Popups")]
	public PopupWonderOccupied wonderOccupiedPopup;

	[Header("Colors")]
	public Color homeColor;

	public Color ownerColor;

	public Color attackingColor;

	public Color reparingColor;

	[Header("Counters and Timers")]
	public GameObject attacksCounterRootObj;

	public Text lblAttacks;

	public Slider sliderTimerStages;

	public Text lblTimerStages;

	public Text lblStage01;

	public Text lblStage02;

	public GameObject nextAttacksTimerRootObj;

	public Slider sliderTimerNextAttacks;

	public Text lblTimerNextAttacks;

	[Header("Countires")]
	public AllianceCountry[] countires;

	public WonderCountry wonderCountry;

	private AllianceWarsPanel controller;

	private JSONArray alliancesData;

	private AlliancePlayer player;

	private AllianceWar warData;

	/// <summary>
	/// Absolute Unix-second deadline for stage 2 to end. Update sets it to 0 once it has fired, so
	/// the fetch runs only once.
	/// </summary>
	private int ts01;

	/// <summary>
	/// Absolute Unix-second deadline for stage 3 to end; it is cleared to 0 after EndWars runs.
	/// </summary>
	private int ts02;

	/// <summary>
	/// Seconds from Init to the stage-2 deadline, used as the countdown slider's denominator.
	/// </summary>
	private int secondsToNextStep01;

	private int secondsToNextStep02;

	[HideInInspector]
	public int wonderOwner;

	/// <summary>
	/// Seconds left before the next stage-3 poll, counted down by Update.
	/// </summary>
	private float countTimeToNextUpdate;

	/// <summary>
	/// Alliance holding the wonder lock, as last reported by the server or set on a successful PUT.
	/// </summary>
	private int allianceWithActionOnWonder;

	/// <summary>
	/// Unix time when the wonder lock expires, including the action time and the margin. A value of
	/// 0 means there is no active lock.
	/// </summary>
	private int wonderActionTS;

	[HideInInspector]
	public bool PlayerIsWonderOwner
	{
		get
		{
			return wonderOwner == player.alliance;
		}
	}

	private void OnDestroy()
	{
		all = null;
		wonderOccupiedPopup = null;
		attacksCounterRootObj = null;
		lblAttacks = null;
		sliderTimerStages = null;
		lblTimerStages = null;
		lblStage01 = null;
		lblStage02 = null;
		nextAttacksTimerRootObj = null;
		sliderTimerNextAttacks = null;
		lblTimerNextAttacks = null;
		countires = null;
		wonderCountry = null;
		controller = null;
		alliancesData = null;
		player = null;
		warData = null;
	}

	/// <summary>
	/// Order matters: SetTimes and SetAttacksDefends must run before InitPreStage, which hides the
	/// counters and sets the slider maxima, and before the stage setup turns the right parts back
	/// on. Steps other than 2 or 3 leave the screen in its pre-stage state.
	/// </summary>
	public void Init(AllianceWarsPanel aController, AllianceWar aWarData, JSONArray aAlliancesData, AlliancePlayer aPlayer)
	{
		countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;
		all.SetActive(true);
		warData = aWarData;
		controller = aController;
		alliancesData = aAlliancesData;
		player = aPlayer;
		SetTimes();
		SetAttacksDefends();
		InitPreStage();
		switch (warData.step)
		{
		case 2:
			InitStage01();
			UpdateCountries();
			break;
		case 3:
			// The lock request is asynchronous, so the popup and the countries below are first
			// drawn without lock data; GotLock redraws them once the reply arrives.
			GetLock(true, GotLock, NotGetLock);
			InitStage02();
			JSONClass bestAllianceWithMostyFlagas = GetBestAllianceWithMostyFlagas();
			ShowWonderOccupiedPopup(bestAllianceWithMostyFlagas);
			wonderOwner = bestAllianceWithMostyFlagas["alliance"].AsInt;
			UpdateCountries();
			break;
		}
	}

	private void UpdateWonderCountry()
	{
		// The result is "attack" when a lock is active and held by an alliance that does not own
		// the wonder, "edit" when the owner holds it, and empty when there is no lock.
		string action = ((wonderActionTS <= 0 || wonderOwner == allianceWithActionOnWonder) ? ((wonderActionTS <= 0 || wonderOwner != allianceWithActionOnWonder) ? string.Empty : "edit") : "attack");
		wonderCountry.Init(warData.step == 2, this, action);
	}

	public void UpdateCountries()
	{
		UpdateWonderCountry();
		int slotIndex = 1;
		// Slot 0 is reserved for the player's alliance; other alliances fill slots 1 to 6 in data
		// order. The loop stops as soon as six others are placed, even if the player's entry comes
		// later.
		foreach (JSONNode item in alliancesData)
		{
			if (slotIndex > 6)
			{
				break;
			}
			string action = ((wonderActionTS <= 0 || wonderOwner == allianceWithActionOnWonder) ? ((wonderActionTS <= 0 || wonderOwner != allianceWithActionOnWonder) ? string.Empty : "edit") : "attack");
			// Only the country of the alliance holding the lock shows the action; every other
			// country gets an empty action.
			if (item.AsObject["alliance"].AsInt != allianceWithActionOnWonder)
			{
				action = string.Empty;
			}
			if (item.AsObject["alliance"].AsInt == player.alliance)
			{
				countires[0].Init(warData.step == 2, item.AsObject, this, true, action);
				continue;
			}
			countires[slotIndex].Init(warData.step == 2, item.AsObject, this, false, action);
			slotIndex++;
		}
		// Unused slots from slotIndex onward are hidden, so a shorter war map does not keep stale
		// countries from an earlier call.
		for (int i = slotIndex; i < countires.Length; i++)
		{
			countires[i].gameObject.SetActive(false);
		}
	}

	private void GetLock(bool withBlocker, Action<JSONClass> callback, Action<string> errorCollback)
	{
		if (withBlocker)
		{
			controller.controller.blocker.gameObject.SetActive(true);
			controller.controller.blocker.Init("tid_loading");
		}
		ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
		MegaManagerAlliance.Instance.StartCallService("alliance/lock", "GET", dictionary, callback, errorCollback);
	}

	private void GotLock(JSONClass json)
	{
		Debug.Log("GET LOCK: " + json);
		controller.controller.blocker.ShowMsg(json.ToString());
		allianceWithActionOnWonder = json["data"].AsObject["alliance"].AsInt;
		// The expiry is the server's lock start time plus attackingTime plus warsMarginTime. For
		// example, with a start of 1000, an attack time of 300 and a margin of 60, the lock
		// expires at 1360.
		wonderActionTS = json["data"].AsObject["ts"].AsInt + GameDataManager.Instance.allianceData.attackingTime + GameDataManager.Instance.allianceData.warsMarginTime;
		UpdateCountries();
	}

	private void NotGetLock(string msg)
	{
		Debug.Log("GET LOCK: " + msg);
		controller.controller.blocker.ShowMsg(msg);
	}

	/// <summary>
	/// Poll variant of GotLock: it does not touch the blocker, so the periodic refresh stays
	/// silent.
	/// </summary>
	private void GotLockUpdate(JSONClass json)
	{
		Debug.Log("GET LOCK: " + json);
		allianceWithActionOnWonder = json["data"].AsObject["alliance"].AsInt;
		wonderActionTS = json["data"].AsObject["ts"].AsInt + GameDataManager.Instance.allianceData.attackingTime + GameDataManager.Instance.allianceData.warsMarginTime;
		UpdateCountries();
	}

	private void NotGetLockUpdate(string msg)
	{
		Debug.Log("GET LOCK: " + msg);
	}

	public void AttackWonder()
	{
		PutLock();
	}

	private void PutLock()
	{
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
		MegaManagerAlliance.Instance.StartCallService("alliance/lock", "PUT", dictionary, PutLockSuccess, PutLockNOTSuccess);
	}

	/// <summary>
	/// A reply without "acquired" set is handled as a failure, and its JSON text is shown through
	/// the same path as a network error.
	/// </summary>
	private void PutLockSuccess(JSONClass json)
	{
		if (!json["data"].AsObject["acquired"].AsBool)
		{
			PutLockNOTSuccess(json.ToString());
			return;
		}
		Debug.Log("PUT LOCK: " + json);
		controller.controller.blocker.ShowMsg(json.ToString());
		allianceWithActionOnWonder = player.alliance;
		bool isAttack = player.alliance != wonderOwner;
		// An owner gets editingTime to change the wonder's defense; any other alliance gets
		// attackingTime.
		int aSeconds = ((!isAttack) ? GameDataManager.Instance.allianceData.editingTime : GameDataManager.Instance.allianceData.attackingTime);
		wonderActionTS = json["data"].AsObject["ts"].AsInt + aSeconds + GameDataManager.Instance.allianceData.warsMarginTime;
		UpdateCountries();
		// The lock start is saved globally before the scene switch so the next scene can read it.
		GlobalVariables.PvP.TS_START_LOCK = json["data"].AsObject["ts"].AsInt;
		if (isAttack)
		{
			GotToBattle();
		}
		else
		{
			GoToDefense();
		}
	}

	private void PutLockNOTSuccess(string msg)
	{
		Debug.Log("PUT LOCK: " + msg);
		controller.controller.blocker.ShowMsg(msg);
	}

	/// <summary>
	/// The battle targets the wonder entry from the war map, and that entry's "level" sets the PvP
	/// level. The scene loads only when the loading panel calls goToBattleScene.
	/// </summary>
	private void GotToBattle()
	{
		MegaManagerAllianceDefense.allianceInfo = GetBestAllianceWithMostyFlagas();
		GlobalVariables.PvP.MAP_NAME = "getTheWonderMap";
		GlobalVariables.PvP.LEVEL = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
		GlobalVariables.PvP.ALLIANCE_WAR_BATTLE = true;
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1f;
		SoundManager.instance.CallBeforeLoadLevel();
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.callback = goToBattleScene;
		UILoadingPanelControl.instance.showHide(true);
	}

	private static void goToBattleScene()
	{
		GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.ALLIANCE;
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE);
		SceneManager.LoadScene("AllianceBattleEditor");
		Handheld.StartActivityIndicator();
	}

	private void GoToDefense()
	{
		GlobalVariables.Defense.GO_TO_ALLIANCES = true;
		MegaManagerAllianceDefense.myRank = player.rank;
		MegaManagerAllianceDefense.INITIAL_EDITING = false;
		MegaManagerAllianceDefense.allianceInfo = MegaManagerAlliance.Instance.controller.allianceInfoShared;
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1f;
		SoundManager.instance.CallBeforeLoadLevel();
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.callback = goToEditorScene;
		UILoadingPanelControl.instance.showHide(true);
	}

	private void goToEditorScene()
	{
		GlobalVariables.Defense.GO_TO_ALLIANCES = true;
		MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE);
		SceneManager.LoadScene("AllianceDefenseEditor");
		Handheld.StartActivityIndicator();
	}

	private void GetAllianceInfo(int alliance, bool withBlocker, Action<JSONClass> callback, Action<string> errorCollback)
	{
		if (withBlocker)
		{
			controller.controller.blocker.gameObject.SetActive(true);
			controller.controller.blocker.Init("tid_loading");
		}
		ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
		dictionary.Add("alliance", alliance.ToString());
		MegaManagerAlliance.Instance.StartCallService("alliance/state", "GET", dictionary, callback, errorCollback);
	}

	/// <summary>
	/// Runs when stage 2 ends: it stores the fresh shared alliance info, replaces the war map,
	/// moves warData to step 3 and redraws the map in stage-3 mode.
	/// </summary>
	private void GotAlliance(JSONClass json)
	{
		Debug.Log(json);
		controller.controller.blocker.ShowMsg(json.ToString());
		JSONClass data = json["data"].AsObject;
		MegaManagerAlliance.Instance.controller.allianceInfoShared = data;
		alliancesData = data["alliance"].AsObject["war_map"].AsArray;
		JSONClass bestAllianceWithMostyFlagas = GetBestAllianceWithMostyFlagas();
		ShowWonderOccupiedPopup(bestAllianceWithMostyFlagas);
		wonderOwner = bestAllianceWithMostyFlagas["alliance"].AsInt;
		warData.step = 3;
		InitStage02();
		UpdateCountries();
		SetAttacksDefends();
	}

	/// <summary>
	/// Poll variant: the occupied popup opens only when the wonder's holder has changed since the
	/// last update.
	/// </summary>
	private void GotAllianceUpdate(JSONClass json)
	{
		Debug.Log(json);
		JSONClass data = json["data"].AsObject;
		MegaManagerAlliance.Instance.controller.allianceInfoShared = data;
		alliancesData = data["alliance"].AsObject["war_map"].AsArray;
		JSONClass bestAllianceWithMostyFlagas = GetBestAllianceWithMostyFlagas();
		if (wonderOwner != bestAllianceWithMostyFlagas["alliance"].AsInt)
		{
			ShowWonderOccupiedPopup(bestAllianceWithMostyFlagas);
		}
		wonderOwner = bestAllianceWithMostyFlagas["alliance"].AsInt;
		UpdateCountries();
	}

	/// <summary>
	/// Returns the war-map entry whose "alliance" equals the shared info's "wonder" value. It uses
	/// the first match, or an empty JSONClass if none matches, in which case reading "alliance"
	/// from it yields 0.
	/// </summary>
	private JSONClass GetBestAllianceWithMostyFlagas()
	{
		JSONClass result = new JSONClass();
		int wonderAlliance = MegaManagerAlliance.Instance.controller.allianceInfoShared["wonder"].AsInt;
		foreach (JSONNode item in alliancesData)
		{
			if (item["alliance"].AsInt == wonderAlliance)
			{
				result = item.AsObject;
				break;
			}
		}
		return result;
	}

	private void DidntGetAlliance(string msg)
	{
		Debug.Log(msg);
		controller.controller.blocker.ShowMsg(msg);
		// On failure, the alliance controller is re-initialised with an empty string.
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}

	private void DidntGetAllianceUpdate(string msg)
	{
		Debug.Log(msg);
		controller.controller.blocker.ShowMsg(msg);
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}

	private void SetAttacksDefends()
	{
		// All three values at zero is treated as having no quota yet, so a fresh one is granted.
		// When only the reload timestamp is zero, the current count is shown. Otherwise a reload
		// is pending, and Update shows its timer.
		if (PlayerManager.Instance.player.allianceWarAttacks == 0 && PlayerManager.Instance.player.allianceWarDefends == 0 && PlayerManager.Instance.player.allianceWarActionsTS == 0)
		{
			ResetAttacks();
		}
		else if (PlayerManager.Instance.player.allianceWarActionsTS == 0)
		{
			attacksCounterRootObj.SetActive(true);
			nextAttacksTimerRootObj.SetActive(false);
			lblAttacks.text = PlayerManager.Instance.player.allianceWarAttacks.ToString();
		}
		else
		{
			attacksCounterRootObj.SetActive(true);
			nextAttacksTimerRootObj.SetActive(true);
		}
	}

	private void ResetAttacks()
	{
		// A level-0 alliance building is read as level 1, so the quota table lookup still finds a
		// row. The table is indexed by rank, then by level.
		int allianceLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		if (allianceLevel == 0)
		{
			allianceLevel = 1;
		}
		PlayerManager.Instance.player.allianceWarAttacks = GameDataManager.Instance.allianceData.attacksDefends[player.rank][allianceLevel].attacks;
		PlayerManager.Instance.player.allianceWarDefends = GameDataManager.Instance.allianceData.attacksDefends[player.rank][allianceLevel].defends;
		PlayerManager.Instance.player.allianceWarActionsTS = 0;
		PlayerManager.Instance.player.SaveData();
		attacksCounterRootObj.SetActive(true);
		nextAttacksTimerRootObj.SetActive(false);
		lblAttacks.text = PlayerManager.Instance.player.allianceWarAttacks.ToString();
	}

	/// <summary>
	/// The days left until stage 2 ends are step01 + step02 − day, converted to seconds and added
	/// to the seconds until the next UTC midnight. For example, with step01 = 2, step02 = 3 and day
	/// 1, that is 4 days (345600 s) plus the time to midnight. The stage-3 end also adds step03.
	/// </summary>
	private void SetTimes()
	{
		AllianceWarsSteps allianceWarsSteps = GameDataManager.Instance.allianceData.warsSteps[warData.war];
		int daysToStep01 = allianceWarsSteps.step02 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step01 - warData.day;
		int daysToStep01Seconds = (int)TimeSpan.FromDays(daysToStep01).TotalSeconds;
		DateTime utcNow = DateTime.UtcNow;
		DateTime nextMidnight = new DateTime(utcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
		nextMidnight = nextMidnight.AddDays(1.0);
		TimeSpan sinceEpoch = nextMidnight - new DateTime(1970, 1, 1);
		int secondsToMidnight = (int)sinceEpoch.TotalSeconds - Utils.GetTimestamp();
		secondsToNextStep01 = daysToStep01Seconds + secondsToMidnight;
		ts01 = Utils.GetTimestamp() + secondsToNextStep01;
		AllianceWarsSteps allianceWarsSteps2 = GameDataManager.Instance.allianceData.warsSteps[warData.war];
		int daysToStep02 = allianceWarsSteps2.step03 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step02 + GameDataManager.Instance.allianceData.warsSteps[warData.war].step01 - warData.day;
		int daysToStep02Seconds = (int)TimeSpan.FromDays(daysToStep02).TotalSeconds;
		secondsToNextStep02 = daysToStep02Seconds + secondsToMidnight;
		ts02 = Utils.GetTimestamp() + secondsToNextStep02;
	}

	private void InitPreStage()
	{
		attacksCounterRootObj.SetActive(false);
		lblStage02.gameObject.SetActive(false);
		lblStage01.gameObject.SetActive(false);
		nextAttacksTimerRootObj.SetActive(false);
		// The maximum of 1.12 matches the 0.12 offset added in Update, so a countdown fills the
		// slider from 0.12 at its start to 1.12 when it reaches zero.
		sliderTimerStages.maxValue = 1.12f;
		sliderTimerNextAttacks.maxValue = 1.12f;
	}

	private void InitStage01()
	{
		attacksCounterRootObj.SetActive(true);
		lblStage02.gameObject.SetActive(false);
		lblStage01.gameObject.SetActive(true);
		nextAttacksTimerRootObj.SetActive(false);
	}

	private void InitStage02()
	{
		attacksCounterRootObj.SetActive(true);
		lblStage02.gameObject.SetActive(true);
		lblStage01.gameObject.SetActive(false);
		nextAttacksTimerRootObj.SetActive(false);
	}

	public void AttackPressed(JSONClass allianceInfo)
	{
		MegaManagerAlliance.Instance.controller.attackPopup.gameObject.SetActive(true);
		MegaManagerAlliance.Instance.controller.attackPopup.Init(allianceInfo, this);
	}

	/// <summary>
	/// Fetches the state and the lock without the blocker, so polling does not interrupt the
	/// player.
	/// </summary>
	private void UpdateMap()
	{
		GetAllianceInfo(player.alliance, false, GotAllianceUpdate, DidntGetAllianceUpdate);
		GetLock(false, GotLockUpdate, NotGetLockUpdate);
	}

	private void Update()
	{
        int step = warData.step;
        if (step == 3)
        {
            countTimeToNextUpdate -= Time.deltaTime;
            if (countTimeToNextUpdate <= 0f)
            {
                countTimeToNextUpdate = GameDataManager.Instance.allianceData.updateTime;
                UpdateMap();
            }
        }
        int timestamp = Utils.GetTimestamp();
		switch (warData.step)
		{
		case 2:
			if (ts01 > 0 && ts01 <= timestamp)
			{
				GetAllianceInfo(player.alliance, true, GotAlliance, DidntGetAlliance);
				ts01 = 0;
			}
			else if (ts01 > 0)
			{
				// Example: with 1000 seconds in total and 250 left, the value is 0.12 + 1 − 0.25 =
				// 0.87 out of 1.12.
				sliderTimerStages.value = 0.12f + 1f - (float)(ts01 - timestamp) / (float)secondsToNextStep01;
				lblTimerStages.text = Utils.SecondsToDHMS(ts01 - timestamp);
			}
			break;
		case 3:
			if (ts02 > 0 && ts02 <= timestamp)
			{
				EndWars();
				ts02 = 0;
			}
			else if (ts02 > 0)
			{
				sliderTimerStages.value = 0.12f + 1f - (float)(ts02 - timestamp) / (float)secondsToNextStep02;
				lblTimerStages.text = Utils.SecondsToDHMS(ts02 - timestamp);
			}
			break;
		}
		// When the reload time has passed, the quota is refilled. While it is pending, the timer
		// replaces the attack counter.
		if (PlayerManager.Instance.player.allianceWarActionsTS > 0 && PlayerManager.Instance.player.allianceWarActionsTS <= timestamp)
		{
			ResetAttacks();
		}
		else if (PlayerManager.Instance.player.allianceWarActionsTS > 0)
		{
			nextAttacksTimerRootObj.SetActive(true);
			attacksCounterRootObj.SetActive(false);
			sliderTimerNextAttacks.value = 0.12f + 1f - (float)(PlayerManager.Instance.player.allianceWarActionsTS - timestamp) / (float)GameDataManager.Instance.allianceData.attacksReloadTime;
			lblTimerNextAttacks.text = Utils.SecondsToDHMS(PlayerManager.Instance.player.allianceWarActionsTS - timestamp);
		}
		// When the wonder lock expires, it is cleared and the countries redrawn, so the attack or
		// edit action disappears.
		if (wonderActionTS > 0 && wonderActionTS <= timestamp)
		{
			wonderActionTS = 0;
			UpdateCountries();
		}
	}

	private void EndWars()
	{
		all.SetActive(false);
	}

	public void HideWonderOccupiedPopup()
	{
		wonderOccupiedPopup.gameObject.SetActive(false);
		all.SetActive(true);
	}

	public void ShowWonderOccupiedPopup(JSONClass data)
	{
		wonderOccupiedPopup.gameObject.SetActive(true);
		wonderOccupiedPopup.Init(data, this);
		all.SetActive(false);
	}

	/// <summary>
	/// Each attack or scout costs one action. Reaching zero starts a reload of attacksReloadTime
	/// seconds, and the state is saved right away.
	/// </summary>
	public void AttackOrScoutExecuted()
	{
		PlayerManager.Instance.player.allianceWarAttacks--;
		if (PlayerManager.Instance.player.allianceWarAttacks <= 0)
		{
			PlayerManager.Instance.player.allianceWarActionsTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.attacksReloadTime;
		}
		PlayerManager.Instance.player.SaveData();
	}
}
