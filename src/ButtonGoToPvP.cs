/*
 * Sets up the PvP entry button, which unlocks once the player's DEFENSE building is above level 0.
 * When it is unlocked, Init shows a loading progress bar and requests the pvp ranking. The
 * response supplies the tournament end timestamp, and the start is derived from it using the
 * global tournament duration. Update then fills the bar and shows the time left until the end
 * passes, when the widgets hide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ButtonGoToPvP : MonoBehaviour
{
	public Image[] onOffGraphics;

	public Slider progressBar;
	public Text lblProgressDesc;
	public Text lblProgress;

	public Button btnGo;
	public Button btnGoTodo;

	public GameObject lockObj;
	public Text lblLock;

	/// <summary>
	/// Tournament end and start timestamps; both stay zero until a successful ranking response
	/// arrives.
	/// </summary>
	int _endTs;
	int _startTs;

	/// <summary>
	/// Filled in with the game service host, the ranking name and the common connection parameters.
	/// </summary>
	const string RankingUrlFormat = "https://{0}/pvp/ranking?ranking={1}{2}";

	void OnDestroy()
	{

		lockObj = null;
		lblLock = null;
		progressBar = null;
		lblProgressDesc = null;
		lblProgress = null;
		CleanUpUtils.CleanUp(ref btnGo);
		CleanUpUtils.CleanUp(ref onOffGraphics);

	}

	public void Init()
	{
		PlayerBuilding phoenixLab = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);

		btnGo.interactable = btnGoTodo.interactable = phoenixLab.currentLevel > 0;
		lockObj.SetActive(phoenixLab.currentLevel == 0);

		lblLock.text = LocalizationManager.Instance.GetText("tid_pvp_locked");

		if (phoenixLab.currentLevel > 0)
		{
			progressBar.gameObject.SetActive(true);
			lblProgress.text = LocalizationManager.Instance.GetText("tid_loading");
			lblProgressDesc.gameObject.SetActive(true);
			progressBar.value = 0.12f;
		}
		else
		{
			progressBar.gameObject.SetActive(false);
			lblProgressDesc.gameObject.SetActive(false);
		}

		foreach (Image img in onOffGraphics)
		{
			img.material = phoenixLab.currentLevel <= 0 ? SharedImagesManagerEx.Instance.disabledUI : null;
		}

		if (phoenixLab.currentLevel > 0)
		{
			StartCoroutine(GetRanking("pvp"));
		}
	}

	private struct OnPvPRankingData
	{
		public string ranking;
	}

	private static void OnHTTPInit(IFormWrapper form, OnPvPRankingData data)
	{
	}

	private void OnHTTPResult(string error, string text, OnPvPRankingData data)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// response that arrives after destruction is ignored.
		if (this == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(error))
		{
			var json = SimpleJSON.JSON.Parse(text).AsObject;
			if (json != null && json["status"].Value == "success")
			{
				_endTs = json["data"].AsObject["end"].AsInt;
				lblProgressDesc.text = LocalizationManager.Instance.GetText("tid_next_turnament_ends");
				_startTs = _endTs - GameDataManager.Instance.GetGlobal(GLOBAL.TOURNAMENT_DURATION).AsInt;
			}
		}
	}

	public IEnumerator GetRanking(string ranking)
	{
		var url = string.Format(RankingUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), ranking, ConnectionManager.Instance.GetCommonParams());

		// The wrapper is handed StartCoroutine to run the request, so GetRanking ends at once and
		// the result arrives through OnHTTPResult.
		var client = new HTTPWrapper<OnPvPRankingData>(url, StartCoroutine, OnHTTPInit, OnHTTPResult, EHTTPMethod.Get);
		client.Send(new OnPvPRankingData
		{
			ranking = ranking,
		});

		yield break;
	}

	private void Update()
	{
		if (_startTs == 0)
		{
			return;
		}

		var now = Utils.GetTimestamp();

		if (_endTs > 0 && _endTs <= now)
		{
			progressBar.gameObject.SetActive(false);
			lblProgressDesc.gameObject.SetActive(false);
			// Zeroing the end stops both branches from running again, while _startTs stays set.
			_endTs = 0;
		}
		else if (_endTs > 0)
		{
			// The bar starts from the 0.12 baseline and adds the elapsed fraction: with start 0,
			// end 100 and now 25, it shows 0.12 + 0.25 = 0.37.
			progressBar.value = 0.12f + (1.0f - (float)(_endTs - now) / (float)(_endTs - _startTs));
			lblProgress.text = Utils.SecondsToDHMS(_endTs - now);
		}
	}
}
