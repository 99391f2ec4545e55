/*
 * Shows the ranking screen with three tabs (hall of fame, tournament and alliances), each backed
 * by one HTTP request to the game server. Init or ToggleChanged starts the GetRanking coroutine,
 * which sends the request. OnHTTPResult then passes a successful reply to FillData, which fills
 * the slot rows, the player's own row and the countdown that Update ticks each frame.
 * currentRanking and currentToggle are shared across these steps, so a reply for a tab the user
 * has already left is dropped. Prize tables are built once per Init from locally loaded reward
 * data, and the user switches between them and the ranking table.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingPanel : MonoBehaviour
{
	/// <summary>
	/// Request context carried through the HTTP wrapper so the reply can be matched to the tab that
	/// asked for it.
	/// </summary>
	private struct OnPvPRankingData
	{
		public string ranking;
	}

	private const string RankingUrlFormat = "https://{0}/pvp/ranking?ranking={1}&activate={2}{3}";

	public BlockerMessager blocker;

	public Transform root;

	public GameObject objWaiting;

	public Transform loaded;

	private bool loading;

	private Coroutine coroutine;

	public Toggle toggleHallOfFame;

	public Toggle toggleTournament;

	public Toggle toggleAlliance;

	public ScrollRect scrollRect;

	public GameObject rankingTable;

	public GameObject pricesTable;

	public GameObject pricesRoot;

	public GameObject pricesTableAlliance;

	public GameObject pricesRootAlliance;

	public Button checkPricesButton;

	public Button backToRankingButton;

	public GameObject PriceTabPrefab;

	public Text lblTimer;

	public Slider sliderTimer;

	/// <summary>
	/// Countdown bounds in the units of Utils.GetTimestamp; a _startTs of 0 means no ranking has
	/// loaded yet, so Update does nothing.
	/// </summary>
	private int _endTs;

	private int _startTs;

	public RectTransform rootNoTitleNoPlayer;

	public RectTransform rootNoTitlePlayer;

	public RankingSlot mySlot;

	public RankingSlot[] slots;

	/// <summary>
	/// Name of the ranking most recently requested, which OnHTTPResult compares against to drop
	/// replies from earlier requests.
	/// </summary>
	private string currentRanking = string.Empty;

	public Toggle currentToggle;

	public MyAllianceRankingScreen allianceRankingScreen;

	private void OnDestroy()
	{
		PriceTabPrefab = null;
		lblTimer = null;
		rootNoTitleNoPlayer = null;
		rootNoTitlePlayer = null;
		mySlot = null;
		coroutine = null;
		scrollRect = null;
		rankingTable = null;
		pricesTable = null;
		pricesRoot = null;
		root = null;
		objWaiting = null;
		loaded = null;
		CleanUpUtils.CleanUp(ref slots);
		CleanUpUtils.CleanUp(ref checkPricesButton);
		CleanUpUtils.CleanUp(ref backToRankingButton);
	}

	private void Update()
	{
		// Nothing to show until FillData has set the period.
		if (_startTs == 0)
		{
			return;
		}
		int timestamp = Utils.GetTimestamp();
		// Once the end time passes, the timer is hidden and _endTs is zeroed, so this branch runs
		// only once.
		if (_endTs > 0 && _endTs <= timestamp)
		{
			sliderTimer.gameObject.SetActive(false);
			lblTimer.gameObject.SetActive(false);
			_endTs = 0;
		}
		else if (_endTs > 0)
		{
			// The fill is the elapsed fraction shifted up by 0.12: with start 1000, end 1100 and
			// now 1050 it gives 0.12 + (1 - 50/100) = 0.62.
			sliderTimer.value = 0.12f + (1f - (float)(_endTs - timestamp) / (float)(_endTs - _startTs));
			lblTimer.text = Utils.SecondsToDHMS(_endTs - timestamp);
		}
	}

	public void Init()
	{
		allianceRankingScreen.gameObject.SetActive(false);
		blocker.gameObject.SetActive(true);
		blocker.Init("tid_loading");
		MegaManager.Instance.topBar.HidePlayerInfo();
		MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_rankings_screen"));
		MegaManager.Instance.topBar.primeryBackButtonAction = ClosePressed;
		rankingTable.gameObject.SetActive(true);
		loaded.gameObject.SetActive(false);
		objWaiting.gameObject.SetActive(true);
		// Tab priority is hall of fame, then tournament, with alliances used when neither of those
		// is on.
		if (toggleHallOfFame.isOn)
		{
			coroutine = StartCoroutine(GetRanking("global"));
			currentToggle = toggleHallOfFame;
		}
		else if (toggleTournament.isOn)
		{
			coroutine = StartCoroutine(GetRanking("pvp"));
			currentToggle = toggleTournament;
		}
		else
		{
			coroutine = StartCoroutine(GetRanking("alliances"));
			currentToggle = toggleAlliance;
		}
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		backToRankingButton.gameObject.SetActive(false);
		FillAwards();
	}

	/// <summary>
	/// Rebuilds both prize lists, numbering entries from 1 in the dictionary's iteration order.
	/// Each list uses the reward table keyed by the current ranking and falls back to the generic
	/// key when that one is missing.
	/// </summary>
	private void FillAwards()
	{
		// Destroy is deferred to the end of the frame, so old rows linger briefly next to the new
		// ones.
		foreach (Transform item in pricesRoot.transform)
		{
			Object.Destroy(item.gameObject);
		}
		foreach (Transform item2 in pricesRootAlliance.transform)
		{
			Object.Destroy(item2.gameObject);
		}
		int num = 1;
		string key = "rewards_" + PVPCommunicationManager.currentRanking;
		ObmelorDictionary<string, JSONClass> obmelorDictionary = ((!GameDataManager.Instance.pvpRewards.ContainsKey(key)) ? GameDataManager.Instance.pvpRewards["rewards"] : GameDataManager.Instance.pvpRewards[key]);
		foreach (KeyValuePair<string, JSONClass> item3 in obmelorDictionary)
		{
			GameObject obj = ObjectsInstantiator.LoadObject(PriceTabPrefab);
			obj.transform.SetParent(pricesRoot.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.GetComponent<PrizeSlot>().Init(num, item3);
			num++;
		}
		num = 1;
		key = "alliance_rewards_" + PVPCommunicationManager.currentRankingAlliances;
		obmelorDictionary = ((!GameDataManager.Instance.pvpRewardsAlliances.ContainsKey(key)) ? GameDataManager.Instance.pvpRewardsAlliances["alliance_rewards"] : GameDataManager.Instance.pvpRewardsAlliances[key]);
		foreach (KeyValuePair<string, JSONClass> item4 in obmelorDictionary)
		{
			GameObject obj2 = ObjectsInstantiator.LoadObject(PriceTabPrefab);
			obj2.transform.SetParent(pricesRootAlliance.transform);
			obj2.transform.localScale = Vector3.one;
			obj2.transform.localPosition = Vector3.zero;
			obj2.transform.localRotation = Quaternion.identity;
			obj2.GetComponent<PrizeSlot>().Init(num, item4);
			num++;
		}
	}

	/// <summary>
	/// Turns a successful ranking reply into the visible table. The leaderboard must not have more
	/// entries than slots, since slots[i] is indexed directly.
	/// </summary>
	private void FillData(JSONClass objResponse)
	{
		// Scrolls the list back to the top for every new reply.
		root.GetComponent<RectTransform>().anchoredPosition = new Vector2(root.GetComponent<RectTransform>().anchoredPosition.x, 0f);
		if (objResponse.ContainsKey("data") && objResponse["data"].AsObject.ContainsKey("trophies"))
		{
			JSONClass asObject = objResponse["data"].AsObject["trophies"].AsObject;
			PlayerManager.Instance.player.trophies = asObject["global"].AsInt;
			MegaManager.Instance.topBar.UpdateTrophies(true);
		}
		JSONClass asObject2 = objResponse["data"].AsObject["position"].AsObject;
		// The player's own position is looked up under the key named by the reply's own "ranking"
		// field.
		int asInt = asObject2[objResponse["data"].AsObject["ranking"].Value].AsInt;
		int count = objResponse["data"].AsObject["leaderboard"].AsArray.Count;
		int i;
		for (i = 0; i < objResponse["data"].AsObject["leaderboard"].AsArray.Count; i++)
		{
			slots[i].gameObject.SetActive(true);
			JSONClass asObject3 = objResponse["data"].AsObject["leaderboard"].AsArray[i].AsObject;
			slots[i].Init(this, i + 1, asObject3, -1, currentToggle == toggleAlliance);
		}
		// Continues from where the leaderboard ended and hides the unused rows.
		for (; i < slots.Length; i++)
		{
			slots[i].gameObject.SetActive(false);
		}
		// The separate own-position row is needed only when the player falls outside the listed
		// rows: with 50 entries and position 73 it is shown, and with position 12 it is hidden.
		bool flag = asInt > count;
		// mySlot is refilled only for players whose defense building is above level 0. In the
		// alliance tab the player must also belong to an alliance.
		if (PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE) > 0)
		{
			JSONClass jSONClass = new JSONClass();
			if (currentToggle != toggleAlliance)
			{
				jSONClass["trophies"] = new JSONData(PlayerManager.Instance.player.trophies);
				jSONClass["name"] = PlayerManager.Instance.player.playerAllianceName;
				jSONClass["power"] = PlayerManager.Instance.player.totalPower.ToString();
				mySlot.Init(this, asInt, jSONClass, asInt);
			}
			else if (PlayerManager.Instance.player.allianceId > 0)
			{
				jSONClass["trophies"] = new JSONData(objResponse["data"].AsObject["trophies"].AsObject[PVPCommunicationManager.currentRankingAlliances].AsInt);
				jSONClass["name"] = PlayerManager.Instance.player.allianceInfo["alliance"].AsObject["name"].Value;
				jSONClass["power"] = PlayerManager.Instance.player.allianceInfo["alliance"].AsObject["power"].Value;
				jSONClass["members"] = PlayerManager.Instance.player.allianceInfo["alliance"].AsObject["members"].Value;
				jSONClass["flag"] = ((PlayerManager.Instance.player.allianceFlag != null) ? PlayerManager.Instance.player.allianceFlag.ToString() : "1_0_0_0_0_0");
				mySlot.Init(this, asInt, jSONClass, asInt, true);
			}
		}
		// The viewport takes the size and position of one of two layout rectangles, depending on
		// whether the own-position row takes up room.
		mySlot.gameObject.SetActive(flag);
		RectTransform rectTransform = null;
		if (flag)
		{
			rectTransform = rootNoTitleNoPlayer;
		}
		else if (!flag)
		{
			rectTransform = rootNoTitlePlayer;
		}
		scrollRect.viewport.GetComponent<RectTransform>().anchoredPosition = rectTransform.anchoredPosition;
		scrollRect.viewport.GetComponent<RectTransform>().sizeDelta = rectTransform.sizeDelta;
		backToRankingButton.gameObject.SetActive(false);
		checkPricesButton.gameObject.SetActive(currentToggle != toggleHallOfFame);
		_endTs = objResponse["data"].AsObject["end"].AsInt;
		// The tournament tab uses the PVP duration and the other tabs use the alliance duration,
		// so Update can compute the fraction elapsed.
		_startTs = _endTs - GameDataManager.Instance.GetGlobal((currentToggle != toggleTournament) ? GLOBAL.PVP_ALLIANCES_DURATION : GLOBAL.PVP_DURATION).AsInt;
		sliderTimer.gameObject.SetActive(currentToggle != toggleHallOfFame);
	}

	private static void OnHTTPInit(IFormWrapper form, OnPvPRankingData data)
	{
	}

	/// <summary>
	/// Callback from HTTPWrapper. On success it reveals the list; on a network error or a reply
	/// whose status is not "success" it shows the retry popup.
	/// </summary>
	private void OnHTTPResult(string error, string text, OnPvPRankingData data)
	{
		// A reply for a ranking other than the latest request is discarded.
		if (data.ranking != currentRanking)
		{
			return;
		}
		if (!string.IsNullOrEmpty(error))
		{
			HandleError("ranking_error_connecting");
		}
		else
		{
			JSONNode parsed = JSON.Parse(text);
			JSONClass asObject = (parsed != null) ? parsed.AsObject : null;
			if (asObject != null && asObject["status"].Value == "success")
			{
				FillData(asObject);
				loaded.gameObject.SetActive(true);
				blocker.gameObject.SetActive(false);
				objWaiting.gameObject.SetActive(false);
			}
			else
			{
				HandleError("pvp_error_parsing_data");
			}
		}
		loading = false;
		coroutine = null;
	}

	/// <summary>
	/// Prepares the view and fires the request. The coroutine itself ends after one frame, and the
	/// result arrives later through OnHTTPResult.
	/// </summary>
	public IEnumerator GetRanking(string ranking)
	{
		loading = true;
		currentRanking = ranking;
		objWaiting.gameObject.SetActive(true);
		loaded.gameObject.SetActive(false);
		// Tells the server whether the player's rank is active, based on whether the defense
		// building is above level 0.
		bool activateRank = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0;
		string url = string.Format(RankingUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), ranking, activateRank.ToString().ToLower(), ConnectionManager.Instance.GetCommonParams());
		new HTTPWrapper<OnPvPRankingData>(url, StartCoroutine, OnHTTPInit, OnHTTPResult, EHTTPMethod.Get).Send(new OnPvPRankingData
		{
			ranking = ranking
		});
		yield return null;
	}

	public void HandleError(string error)
	{
		string title = LocalizationManager.Instance.GetText("tid_ranking_error_searching_title");
		string text = LocalizationManager.Instance.GetText("tid_ranking_error_desc");
		string yesButton = LocalizationManager.Instance.GetText("tid_ranking_error_c1");
		string noButton = LocalizationManager.Instance.GetText("tid_ranking_error_c2");
		PopupManager.Instance.ShowPopupChoice(title, text, yesButton, noButton, ErrorHandled);
	}

	/// <summary>
	/// Answer from the error popup: true retries the whole screen through Init. Otherwise the back
	/// action is cleared before the screen closes.
	/// </summary>
	public void ErrorHandled(bool res)
	{
		if (res)
		{
			Init();
			return;
		}
		MegaManager.Instance.topBar.primeryBackButtonAction = null;
		ClosePressed();
	}

	public void ClosePressed()
	{
		// A pending request's coroutine is stopped before leaving the screen.
		if (loading)
		{
			StopCoroutine(coroutine);
			loading = false;
		}
		MegaManager.Instance.topBar.HideSimpleInfo();
		MainMenuController.Instance.RankingClosePressed();
	}

	/// <summary>
	/// Reloads only when the selected tab differs from currentToggle. For alliances it also reloads
	/// when the alliance detail screen is open, which this method then hides.
	/// </summary>
	public void ToggleChanged()
	{
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		rankingTable.gameObject.SetActive(true);
		if (currentToggle != toggleHallOfFame && toggleHallOfFame.isOn)
		{
			currentToggle = toggleHallOfFame;
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}
			coroutine = StartCoroutine(GetRanking("global"));
			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");
			// Leaving prize view here matters because the hall of fame tab has no prize table to
			// show.
			BackToRankingPressed();
		}
		else if (currentToggle != toggleTournament && toggleTournament.isOn)
		{
			currentToggle = toggleTournament;
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}
			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");
			coroutine = StartCoroutine(GetRanking("pvp"));
		}
		else if ((currentToggle != toggleAlliance && toggleAlliance.isOn) || (allianceRankingScreen.gameObject.activeSelf && toggleAlliance.isOn))
		{
			currentToggle = toggleAlliance;
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}
			blocker.gameObject.SetActive(true);
			blocker.Init("tid_loading");
			coroutine = StartCoroutine(GetRanking("alliances"));
		}
		allianceRankingScreen.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the tournament or the alliance prize table according to the tab; the hall of fame tab
	/// matches neither.
	/// </summary>
	public void CheckPricesPressed()
	{
		sliderTimer.gameObject.SetActive(true);
		rankingTable.gameObject.SetActive(false);
		pricesTable.gameObject.SetActive(currentToggle == toggleTournament);
		pricesTableAlliance.gameObject.SetActive(currentToggle == toggleAlliance);
		checkPricesButton.gameObject.SetActive(false);
		backToRankingButton.gameObject.SetActive(true);
	}

	public void BackToRankingPressed()
	{
		sliderTimer.gameObject.SetActive(currentToggle != toggleHallOfFame);
		pricesTable.gameObject.SetActive(false);
		pricesTableAlliance.gameObject.SetActive(false);
		rankingTable.gameObject.SetActive(true);
		checkPricesButton.gameObject.SetActive(currentToggle != toggleHallOfFame);
		backToRankingButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens one alliance's detail screen on top of the list, hiding the list until
	/// BackFromAlliance.
	/// </summary>
	public void AlliancePressed(int id)
	{
		blocker.gameObject.SetActive(true);
		blocker.Init("tid_loading");
		loaded.gameObject.SetActive(false);
		allianceRankingScreen.gameObject.SetActive(true);
		allianceRankingScreen.Init(id, null, this);
	}

	public void BackFromAlliance()
	{
		loaded.gameObject.SetActive(true);
		allianceRankingScreen.gameObject.SetActive(false);
	}
}
