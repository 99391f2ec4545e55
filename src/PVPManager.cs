/*
 * Drives the player-versus-player opponent screen: Open shows the panel and starts SearchOponents,
 * which asks the game server for ranked opponents. OnHTTPResultRank then sends one player-state
 * request per opponent, carrying the shared ranking and trophies in a PlayerPvPData, and
 * OnHTTPResultPlayer fills the next colony view with each reply. _opponentsCount counts
 * outstanding replies, and when it reaches zero the waiting panel gives way to the connected
 * panel. Errors go through HandleError, whose choice popup either retries through Open or closes
 * the screen.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;



public class PVPStartData
{
	
	public int maxTitans;
	
	public int time;
	
	public int xp;

    public PVPStartData(int aMaxTitans, int aTime, int aXp)
	{
		maxTitans = aMaxTitans;
		time = aTime;
		xp = aXp;
	}

}
 public class PVPEndData
{
	
	public float t;

	public float u;
	
	public int artifacts;
	
	public int pieces;

	public PVPEndData(float aT, float aU, int aArtifacts, int aPieces)
	{
		t = aT;
		u = aU;
		artifacts = aArtifacts;
		pieces = aPieces;
	}
}

public class TrophiesData
{
	public int win;
	public int lose;

	public TrophiesData(int aWin, int aLose)
	{
		win = aWin;
		lose = aLose;
	}
}



public class PVPManager : MonoBehaviour
{
	
    /// <summary>
    /// Holds the context for one opponent, sent along with each player-state request and handed
    /// back to OnHTTPResultPlayer so the reply can be matched to its opponent entry, ranking and
    /// trophies.
    /// </summary>
    struct PlayerPvPData
    {
        public JSONClass opponent;
        public int trophies;
        public string ranking;
    }

    const string PingUrl = "ping.game.example";

	/// <summary>
	/// {0} is the game service host and {1} is the common parameters string, appended directly
	/// after the letter m.
	/// </summary>
	private const string RankUrlFormat = "https://{0}/pvp/opponents?ranking=m{1}";
	private const string PlayerUrlFormat = "https://{0}/player/state?id={1}{2}";

    public Text lblMyTrofiez;
    public GameObject pvpPanel;
	public PVPOponentColony[] oponentColonies;
	public GameObject connectedPanel;
	public GameObject panelWaiting;
	public GameObject btnPVP;
	public GameObject lblReq;

	private IEnumerator _coroutine;

	public void HandleError(string error)
	{
		// Errors are ignored once the PVP panel is hidden, for example after the player has closed
		// it.
		if (!pvpPanel.gameObject.activeSelf)
		{
			return;
		}

		_lookingForOpponents = false;

		string title = LocalizationManager.Instance.GetText("tid_pvp_error_searching_title");
		string dsc = LocalizationManager.Instance.GetText("tid_pvp_error_searching_desc");
		string c1 = LocalizationManager.Instance.GetText("tid_pvp_error_searching_c1");
		string c2 = LocalizationManager.Instance.GetText("tid_pvp_error_searching_c2");

		PopupManager.Instance.ShowPopupChoice(title, dsc, c1, c2, ErrorHandled);

	}

	public void ErrorHandled(bool res)
	{
		if (res)
		{
			Open();
		}
		else
		{
			ClosePressed();
		}
	}

    /// <summary>
    /// Accepts only letters, digits, whitespace and commas. An empty string also matches because of
    /// the * quantifier.
    /// </summary>
    public bool IsValid(string emailaddress)
    {

        Regex r = new Regex("^[a-zA-Z0-9\\s,]*$");
        return r.IsMatch(emailaddress);
    }
	
	private void OnSearchDone()
	{
		connectedPanel.gameObject.SetActive(true);
		panelWaiting.gameObject.SetActive(false);
	}
	
	private bool _lookingForOpponents;
	/// <summary>
	/// Resets the panels to the waiting state before the request is sent. The coroutine itself
	/// yields once and ends, and the reply arrives through OnHTTPResultRank.
	/// </summary>
	public IEnumerator SearchOponents()
	{
		panelWaiting.gameObject.SetActive(true);
		_lookingForOpponents = true;
		connectedPanel.gameObject.SetActive(false);
		
		string url = string.Format(RankUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), ConnectionManager.Instance.GetCommonParams());
		HTTPWrapper<EmptyHTTPData> call = new HTTPWrapper<EmptyHTTPData>(url, StartCoroutine, OnHTTPInit, OnHTTPResultRank, EHTTPMethod.Get);
		call.Send(new EmptyHTTPData());
		yield return null;
	}

    //---- rank
	private static void OnHTTPInit(IFormWrapper form, EmptyHTTPData data)
    {
    
    }
	
    private void OnHTTPResultRank(string error, string text, EmptyHTTPData data)
	{
        if (!string.IsNullOrEmpty(error))
        {
			HandleError("pvp_error_connecting");
			return;
        }
	
		JSONClass searchRes = JSON.Parse(text).AsObject;
		// Anything other than a parsed object whose status is "success" counts as a parsing error.
		if (searchRes != null && searchRes["status"].Value == "success"){
            _lookingForOpponents = false;
			var ranking = searchRes["data"].AsObject["ranking"].Value;
			var trophies = searchRes["data"].AsObject["trophies"].AsInt;
			JSONArray opponents = searchRes["data"].AsObject["opponents"].AsArray;
			
			// The counter is set to the number of player requests about to be sent. With no
			// opponents the search finishes at once and no request is made.
			int opCount = _opponentsCount = opponents.Count;
			
			if(opCount > 0){
				_currentColonyId = 0;
			}else{
				OnSearchDone();
			}
			
			foreach(JSONNode res in opponents){
				JSONClass oponent = res.AsObject;
				string url = string.Format(PlayerUrlFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), oponent["player"].Value, ConnectionManager.Instance.GetCommonParams());
                PlayerPvPData pData = new PlayerPvPData {opponent = oponent, ranking = ranking, trophies = trophies };
                HTTPWrapper<PlayerPvPData> call = new HTTPWrapper<PlayerPvPData>(url, StartCoroutine, OnHTTPInit, OnHTTPResultPlayer, EHTTPMethod.Get);
                call.Send(pData);
			}
		}else{
			HandleError("pvp_error_parsing_data");
		}
	  
	}

    //---- player
    private static void OnHTTPInit(IFormWrapper form, PlayerPvPData data)
    {
        
    }
	
	private int _opponentsCount;
	private int _currentColonyId;
	
    private void OnHTTPResultPlayer(string error, string text, PlayerPvPData data)
	{
		
		// Decremented for every reply, failed or not, so OnSearchDone still runs after the last
		// one even when some requests fail.
		_opponentsCount--;

        if (!string.IsNullOrEmpty(error))
        {
			HandleError("pvp_error_getting_user_data");
        }
        else
        {
			JSONClass oponent = JSON.Parse(text).AsObject;
			
			if(oponent!=null){
				// Replies fill colony views in arrival order, not opponent-list order, so
				// oponentColonies needs an entry for every successful reply.
				oponentColonies[_currentColonyId++].Init(oponent["data"].AsObject, data.opponent, data.ranking, data.trophies);
			}else{
				HandleError("pvp_error_parsing_user_data");
			}
        }
		
		if(_opponentsCount<=0){
			OnSearchDone();
		}
	}
	

	public void PreOpen(){
		pvpPanel.gameObject.SetActive(false);
	}
	
	public void Open(){
        lblMyTrofiez.text = PlayerManager.Instance.player.trophies.ToString();
		pvpPanel.gameObject.SetActive(true);
		_coroutine = SearchOponents();
		StartCoroutine(_coroutine);
	}
	
	public void Refresh()
	{
		_coroutine = SearchOponents();
		StartCoroutine(_coroutine);
	}
	
	/// <summary>
	/// Stops the search coroutine only while the rank request is still pending. After a successful
	/// rank reply, _lookingForOpponents is already false.
	/// </summary>
	public void ClosePressed(){
		pvpPanel.gameObject.SetActive(false);
		if(_lookingForOpponents){
			StopCoroutine(_coroutine);
			_lookingForOpponents = false;
		}
		MainMenuController.Instance.BattleClosePressed();
	}
	
	void OnDestroy(){
		pvpPanel = null;
		connectedPanel = null;
		panelWaiting = null;
		btnPVP = null;
		lblReq = null;
		_coroutine = null;

		CleanUpUtils.CleanUp(ref oponentColonies);
	}
	
}
