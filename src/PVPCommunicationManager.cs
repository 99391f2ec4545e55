/*
 * Talks to the game server for player-versus-player features. SendActivate keeps posting an
 * activation request every minute until a reply with status success or fail sets _sent, and it
 * records that in PlayerPrefs. GetPlayerInfo fetches another player's state and passes the data
 * object inside the reply to the caller as a string. Attack messages raise currentAttacks, which
 * is mirrored to the main menu and reset by ResetCurrentAttacks. Instance is set in Start and
 * cleared in OnDestroy.
 */
using System;
using System.Collections;
using Stores;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Purchasing;

public class PVPCommunicationManager : MonoBehaviour
{
	#region WEB ENDPOINTS METHODS

	private static void OnHTTPInitSendActivate(IFormWrapper form, EmptyHTTPData data)
	{
		form.AddField("platform", "android");
		form.AddField("player", ConnectionManager.userID);
		form.AddField("uuid", ConnectionManager.DeviceIdentifier);
		form.AddField("device", WWW.EscapeURL(ConnectionManager.DeviceModel));
		form.AddField("release", Constants.Release);
		form.AddField("_method", "PUT" );	
	}
	
	/// <summary>
	/// Both success and fail statuses end the retry loop in SendActivate. A transport error is only
	/// stored in _error and the loop tries again, and any other status also leaves _sent false.
	/// </summary>
	private void OnHTTPResultSendActivate(string error, string text, EmptyHTTPData data)
	{
		if (!String.IsNullOrEmpty(error))
		{
			_error = error;
        }
        else
        {
            JSONClass objData = JSON.Parse(text).AsObject;

            if (objData != null && objData["status"].Value == "success")
            {
                _sent = true;

                PlayerPrefs.SetInt("activateSent", 1);
            }
            else if (objData != null && objData["status"].Value == "fail")
            {
                _sent = true;

                PlayerPrefs.SetInt("activateSent", 1);
            }
        }
    }

    #region PLAYER INFO

    // URL Format: player/state?id=<player ID>&platform=ios

    private const string PlayerUrlFormat = "https://{0}/player/state?id={1}{2}";

    public void StartGetPlayerInfo(string playerId, string data, Action<string> callback, Action<string> errorCallback)
    {
        GetPlayerInfo(playerId, data, callback, errorCallback);
    }

    struct PvPPlayerInfoData
    {
        public Action<string> callback;
        public Action<string> errorCallback;
    }

    private static void OnHTTPInit(IFormWrapper form, PvPPlayerInfoData data)
    {
    }

    /// <summary>
    /// Errors go to errorCallback; on success only the data object inside the reply reaches
    /// callback, serialized back to a JSON string.
    /// </summary>
    private void OnHTTPResultGetPlayerInfo(string error, string text, PvPPlayerInfoData data)
    {
        Action<string> errorCallback = data.errorCallback;

        if (!String.IsNullOrEmpty(error))
        {
            if(errorCallback != null)
                errorCallback(error);
        }
        else
        {
            JSONClass playerInfoResult = JSON.Parse(text).AsObject;

            if(playerInfoResult == null)
            {
                if(errorCallback != null)
                    errorCallback("Invalid player info reply: " + text);
            }
            else
            {
                Action<string> callback = data.callback;

                if (callback != null)
                {
                    var parsedText = JSON.Parse(text).AsObject["data"].AsObject.ToString();

                    callback(parsedText);
                }
            }
        }
    }

    public void GetPlayerInfo(string playerId, string data, Action<string> callback, Action<string> errorCallback)
    {
        // The text from GetCommonParams is appended directly after the player id, with nothing
        // between them.
        string url = string.Format(PlayerUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), playerId, ConnectionManager.Instance.GetCommonParams());
        
        new HTTPWrapper<PvPPlayerInfoData>(url, StartCoroutine, OnHTTPInit, OnHTTPResultGetPlayerInfo, EHTTPMethod.Get).Send(
        new PvPPlayerInfoData()
        {
            callback = callback,
            errorCallback = errorCallback,
        });
    }

    #endregion

#endregion

    public void HandleError(string s)
    {
        Debug.LogError(s);
    }

    #region MESSAGE HANDLERS

    private static void OnHTTPInit(IFormWrapper form, EmptyHTTPData data)
    {
    }

	public void OnAttackMessage(JSONClass objData)
	{
	    // The count changes and the menu shows it before the player model processes the attack.
	    currentAttacks++;
	    
		if (MainMenuController.Instance != null)
			MainMenuController.Instance.SetCurrentAttacks(currentAttacks);
		
	    PlayerManager.Instance.player.ProcessAttack(objData);
	}

	public void StartCallService(string endpoint, string metodo, ObmelorDictionary<string, string> param,
	    Action<JSONClass> callback, Action<string> errorCallback)
	{
	    // Runs ConnectionManager's game-service call as a coroutine owned by this component, so it
	    // stops if this object is destroyed.
	    StartCoroutine(ConnectionManager.Instance.CallService(endpoint, metodo, param, callback, errorCallback, ConnectionManager.SERVICE.GAME));
	}
	
	#endregion
	
	#region ACTIVATE

	[HideInInspector]
	public int currentAttacks;

	private static PVPCommunicationManager _instance;
	public static PVPCommunicationManager Instance
	{
		get { return _instance; }
	}

	const string ActivateUrlFormat = "https://{0}/pvp/activate";

    bool _sent = false;
    string _error = string.Empty;
    const float SecondsTillNextActivationAttempt = 60.0f;

	
	// Use this for initialization
	void Start ()
	{
        _instance = this;
	}

    void OnDestroy()
    {
        // Instance is only cleared while it still points at this object, so destroying a second
        // manager leaves the first one's reference in place.
        if (_instance == this) _instance = null;
    }

    public void ResetCurrentAttacks()
    {
        currentAttacks = 0;
	    
        if (MainMenuController.Instance != null)
            MainMenuController.Instance.SetCurrentAttacks(currentAttacks);
	}

    /// <summary>
    /// firstTime clears the sent flag and the stored error so that a new activation run starts;
    /// without it, a call after a finished run returns at once.
    /// </summary>
    public IEnumerator SendActivate(bool firstTime = false)
	{
	    string url = string.Format(ActivateUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME));
	    
        if (firstTime)
	    {	        
            _sent = false;
            _error = string.Empty;
	    }
        
        // _sent is checked only after each 60-second wait, so even a quick success ends the
        // coroutine a minute after the request was sent. If a request takes longer than the wait,
        // the next one can start while it is still in flight.
        while (!_sent)
		{
            HTTPWrapper<EmptyHTTPData> http = new HTTPWrapper<EmptyHTTPData>(url, StartCoroutine, OnHTTPInitSendActivate, OnHTTPResultSendActivate, EHTTPMethod.Post);
            http.Send(default(EmptyHTTPData));

            yield return new WaitForSeconds(SecondsTillNextActivationAttempt);
		}
	}
    #endregion

	#region MISC METHODS
    public static string currentRanking;
    public static string currentRankingAlliances;
    [HideInInspector]
    public string tournamentToAward;
    public int tournamentToAwardPosition;

    public void OpenRankings()
    {
        MainMenuController.Instance.ShowRanking();
    }
	#endregion
}
