/*
 * Works as a scene singleton that holds shared UI references and runs one delayed callback. Init
 * sets up the game data, player and goals, with analytics markers on either side of the parse. It
 * then asks PVPCommunicationManager for the player state. GotPlayer either requests the alliance
 * state or treats the player as having no alliance. The results are stored on PlayerManager's
 * player. LoadScene shows the loading panel and loads the stored scene from that panel's callback.
 */
using UnityEngine;

public class MegaManager : MonoBehaviour
{
	private static MegaManager _instance;

	public static MegaManager Instance
	{
		get { return _instance; }
	}

	public MenuPanelController callerPanel;

	public TopBarController topBar;

	/// <summary>
	/// The top canvas.
	/// </summary>
	public Canvas topCanvas;

	/// <summary>
	/// Current playerbuilding.
	/// </summary>
	public PlayerBuilding currentPlayerBuilding;

	/// <summary>
	/// Time left before _callback runs; it is decreased every frame.
	/// </summary>
	private float _countTimeToExecute;
	private System.Action _callback;


	private void OnDestroy()
	{
		callerPanel = null;
		topBar = null;
		topCanvas = null;
		currentPlayerBuilding = null;

		if (_instance == this)
			_instance = null;
	}

	void Awake()
	{
		_instance = this;

		// Every instance adds the notification component in Awake.
		this.gameObject.AddComponent<AndroidNotificationManager>();
	}

	void Update()
	{
		// The countdown keeps running even when no callback is pending; DelayedCall resets it.
		_countTimeToExecute -= Time.deltaTime;
		
		if(_countTimeToExecute <= 0 && _callback != null)
		{
			_callback();
			// Cleared after running, so each callback fires only once.
			_callback = null;
		}
	}

	public void UpdateScreenConstants()
	{
		float ratio = (float)Screen.width / (float)Screen.height;
		
		// The width comes from the fixed height, for example a height of 768 at 16:9 gives
		// (int)(768 × 1.777…) = 1365.
		Constants.ScreenWidth = (int)(Constants.ScreenHeight * ratio);
	}
	
	/// <summary>
	/// Initializes the game data, the player and the goals.
	/// </summary>
	public void Init()
	{
		UpdateScreenConstants();
		//Stop multitouch control
		Input.multiTouchEnabled = false;

		// The game data is set up before PlayerManager and GoalsManager, and the register or login
		// events mark the start and end of the user-data parse.
		GameDataManager.Instance.Init();

		//Report to the analytics manager that the user data is about to be parsed
		if (ConnectionManager.Instance.register)
		{
			AnalyticsManager.Instance.Register(REGISTER_EVENT.TRY_PARSE_USER_DATA);
		}
		else
		{
			AnalyticsManager.Instance.Login(LOGIN_EVENT.TRY_PARSE_USER_DATA);
		}
		
		PlayerManager.Instance.Init();
		GoalsManager.instance.Init();

		if(ConnectionManager.Instance.register)
		{
			AnalyticsManager.Instance.Register(REGISTER_EVENT.USER_DATA_PARSED);
		}
		else
		{
			AnalyticsManager.Instance.Login(LOGIN_EVENT.USER_DATA_PARSED);
		}

		// The request is sent only after the local set-up, and its response fills the alliance
		// fields later.
		GetPlayer();
	}

	private void GetPlayer()
	{
		ObmelorDictionary<string, string> d = Utils.CreateCommonDictionary("-1");
		d.Add("data", "settings");
		PVPCommunicationManager.Instance.StartCallService("player/state", "GET", d, GotPlayer, DidntGetPlayer);
	}

	private void GotPlayer(SimpleJSON.JSONClass json)
	{
		AlliancePlayer allianceplayer = new AlliancePlayer();
		allianceplayer.alliance = json["data"].AsObject["alliance"].AsInt;
		allianceplayer.icon = json["data"].AsObject["icon"].AsInt;
		allianceplayer.id = ConnectionManager.userID;
		allianceplayer.mapHash = json["data"].AsObject["map"].Value;
		allianceplayer.dataHash = json["data"].AsObject["data"].Value;
		allianceplayer.playerName = json["data"].AsObject["name"].Value;
		PlayerManager.Instance.player.allianceId = allianceplayer.alliance;
		// An alliance id of 0 means no alliance, which goes to the same handler as a failure and
		// clears the name.
		if (allianceplayer.alliance == 0)
		{
			DidntGetAlliance(json.ToString());
		}
		else
		{
			GetAllianceInfo(allianceplayer.alliance);
		}
	}

	private void DidntGetPlayer(string msg)
	{
		PlayerManager.Instance.player.allianceName = null;
	}

	private void GetAllianceInfo(int alliance)
	{
		ObmelorDictionary<string, string> commonDictionary = Utils.CreateCommonDictionary("-1");
		commonDictionary.Add("alliance", alliance.ToString());
		PVPCommunicationManager.Instance.StartCallService("alliance/state", "GET", commonDictionary, GotAlliance, DidntGetAlliance);
	}

	public void GotAlliance(SimpleJSON.JSONClass json)
	{
		SimpleJSON.JSONClass data = json["data"].AsObject;
		// The flag is built from the alliance's "flag" string.
		PlayerManager.Instance.player.allianceFlag = new FlagAlliance(data["alliance"].AsObject["flag"].Value);
		PlayerManager.Instance.player.allianceName = data["alliance"].AsObject["name"].Value;
		PlayerManager.Instance.player.allianceInfo = data;

		if(ChatManager.Instance != null)
		{
			ChatManager.Instance.OnRecivedAllianceData();
		}
		else
			Debug.LogError("ChatManager.Instance is null");
	}

	public void DidntGetAlliance(string msg)
	{
		PlayerManager.Instance.player.allianceName = null;

	}

	public void SwitchConsole()
	{
		this.GetComponent<Console>().Switch();
	}

	public void UpdateTopBar()
	{
		if (topBar != null)
		{
			topBar.SetPlayerInfo();
		}
	}

	public void UpdateTopBarInfo()
	{
		if (topBar != null)
		{
			topBar.SetPlayerInfo();
		}
	}

	public void DelayedCall(System.Action callBack, float delay)
	{
		// Only one callback can be pending, so a new call replaces an unfired one and restarts the
		// countdown.
		_countTimeToExecute = delay;
		_callback = callBack;
	}

	private string sceneToLoad;
	
	public void LoadScene(string scene, bool doNotHideOnLoad = false)
	{
		// The scene name is kept for GoToScene, which the loading panel calls once it has been
		// shown.
		sceneToLoad = scene;
		
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = doNotHideOnLoad;
		
		UILoadingPanelControl.instance.callback = GoToScene;
		UILoadingPanelControl.instance.showHide(true);
	}
	
	public void GoToScene() 
	{
		SoundManager.instance.CallBeforeLoadLevel();
		//Show loading screen and load the level asynchronously
		ConnectionManager.Instance.LoadLevelWithIndicator(sceneToLoad);
	}
}
