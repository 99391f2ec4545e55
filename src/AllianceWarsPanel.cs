/*
 * Loads the alliance state from the server and publishes it as allianceInfoShared on the alliance
 * controller, which the other war panels read. It then derives the player's rank and the war data
 * and routes to one screen. When wars are off or the step is 1, it shows the prepare panel. At
 * step 2 it polls the server until the war map exists, and at step 3 it opens the map. Anything
 * else, including an alliance that has not joined at step 2 or 3, goes back through
 * controller.Init. CheckForNextStep and UpdateData are public so the prepare panel can run the
 * same polling and refresh after matchmaking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class AllianceWarsPanel : MonoBehaviour {
    /// <summary>
    /// Only the presence of this key is checked, so the tips popup appears on the first Init and
    /// never again while PlayerPrefs keeps the key.
    /// </summary>
    public const string SHOW_TIPS_POPUP_KEY = "allianceWarsPopupTipsKey";
    public AllianceWarsPrepareToWarPanel preparePanel;
    public AllianceWarMapManager mapManagerPanel;
	private AlliancePlayer player;
	[HideInInspector] public MyAlliancePanel controller;

	private JSONClass allianceInfo;
	private JSONArray opponentsJson;
	private AllianceWar warData;

    void OnDestroy() {
        preparePanel = null;
        mapManagerPanel = null;
        player = null;
        controller = null;
        allianceInfo = null;
        opponentsJson = null;
        warData = null;
    }

    public void Init(AlliancePlayer aPlayer, MyAlliancePanel aController)
	{
		controller = aController;
		player = aPlayer;

        if (!PlayerPrefs.HasKey(SHOW_TIPS_POPUP_KEY)) {
            PlayerPrefs.SetString(SHOW_TIPS_POPUP_KEY, "1");
            PopupManager.Instance.ShowPopupAllianceWarsTips();
        }

        // Both sub-panels stay hidden until the server reply decides which one to show.
        mapManagerPanel.gameObject.SetActive(false);
        preparePanel.gameObject.SetActive(false);
		GetAllianceInfo(player.alliance);
    }
	
	/// <summary>
	/// Expects allianceInfo to be filled already, because UpdateWarData reads the "war" object from
	/// it.
	/// </summary>
	private void SetTheWarDataAndRun()
	{
		UpdateWarData();
		// When wars are disabled the prepare panel is still shown, and its Init hides all its war
		// controls itself.
		if(!GameDataManager.Instance.allianceData.warsEnabled)
		{
			StartPrepareWar();
			return;
		}
		
		// Steps 2 and 3 are only for alliances whose state has joined_war true; others leave this
		// screen before the switch.
		if((warData.step == 2 || warData.step == 3) && !allianceInfo["joined_war"].AsBool)
		{
			MegaManagerAlliance.Instance.controller.Init(string.Empty);
			return;
		}
		
		switch(warData.step)
		{
		case 1:
			StartPrepareWar();
			break;
		case 2:
            // The loading blocker stays up while CheckForNextStep keeps polling.
            controller.blocker.gameObject.SetActive(true);
            controller.blocker.Init("tid_loading");
            StartCoroutine(CheckForNextStep(NextStepReady));
			break;
		case 3:
			GoToMap();
			break;
		default:
			MegaManagerAlliance.Instance.controller.Init(string.Empty);
			break;
		}
	}
	
	/// <summary>
	/// Runs once polling sees step 2 or more and a non-empty war_map. UpdateData then rebuilds the
	/// opponents and warData from that fresher state before the map opens.
	/// </summary>
	private void NextStepReady()
	{
		Debug.Log(allianceInfo);
		controller.blocker.ShowMsg(allianceInfo.ToString(), 0);
		UpdateData(allianceInfo);
		GoToMap();
	}

	/// <summary>
	/// Starts from the shared state and keeps sending GET alliance/state until war.step is at least
	/// 2 and alliance.war_map is a non-empty array. Each pass waits only for its request. A reply
	/// whose status is not "success", or that does not parse to an object, leaves allianceInfo
	/// unchanged, so the loop runs again.
	/// </summary>
	public IEnumerator CheckForNextStep(Action callback)
	{
		Debug.Log("<color=cyan>AllianceWarsPanel::CheckForNextStep</color>");
		allianceInfo = (MegaManagerAlliance.Instance.controller.allianceInfoShared);
        while (allianceInfo["war"].AsObject["step"].AsInt < 2 ||
            allianceInfo["alliance"].AsObject["war_map"].AsArray == null ||
            allianceInfo["alliance"].AsObject["war_map"].AsArray.Count == 0)
		{
			
			string url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + "/alliance/state";
			WWW www = null;
			string getString = string.Empty;
			
			ObmelorDictionary<string, string> dic = Utils.CreateCommonDictionary("-1");
			dic.Add("alliance", player.alliance.ToString());
			
			// Builds "key=value&" pairs. For example, pairs x=1 and alliance=7 give
			// "x=1&alliance=7&", and the step below drops the last '&' and adds '?', giving
			// "?x=1&alliance=7".
			foreach (KeyValuePair<string, string> kp in dic)
				getString += kp.Key + "=" + kp.Value + "&";
			
			// Spaces are the only characters rewritten before the string goes into the URL.
			getString = getString.Replace(" ", "%20");
			
			if (dic.Count > 0)
				getString = "?" + getString.Remove(getString.Length - 1);
			
			url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + "/alliance/state" + getString;
			
			www = new WWW(url);
			yield return www;
			
			JSONNode parsedResponse = JSON.Parse(www.text);
			JSONClass objResponse = parsedResponse != null ? parsedResponse.AsObject : null;
			
			if (objResponse != null)
			{
				if(objResponse["status"].Value == "success")
				{
					allianceInfo = objResponse["data"].AsObject;
					// Each successful poll republishes the state, so other panels that read
					// allianceInfoShared see it too.
					MegaManagerAlliance.Instance.controller.allianceInfoShared = (allianceInfo);
				}
			}
		}
		// Reached only after the exit condition holds, so callback can rely on war_map being
		// filled.
		callback();
    }
	
	/// <summary>
	/// Shows the loading blocker and asks for the state. GotAlliance or DidntGetAlliance handles
	/// the reply.
	/// </summary>
	private void GetAllianceInfo(int alliance)
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> tempDictionary = Utils.CreateCommonDictionary("-1");
		tempDictionary.Add("alliance", alliance.ToString());
		MegaManagerAlliance.Instance.StartCallService("alliance/state", "GET", tempDictionary, GotAlliance, DidntGetAlliance);
	}
	
	/// <summary>
	/// The payload sits under "data". SetRank runs before routing because the prepare panel uses
	/// player.rank to check join permission.
	/// </summary>
	public void GotAlliance(JSONClass json)
	{
		Debug.Log(json);
		allianceInfo = json["data"].AsObject;
		MegaManagerAlliance.Instance.controller.allianceInfoShared = (allianceInfo);
		opponentsJson = allianceInfo["alliance"].AsObject["war_map"].AsArray;
		controller.blocker.ShowMsg(json.ToString(), 0);
		SetRank();
		SetTheWarDataAndRun();
	}

	/// <summary>
	/// The rank lists are checked from 1 to 4 and the first match wins. If the user id is in none
	/// of them, player.rank keeps its earlier value.
	/// </summary>
	private void SetRank()
	{
		if(allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(ConnectionManager.userID))
		{
			player.rank = 1;
		}
		else if(allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(ConnectionManager.userID)){
			player.rank = 2;
		}
		else if(allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(ConnectionManager.userID)){
			player.rank = 3;
		}
		else if(allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(ConnectionManager.userID)){
			player.rank = 4;
		}
	}
	
	/// <summary>
	/// Any failure to load the state shows the message and sends the player back through
	/// controller.Init.
	/// </summary>
	public void DidntGetAlliance(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0);
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}
	
	/// <summary>
	/// Same handling as DidntGetAlliance.
	/// </summary>
	public void ErrorGettingAliances(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0);
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}
	
	/// <summary>
	/// The prepare panel gets the warData that UpdateWarData has just built.
	/// </summary>
	private void StartPrepareWar()
	{
        mapManagerPanel.gameObject.SetActive(false);
        preparePanel.gameObject.SetActive(true);
        preparePanel.Init(player, warData, controller);
    }

    /// <summary>
    /// With null it keeps the current allianceInfo, which CheckForNextStep may already have
    /// refreshed, but it still republishes it and rebuilds opponents and warData.
    /// </summary>
    public void UpdateData(JSONClass allianceJson) {
        if (allianceJson != null) {
            allianceInfo = allianceJson;
        }
		MegaManagerAlliance.Instance.controller.allianceInfoShared = (allianceInfo);
        opponentsJson = allianceInfo["alliance"].AsObject["war_map"].AsArray;
        UpdateWarData();
    }

    /// <summary>
    /// Builds a new object each time, so a panel that holds the previous warData keeps the old
    /// values. The server's days value is shifted by one, so days 0 becomes day 1.
    /// </summary>
    private void UpdateWarData() {
        AllianceWar newWarData = new AllianceWar();
        newWarData.war = allianceInfo["war"].AsObject["war"].AsInt;
        newWarData.step = allianceInfo["war"].AsObject["step"].AsInt;
        newWarData.day = allianceInfo["war"].AsObject["days"].AsInt+1;
        warData = newWarData;
    }

    /// <summary>
    /// The map receives this panel as its controller, together with the current warData, the
    /// war_map opponents and the player.
    /// </summary>
    public void GoToMap() {
        preparePanel.gameObject.SetActive(false);
        mapManagerPanel.gameObject.SetActive(true);
        mapManagerPanel.Init(this, warData, opponentsJson, player);
    }
}
