/*
 * Drives the client's startup network flow as a scene-persistent singleton. It checks
 * connectivity, then either registers a new player or logs in after the commands websocket
 * connects, converting legacy saved state first if needed. It then downloads any changed config
 * JSON and async-loads the first game scene, advancing a loading bar through register/login steps.
 * Failures raise popups whose callbacks set flags that Update acts on; a reload goes through
 * "ReloadingScene", which destroys this object so a fresh one re-runs the flow from scene 0. It
 * also posts error, crash, memory and analytics records to the stats service, filtered per user by
 * SendingStats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using System;
using System.Text.RegularExpressions;
using DeltaDNA;
using System.Security.Cryptography;
using BestHTTP;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Also registered with ApplicationPauseManager in Start, so OnForeground/OnBackground are driven
/// by app pause changes.
/// </summary>
public class ConnectionManager : MonoBehaviour, IForegroundController {

    private const string TrackerKey = "tracker";
    private const string TSKey = "ts";
    public const string ParamsKey = "params";
    private const string UUIDKey = "uuid";
    private const string DeviceKey = "device";
    private const string PlayerKey = "player";
    private const string PlatformKey = "platform";
    private const string ReleaseKey = "release";
    private const string OSKey = "os";
    private const string SceneKey = "scene";
    private const string MemoryKey = "memory";
    private const string StepKey = "step";
    private const string MessageKey = "message";
    private const string TraceKey = "trace";
    private const string DumpKey = "dump";
    private const string MemoryWarningTrackerValue = "memory_warning";
    private const string MemoryStatsTrackerValue = "memory_stats";
    public const string PlatformValue = "android";
    private const string HTTPSPrefix = "https://";
    public const string WsUrl = "wss://{0}/{1}?platform={2}&release={3}&version={4}";

    /// <summary>
    /// Fallbacks passed to WebsocketsManager.SetReconnectData in Increible when the timeout or
    /// attempts global is missing.
    /// </summary>
    private const bool ShouldReconnect = true;
    private const float DefaultTimeout = 30f;
    private const int DefaultAttempts = 2;

    /// <summary>
    /// -1 means "not yet read from PlayerPrefs"; see JSONVersion.
    /// </summary>
    private int _jsonVersion = -1;
    private bool _firstLogin = true;

    public GameObject loadingPanelForTutorial;
    private static ConnectionManager _instance;
    public string sessionID;
	public TextAsset[] defaultJSONS;
    public JSONClass objData;

    public GameObject errorPanel;
	public GameObject commandErrorPanel;
	public GameObject yesNoPanel;

	public bool online = false;
	public bool backToMainmenu = false;
	public bool showPopupCommandError = false;
    public bool errorIsInvalidtimestamp = false;
    private bool _showPopupConnectionLost;
    /// <summary>
    /// Three independent sampling filters: errors from SendError, and non-funnel and funnel packets
    /// from SendEvent.
    /// </summary>
    private ConnectionManager.SendingStats _errorStats;
    private ConnectionManager.SendingStats _eventStats;
    private ConnectionManager.SendingStats _funnelStats;

    private GameDataManager _gameDataMngr;
    private IConnectionManagerHelper _connectionManagerHelper;
    private BaseServerNotificationsHandler _baseNotificationHandler;

    public static string userID
    {
        get;
        private set;
    }

    public bool showPopupConnectionLost
    {
        get { return _showPopupConnectionLost; }
        set { _showPopupConnectionLost = value; }
    }

    /// <summary>
    /// Lazily caches the "JSONVersion" pref on first read. If the pref was never written, the
    /// getter keeps returning -1 and re-checks PlayerPrefs on each call. The setter writes through
    /// to PlayerPrefs, so the value survives the reload cycle.
    /// </summary>
    public int JSONVersion
    {
        get
        {
            if (_jsonVersion == -1 && PlayerPrefs.HasKey("JSONVersion"))
            {
                _jsonVersion = PlayerPrefs.GetInt("JSONVersion");
            }
            return _jsonVersion;
        }
        set
        {
            _jsonVersion = value;
            PlayerPrefs.SetInt("JSONVersion", value);
        }
    }

    public static string OSName
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Config keys still awaited from the helper's downloads; when it empties, scene loading starts
    /// (see JSONDownloaded).
    /// </summary>
    private List<string> JSONSToDownload = new List<string>();

	public static ConnectionManager Instance
	{
		get {
			return _instance;
		}
	}

    /// <summary>
    /// Drops references so the destroyed instance, which ReloadingSceneLoaded destroys on each
    /// reload, holds nothing. _instance is cleared only when it still points here, so a newer
    /// instance is not unset.
    /// </summary>
    private void OnDestroy()
    {
        WebsocketsManager.ResetCallbacks();
        commandErrorPanel = null;
        errorPanel = null;
        loadingBar = null;
        actionCallback = null;
        objData = null;
        loadingLevel = null;
        _connectionManagerHelper = null;
        _baseNotificationHandler.CleanUp();
        _baseNotificationHandler = null;
        CleanUpUtils.CleanUp(ref JSONSToDownload);
        CleanUpUtils.CleanUp(ref dicEnvironments);
        CleanUpUtils.CleanUp(ref defaultJSONS);
        if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Assigns the singleton at construction, before Awake, so Instance is set as early as
	/// possible; Start assigns it again.
	/// </summary>
	public ConnectionManager()
	{
		_instance = this;	
	}

	private void Awake()
	{
        InitSettings();

        // "crashTest" is written here when absent and removed by OnApplicationQuit and
        // OnBackground. Finding it at startup means the last run ended without either of those. An
        // in-game reload sets the static reloading flag, which suppresses the report, because the
        // key legitimately survives that path.
        if(PlayerPrefs.HasKey("crashTest"))
        {
            if(!reloading)
            {
                _sendCrash = true;
            }
        }
        else
        {
            PlayerPrefs.SetString("crashTest", "1");
        }
        
        // Keeps only the text before the parenthesised part, then URL-escapes it. For "Name 1.0
        // (x)", '(' is at 9, so pos is 8 and Remove(8, …) leaves "Name 1.0". With no '(' IndexOf
        // gives -1, pos is -2 and the string is kept whole; a '(' at index 0 gives -1 and is also
        // skipped.
        OSName = SystemInfo.operatingSystem;
        int pos = OSName.IndexOf('(') - 1;

        if(pos >= 0 )
        {
            OSName = OSName.Remove(pos, OSName.Length - pos);
        }

        OSName = WWW.EscapeURL(OSName);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        HTTPManager.UseAlternateSSLDefaultValue = true;

        // Resets websocket state left by a previous instance before initialising again, since
        // reloads create a new ConnectionManager.
        WebsocketsManager.CleanUp();

        _baseNotificationHandler = new BaseServerNotificationsHandler();

        WebsocketsManager.Init(StartCoroutine, StopCoroutine, false, 0f, 0);
        // The helper receives GetUrl to resolve hosts, this object's StartCoroutine to run
        // requests, and JSONDownloaded to report each finished config download.
        _connectionManagerHelper = new ConnectionManagerHelperBestHTTP(GetUrl, StartCoroutine, JSONDownloaded);

        _gameDataMngr = GameDataManager.Instance;

        // Created in Awake because Start → Init → SetUserId already calls into them. Only the
        // funnel filter passes true, which lets it keep sending after a zero module once it has
        // sent (see SetGlobals).
        _errorStats = new ConnectionManager.SendingStats(false);
        _eventStats = new ConnectionManager.SendingStats(false);
        _funnelStats = new ConnectionManager.SendingStats(true);
	}

	// Use this for initialization
	void Start ()
	{
        dontShowCommandErrors = false;
        AtlasResolver.SetErrorSender(this.SendError);
        ApplicationPauseManager.Instance.Register(this);
		DeviceIdentifier = Utils.GetUUID();
		DeviceModel = WWW.EscapeURL(SystemInfo.deviceModel);
		InitEnvironments();

		_instance = this;
		DontDestroyOnLoad (this);
        // The bar runs from 0 to 1.12: RegisterEvent, LoginEvent and Update add a 0.12 base to a
        // 0..1 progress.
        loadingBar.maxValue = 1.12f;
        Init();
        StoredPlayer =  PlayerPrefs.GetString("storedPlayer", string.Empty);

        // The crash report goes out only on a cold start; a reload neither reports nor resets
        // crashedLastTime.
        if(!reloading)
        {
            crashedLastTime = false;
            if(_sendCrash)
            {
                crashedLastTime = true;
                _sendCrash = false;
				StartCoroutine(SendCrash());
            }
        }

        // The reload path is finished at this point, so the next Awake treats a leftover
        // "crashTest" as a real unclean exit.
        reloading = false;

        InitAdjust();
    }

	private void InitSettings()
	{
		// vSync must be off for targetFrameRate to take effect.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;	
	}

    public void InitAdjust()
    {
    }

    public void OnFacebookInitiated()
    {
    }

	// Update is called once per frame
	void Update ()
	{
		// Popups and network callbacks only set these flags; the work runs here, once per set, and
		// each flag is cleared before acting so it fires a single time.
		if(backToMainmenu)
		{
			backToMainmenu = false;
			BackToMenu();
		}

        if(showPopupCommandError)
		{
            showPopupCommandError = false;
			ShowCommandErrorPanel();
		}

        if(showPopupConnectionLost)
        {
            showPopupConnectionLost = false;
            ConnectionLost();
        }

        // A one-shot action: invoked with an empty string on the next frame, then cleared.
        if(actionCallback != null)
        {
            actionCallback(string.Empty);
            actionCallback = null;
        }

        // loadingLevel is set by Increible. While it runs, the bar shows progress; when it
        // completes, the register or login funnel is closed and register is cleared.
        if(loadingLevel != null)
        {
            if(!loadingLevel.isDone)
            {
                if(!loadingBar.gameObject.activeSelf)
                {
                    loadingBar.gameObject.SetActive(true);
                }

                // 0.8181818 is 9/11 and 0.8 is 8/10, matching the per-step scales of RegisterEvent
                // (ev/11) and LoginEvent (ev/10). The lerp continues from there to 1. Example:
                // login with progress 0.5 gives 0.12 + Lerp(0.8, 1, 0.5) = 0.12 + 0.9 = 1.02.
                float target = register ? 0.8181818f : 0.8f;
                loadingBar.value = 0.12f + Mathf.Lerp(target, 1f, loadingLevel.progress);
            }
            else
            {
                loadingLevel = null;
                loadingBar.gameObject.SetActive(false);
                if (register)
                {
                    RegisterEvent(REGISTER_EVENT.SCENE_LOADED);
                    AnalyticsManager.Instance.EndRegister();
                }
                else
                {
                    LoginEvent(LOGIN_EVENT.SCENE_LOADED);
                    AnalyticsManager.Instance.EndLogin();
                }

                register = false;
            }
        }

        // Pressing K sends a memory warning with a fixed value.
        if(Input.GetKeyDown(KeyCode.K))
        {
            SendMemoryWarning("69");
        } 
	}

    /// <summary>
    /// Per-environment host names for each SERVICE, keyed "INT", "PRE", "PROD" and "QA"; filled by
    /// InitEnvironments.
    /// </summary>
    public ObmelorDictionary<string, ObmelorDictionary<SERVICE, string>> dicEnvironments;
	public string ENV = string.Empty;
	private void InitEnvironments()
	{
		dicEnvironments = new ObmelorDictionary<string, ObmelorDictionary<SERVICE, string>>();
		
		ObmelorDictionary<SERVICE, string> dicINT = new ObmelorDictionary<SERVICE, string>();
		dicINT.Add(SERVICE.LOGIN                , "int-tw-login.games.example");
		dicINT.Add(SERVICE.COMMANDS             , "int-tw-commands.games.example");
		dicINT.Add(SERVICE.STATS                , "int-tw-stats-services.games.example");
		dicINT.Add(SERVICE.PVP                  , "int-tw-player-maps.games.example");
		dicINT.Add(SERVICE.GAME                 , "int-tw-game-services.games.example");
		dicINT.Add(SERVICE.PAYMENTS             , "int-tw-payments.games.example");
		dicEnvironments.Add("INT", dicINT);

		ObmelorDictionary<SERVICE, string> dicPRE = new ObmelorDictionary<SERVICE, string>();
		dicPRE.Add(SERVICE.LOGIN                , "pre-tw-login.games.example");
		dicPRE.Add(SERVICE.COMMANDS             , "pre-tw-commands.games.example");
		dicPRE.Add(SERVICE.STATS                , "pre-tw-stats-services.games.example");
		dicPRE.Add(SERVICE.PVP                  , "pre-tw-player-maps.games.example");
		dicPRE.Add(SERVICE.GAME                 , "pre-tw-game-services.games.example");
		dicPRE.Add(SERVICE.PAYMENTS             , "pre-tw-payments.games.example");
		dicEnvironments.Add("PRE", dicPRE);
		
		ObmelorDictionary<SERVICE, string> dicPROD = new ObmelorDictionary<SERVICE, string>();
		dicPROD.Add(SERVICE.LOGIN               , "tw-login.games.example");
		dicPROD.Add(SERVICE.COMMANDS            , "tw-commands.games.example");
		dicPROD.Add(SERVICE.STATS               , "tw-stats-services.games.example");
		dicPROD.Add(SERVICE.PVP                 , "tw-player-maps.games.example");
		dicPROD.Add(SERVICE.GAME                , "tw-game-services.games.example");
		dicPROD.Add(SERVICE.PAYMENTS            , "tw-payments.games.example");
		dicEnvironments.Add("PROD", dicPROD);

        ObmelorDictionary<SERVICE, string> dicQA = new ObmelorDictionary<SERVICE, string>();
        dicQA.Add(SERVICE.LOGIN                , "qa-tw-login.games.example");
        dicQA.Add(SERVICE.COMMANDS             , "qa-tw-commands.games.example");
        dicQA.Add(SERVICE.STATS                , "qa-tw-stats-services.games.example");
        dicQA.Add(SERVICE.PVP                  , "qa-tw-player-maps.games.example");
        dicQA.Add(SERVICE.GAME                 , "qa-tw-game-services.games.example");
        dicQA.Add(SERVICE.PAYMENTS             , "qa-tw-payments.games.example");
        dicEnvironments.Add("QA", dicQA);
		
		// The chosen environment persists in the "ENV" pref, defaulting to "INT" on first run;
		// only the two-argument GetUrl consults an environment name.
		if(PlayerPrefs.HasKey("ENV"))
		{
			ENV = PlayerPrefs.GetString("ENV");
		}
		else
		{
			ENV = "INT";
			PlayerPrefs.SetString("ENV", ENV);
		}
	}
	
	public void SetEnvironment(string aEnv)
	{
		ENV = aEnv;
		PlayerPrefs.SetString("ENV", ENV);
	}
	
	/// <summary>
	/// Rebuilds the table if it was cleaned up, then reads the "PROD" entry; ENV is not consulted
	/// here.
	/// </summary>
	public string GetUrl(SERVICE service)
	{
		if(dicEnvironments == null)
		{
			InitEnvironments();
		}
		
		return dicEnvironments["PROD"][service];
	}

	/// <summary>
	/// Throws KeyNotFoundException if aEnvironment is not one of the four names added in
	/// InitEnvironments.
	/// </summary>
	public string GetUrl(SERVICE service, string aEnvironment)
	{
		if(dicEnvironments == null)
		{
			InitEnvironments();
		}
		
		return dicEnvironments[aEnvironment][service];
	}
	
	public Action<string> actionCallback;
	public bool register = false;
    private bool _sendCrash;
	
	/// <summary>
	/// Reached from Init once connectivity is confirmed. New players go straight to the login
	/// request. Players whose saved state is marked with "player_state_version" start the commands
	/// connection, which then logs in through WSConnected. Any other player first has their stored
	/// state converted by the server.
	/// </summary>
	private void InternetAvailable()
	{
		if(this.register)
		{
            PlayerPrefs.SetString("player_state_version", Constants.Release);
			StartLogin(LoggedFirstSession, NotLoggedFirstSession);
		}
        else if(PlayerPrefs.HasKey("player_state_version"))
        {
            CommandManager.Instance.Init(WSConnected, WSNotConnected);
        }
        else
        {
            ConvertPlayerState();
        }
	}

    /// <summary>
    /// Sends the raw "userData" pref to player/format with a PUT. A success response stamps the
    /// current release and continues like a normal login, so the conversion runs only once per
    /// install.
    /// </summary>
    private void ConvertPlayerState()
    {
        ObmelorDictionary<string, string> kvp = Utils.CreateCommonDictionary("-1");
        kvp.Add("state", PlayerPrefs.GetString("userData"));
        StartCoroutine(CallService(endpoint: "player/format", method: "PUT", param: kvp, callback: PlayerConverted, errorCallback: PlayerNotConverted , service: ConnectionManager.SERVICE.GAME));
    }

    private void PlayerConverted(JSONClass response)
    {
        if(response["status"].Value == "success")
        {
            PlayerPrefs.SetString("player_state_version", Constants.Release);
            CommandManager.Instance.Init(WSConnected, WSNotConnected);
        }
        else
        {
            // A non-success reply offers ConvertPlayerState as the popup action, so the player can
            // retry the conversion.
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error_converting_state_title"),
                                                 LocalizationManager.Instance.GetText("tid_error_converting_state_desc"),
                                                 ConvertPlayerState, 
                                                 false);
        }
    }

    /// <summary>
    /// A transport failure is only logged; the flow does not advance from here.
    /// </summary>
    private void PlayerNotConverted(string response)
    {
        Debug.LogError(response);
    }
	
	/// <summary>
	/// Offline at startup: new players go through the login-error path, while existing players get
	/// the connection-lost popup via WSNotConnected.
	/// </summary>
	private void InternetNotAvailable()
	{
		if(this.register)
		{
			NotLoggedFirstSession(string.Empty);
		}
		else
		{
			WSNotConnected(string.Empty);
		}
	}

    /// <summary>
    /// Entry point of the connection flow, run from Start and again when a no-connection popup is
    /// dismissed with retry. It resets the panels, restores the saved user id, and decides register
    /// vs login. Finally it starts the connectivity check that branches to InternetAvailable or
    /// InternetNotAvailable.
    /// </summary>
    private void Init()
    {
        yesNoPanel.SetActive(false);
        errorPanel.SetActive(false);
        commandErrorPanel.SetActive(false);
        SetUserId(PlayerPrefs.GetString("userId"));

        if (TutorialManager.AFTER_LOGIN_GO_TO_MAP)
        {
            loadingPanelForTutorial.SetActive(true);
        }

        // No stored user id means a new player. A fresh session id is the xxHash of a random UID;
        // it is stored and also seeds ObmelorRandomManager, so the seed and the session id match
        // until login replaces them.
        if (string.IsNullOrEmpty (userID)) 
		{
			register = true;
			sessionID = xxHash.CalculateHash(Encoding.UTF8.GetBytes(Utils.GenerateUID()), -1).ToString();
			PlayerPrefs.SetString("session_id", sessionID);
			ObmelorRandomManager.Instance.seed = sessionID;
			PlayerPrefs.SetString("seed", sessionID);
            PlayerPrefs.DeleteKey("forceUpgrade");

			AnalyticsManager.Instance.StartRegister();
		}
		else
		{
			register = false;
			// Returning players reuse the session id and random seed saved by the previous run.
			sessionID = PlayerPrefs.GetString("session_id");
			ObmelorRandomManager.Instance.seed = PlayerPrefs.GetString("seed");

			AnalyticsManager.Instance.StartLogin();
		}

        // The helper needs the identity before any request, so this must precede the connectivity
        // check.
        _connectionManagerHelper.SetUserData(userID, DeviceIdentifier, DeviceModel);
		StartCoroutine(Utils.CheckConnection(InternetAvailable, InternetNotAvailable));
	}

	/// <summary>
	/// Login callback used only for registration. On success it stores the new user id, group and
	/// config version and marks the REGISTERED step. LoggedIn then runs whatever the status was,
	/// and handles failures itself.
	/// </summary>
	public void LoggedFirstSession(string response)
	{
		JSONClass data = JSON.Parse(response).AsObject;
		string status = data ["status"].Value;
		
		Debug.Log (data);
		
		if (status == "success") 
		{
			JSONClass objData = JSON.Parse(response).AsObject["data"].AsObject;
			
			SetUserId(objData[PlayerKey].Value);
            PlayerPrefs.DeleteKey("forceUpgrade");
			// Only a single lowercase letter maps to a group, as letter − 'a' + 1; a missing
			// value, "0" or anything longer leaves 0. Example: "c" gives 99 − 97 + 1 = 3, and
			// SetAge then receives 3 + 17 = 20.
			int group = 0;
			if(objData.ContainsKey("group") && 
			   objData["group"].Value != null && 
			   objData["group"].Value != "0" &&
			   objData["group"].Value.Length == 1 && 
			   Regex.IsMatch(objData["group"].Value, @"[a-z]"))
			{
				char c = objData["group"].Value.ToLower().ToCharArray()[0];
				char a = 'a';
				
				group = c - a + 1;
			}
		    JSONVersion = objData["version"].AsInt;
			PlayerPrefs.SetInt("group", group);
			
			AnalyticsManager.Instance.SetAge(group + 17);
			
			PlayerPrefs.SetString("userId", userID);
			PlayerPrefs.Save();
			
			RegisterEvent(REGISTER_EVENT.REGISTERED);
		}
		
		// Called even on failure so one place handles success, update, upgrade and error statuses.
		LoggedIn(response);
	}
	
	public void NotLoggedFirstSession(string response)
	{
		LoginError(response);
	}
	
	/// <summary>
	/// The commands websocket is up, so the regular login can run.
	/// </summary>
	public void WSConnected(string response)
	{
		StartLogin(LoggedIn, LoginError);
	}
	
	/// <summary>
	/// Only sets the flag; Update shows the connection-lost popup on the next frame.
	/// </summary>
	public void WSNotConnected(string response)
	{
        Debug.Log("<color=cyan>WS Not Connected</color>");
        showPopupConnectionLost = true;
	}
	
	/// <summary>
	/// Adds release, platform, player id and device model. Callers add their own uuid/os as needed.
	/// </summary>
	public void SetCommonValues(JSONClass data)
	{
		data[ReleaseKey] = Constants.Release;
		data[PlatformKey] = PlatformValue;
		data[PlayerKey] = userID;
		data[DeviceKey] = DeviceModel;
	}
	
	public static string DeviceIdentifier;
	public static string DeviceModel;
	
	/// <summary>
	/// Posts the login/register request. The register branch counts as a registration attempt;
	/// otherwise it counts as a login attempt. The path segment is a fresh random UID. The language
	/// comes from the "lang" field of the stored "options" JSON, or "en" when no options are saved.
	/// </summary>
	public void StartLogin(Action<string> loggedCallback, Action<string> loggedErrorCallback)
	{
		if(this.register)
		{
			RegisterEvent(REGISTER_EVENT.TRY_REGISTER);
			_firstLogin = false;
		}
		else
		{
			LoginEvent(LOGIN_EVENT.TRY_LOGIN);
		}

		string endpoint = string.Format("/{0}", Utils.GenerateUID());
		
		JSONClass data = new JSONClass();
		SetCommonValues(data);
		data ["lang"] = PlayerPrefs.HasKey("options") ? JSON.Parse(PlayerPrefs.GetString("options")).AsObject["lang"].Value : "en";
		// A new signature is generated per request; see GenerateSignature.
		data ["sign"] = GenerateSignature();

        _connectionManagerHelper.HTTPRequest(endpoint, data, null, loggedCallback, loggedErrorCallback, false);
	}
	
	public static string ConstantSessionID;
	public static int sessionStart;
	public static string StoredPlayer;
	public static string ConstantRandomSessionId;

    /// <summary>
    /// Posts a client error to the stats service unless the error filter rejects the "error"
    /// tracker. The params object is serialised to a string before being stored under "params".
    /// Step is the active tutorial step, or -1 when no tutorial is active.
    /// </summary>
    public void SendError(string error, string stacktrace)
    {
        Debug.Log(error + "/" + stacktrace);

        string tracker = "error";
        if(!_errorStats.CanSendStatWithTracker(tracker))
        {
            return;
        }

        JSONClass data = new JSONClass();
        data[TrackerKey] = tracker;
        data[TSKey] = new JSONData(Utils.GetTimestamp());
        
        JSONClass paramsData = new JSONClass();

        SetCommonValues(paramsData);

        paramsData[MessageKey] = error;
        paramsData[TraceKey] = stacktrace;
        paramsData[StepKey] = new JSONData(TutorialManager.instance != null && TutorialManager.instance.active ? TutorialManager.instance.stepId : (short)-1);
        paramsData[UUIDKey] = DeviceIdentifier;
        paramsData[OSKey] = OSName;

        data[ParamsKey] = paramsData.ToString();

        // Messages containing either of these substrings are dropped just before posting.
        if (error.Contains("playTitanScream"))
        {
            return;
        }

        if (error.Contains("HTTPRequest"))
        {
            return;
        }

        _connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/error/log", null, data, true, null, null);
    }

    /// <summary>
    /// Same record shape as SendError, with tracker "purchase_error", no step field, and no
    /// sampling filter.
    /// </summary>
    public void SendPurchaseError(string error)
    {
        JSONClass data = new JSONClass();
        data[TrackerKey] = "purchase_error";
        data[TSKey] = new JSONData(Utils.GetTimestamp());
        
        JSONClass paramsData = new JSONClass();
        SetCommonValues(paramsData);
        paramsData[MessageKey] = error;
        paramsData[UUIDKey] = DeviceIdentifier;
        paramsData[OSKey] = OSName;
        
        data[ParamsKey] = paramsData.ToString();

        _connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/error/log", null, data, true, null, null);
    }
	
	/// <summary>
	/// Started from Start after an unclean previous exit; the half-second delay lets the rest of
	/// startup run first. Reports a "crash" tracker with the common values plus uuid and os.
	/// </summary>
	public IEnumerator SendCrash()
	{
        yield return new WaitForSeconds(0.5f);
		
		JSONClass obj = new JSONClass();
		obj[TrackerKey] = "crash";
		obj[TSKey] = new JSONData(Utils.GetTimestamp());
		
		JSONClass objParams = new JSONClass();
        SetCommonValues(objParams);
        objParams[UUIDKey] = DeviceIdentifier;
        objParams[OSKey] = OSName;
		
		obj[ParamsKey] = objParams.ToString();

        _connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/error/log", null, obj, true, null, null);
	}

    /// <summary>
    /// Sends a settings/login message with an empty data object over the commands websocket.
    /// </summary>
    private void RequestOffers()
    {
        JSONClass jsonObject = new JSONClass();
        jsonObject["channel"] = "settings";
        jsonObject["type"] = "login";

        JSONClass gameObject = new JSONClass();
        jsonObject["data"] = gameObject;

        WebsocketsManager.Send(Instance.GetCommandsWebSocketUrl(), jsonObject.ToString());
    }

    public JSONClass offers;

	/// <summary>
	/// Handles the login response. "success" and "update" both continue, with "update" adding a
	/// dismissible store popup. "upgrade" stores "forceUpgrade" and blocks with a store-only popup.
	/// Any other status goes to LoginError.
	/// </summary>
	public void LoggedIn(string response)
	{
		if(this.register)
		{
			RegisterEvent(REGISTER_EVENT.LOGGED);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.LOGGED);
		}
		
		JSONClass data = JSON.Parse(response).AsObject;
		string status = data ["status"].Value;
		
		if (status == "success" || status == "update") 
		{
            RequestOffers();

			objData = data["data"].AsObject;
			int a = Utils.GetTimestamp();

            if(status == "update")
            {
                PopupManager.Instance.ShowAlertPopup("UPDATE AVAILABLE", "We have released a new version of the game. Please install it from the Store to enjoy all the new features we've added in!", GoToStore, true, false);
            }

            // Server time comes from the "ts" field of the response data.
            CustomTime.serverTime = Convert.ToDouble(objData[TSKey].AsInt);
			
			PVPCommunicationManager.currentRanking = objData["ranking"].Value;
			PVPCommunicationManager.currentRankingAlliances = objData["alliance_ranking"].Value;
            configExtension = objData["extension"].Value;
            
            // The server-issued session replaces the locally generated one. A separate random id
            // is also made for analytics session tracking.
            sessionID = objData["session"].Value;
            sessionStart = Utils.GetTimestamp();
            ConstantRandomSessionId = Utils.GenerateRandomSessionId();
			ConstantSessionID = sessionID;
			
			compensation = data["data"].AsObject["compensation"].AsInt;
			configVersion = objData["version"].AsInt;
			
			int group = 0;
			
			if(objData.ContainsKey("group") && 
			   objData["group"].Value != null && 
			   objData["group"].Value != "0" &&
			   objData["group"].Value.Length == 1 && 
			   Regex.IsMatch(objData["group"].Value, @"[a-z]"))
			{
				char c = objData["group"].Value.ToLower().ToCharArray()[0];
				char b = 'a';
				
				group = c - b + 1;
			}

            JSONVersion = objData["version"].AsInt;
			PlayerPrefs.SetInt("group", group);
			
			AnalyticsManager.Instance.SetAge(group + 17);
			
			// An empty server session falls back to a fixed id so the random seed is still set.
			if(string.IsNullOrEmpty(sessionID))
			{
				sessionID = "165761765";
			}
			ObmelorRandomManager.Instance.seed = sessionID;
            PlayerPrefs.SetString ("session_id", sessionID);
			
			// The server's player id wins. It is stored when no local id exists or when the local
			// one differs, and SetUserId re-applies the stats sampling for it.
			string serverUserId = objData[PlayerKey].AsInt.ToString();
			if(string.IsNullOrEmpty(userID))
			{
                SetUserId(serverUserId);
                PlayerPrefs.SetString ("userId", userID);
                PlayerPrefs.Save();
			}
			else if(!string.IsNullOrEmpty(userID) && userID != serverUserId)
			{
                SetUserId(serverUserId);
                PlayerPrefs.SetString ("userId", userID);
                PlayerPrefs.Save();
			}
			online = true;

            // Starts the command manager without callbacks, then subscribes the notification
            // handler to this user's commands websocket URL.
            CommandManager.Instance.Init(null, null);
            WebsocketsManager.Subscribe(this.GetCommandsWebSocketUrl(), _baseNotificationHandler);

			// Config downloads come last; their completion triggers scene loading.
			this.DownloadJSONS();
		}
        else if(status == "upgrade")
        {
            // The stored flag makes any later LoginError show the upgrade popup instead of the
            // connection-lost one, until a successful registration or a new-player Init deletes
            // it.
            PlayerPrefs.SetInt("forceUpgrade", 1);
            PopupManager.Instance.ShowAlertPopupNoCloseButton("UPGRADE REQUIRED", "We have released a new version of the game. Please install it from the Store to enjoy all the new features we've added in!", GoToStore);
        }
		else
		{
			LoginError(response);
		}
	}

    public void GoToStore()
    {
        string url = string.Empty;

        url = string.Format("market://details?id={0}", Application.bundleIdentifier);
        Application.OpenURL(url);
    }

	/// <summary>
	/// With a stored force-upgrade flag, only the upgrade popup appears. Otherwise a random offline
	/// session id in 0..9999999 is used, the client goes offline, and the connection-lost popup
	/// leads to a reload.
	/// </summary>
	public void LoginError(string response)
	{
        if(PlayerPrefs.HasKey("forceUpgrade"))
        {
            PopupManager.Instance.ShowAlertPopup("UPGRADE REQUIRED", "We have released a new version of the game. Please install it from the Store to enjoy all the new features we've added in!", GoToStore, false);
            return;
        }

		ConstantSessionID = UnityEngine.Random.Range (0, 10000000).ToString();
		sessionStart = Utils.GetTimestamp();
		online = false;

        ConnectionLost();
	}
	
	/// <summary>
	/// The message argument is not used; the panel text is fixed. Closing it re-runs Init.
	/// </summary>
	public void ShowErrorPopup(string message)
	{
		errorPanel.GetComponent<PopupAlert>().Init(LocalizationManager.Instance.GetText("NO CONNECTION"), LocalizationManager.Instance.GetText("PLEASE CHECK YOUR INTERNET CONNECTION OR SELECT PLAY OFFLINE."), PopupErrorClosedNoOffline, false, false);
		errorPanel.SetActive(true);
	}
	
	public void ShowExistingAccountPopup(string sTitle, string sDesc, Action<bool> callback)
	{
		yesNoPanel.GetComponent<PopupYesNo>().Init(sTitle, sDesc, callback, 0f);
		yesNoPanel.SetActive(true);
	}
	
	public Slider loadingBar;
	private AsyncOperation loadingLevel;
    public bool dontShowCommandErrors = false;

    /// <summary>
    /// Can be suppressed with dontShowCommandErrors. The invalid-timestamp text is used when
    /// errorIsInvalidtimestamp is set, and that flag is cleared here so the next error gets the
    /// generic text. Closing the panel reloads the game.
    /// </summary>
    public void ShowCommandErrorPanel()
    {
        if (dontShowCommandErrors)
        {
            return;
        }

        if (TutorialManager.AFTER_LOGIN_GO_TO_MAP)
        {
            TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
        }

        string errorLog = string.Format("Command Error. User: {0} Time: {1}", userID, DateTime.Now.ToString());
        commandErrorPanel.SetActive(true);
        string error = !errorIsInvalidtimestamp ? LocalizationManager.Instance.GetText("AN ERROR HAS OCCURRED") : LocalizationManager.Instance.GetText("LOST IN TIME");
        string desc = !errorIsInvalidtimestamp ? LocalizationManager.Instance.GetText("Please reload the game and try again. Apologies for the inconvenience.") : LocalizationManager.Instance.GetText("We've detected the current time zone defined in your device does not match the actual time of your country. Please check your device options and choose \"Set Automatically\" from \"Settings > General > Data & Time\" to solve the issue.");
        errorIsInvalidtimestamp = false;
        commandErrorPanel.GetComponent<PopupAlert>().Init(error, desc, CommandErrorPanelClosed, true, true, false);
    }

	public void CommandErrorPanelClosed()
	{
		BackToMenu();
	}

	public void PopupErrorClosedNoOffline()
	{		
		Init();
	}
	
	/// <summary>
	/// Restores the saved group for analytics age (group + 17, or 17 when none is saved). Then it
	/// retries the flow on true, or continues offline with the bundled JSON on false.
	/// </summary>
	public void PopupErrorClosed(bool res)
	{
		int birthday = 0;
		if(PlayerPrefs.HasKey("group"))
		{
			birthday = PlayerPrefs.GetInt("group");
		}
		AnalyticsManager.Instance.SetAge(birthday + 17);

		if(res)
		{
			Init();
		}
		else
		{
			CopyDefaultJSONs();
		}
	}

	private string GenerateURLForHTTPGet(string url, JSONClass objGet, bool skipLoginUrl = false)
	{
        string getURLWithoutParams = !skipLoginUrl ? HTTPSPrefix + this.GetUrl(SERVICE.LOGIN) : string.Empty;
		
		if(!string.IsNullOrEmpty(url))
		{
			getURLWithoutParams += url;
		}
		
		if(objGet != null)
		{
			getURLWithoutParams += "?";
			foreach(KeyValuePair<string, JSONNode> ps in objGet)
			{
				getURLWithoutParams += string.Format("{0}={1}&", ps.Key, ps.Value.Value);
			}
		}
		
		return getURLWithoutParams;
	}

    /// <summary>
    /// Coroutine wrapper so callers can yield on the helper's request through this MonoBehaviour.
    /// </summary>
    public IEnumerator CallService(string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, SERVICE service = SERVICE.GAME)
    {
        yield return this._connectionManagerHelper.CallService(endpoint, method, param, callback, errorCallback, service);
    }

	public int compensation = 0;
	public string configExtension;
	public int configVersion = 0;
	
	/// <summary>
	/// Requests every config entry whose value differs from the pref stored under the same key, or
	/// which has no pref yet. Each key is recorded as pending before its download starts. When
	/// nothing needs downloading, loading proceeds immediately.
	/// </summary>
	private void DownloadJSONS()
	{
		if(this.register)
		{
			RegisterEvent(REGISTER_EVENT.DOWNLOAD_JSONS);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.DOWNLOAD_JSONS);
		}

		foreach(KeyValuePair<string, JSONNode> config in objData["config"].AsObject)
		{
			if(!PlayerPrefs.HasKey(config.Key) || PlayerPrefs.GetString(config.Key) != config.Value.Value)
			{
				JSONSToDownload.Add(config.Key);
                _connectionManagerHelper.DownloadJSON(config.Key, (string)config.Value, this.configExtension);
			}
		}
		
		if(JSONSToDownload.Count == 0)
		{
			AllJSONSDownloaded();
		}
	}

	/// <summary>
	/// Offline path: writes every bundled default JSON through ConnectionManagerUtils.SaveJSON,
	/// then continues as if downloads had finished.
	/// </summary>
	private void CopyDefaultJSONs()
	{
		foreach(TextAsset ta in defaultJSONS)
		{
			string json = ta.text;
            ConnectionManagerUtils.SaveJSON(ta.name, json);
		}
		
		AllJSONSDownloaded();
	}

	/// <summary>
	/// Writes only the bundled asset named "texts".
	/// </summary>
	public void CopyDefaultTexts()
	{
		foreach(TextAsset ta in defaultJSONS)
		{
			if(ta.name == "texts")
			{
				string json = ta.text;
                ConnectionManagerUtils.SaveJSON(ta.name, json);
			}
		}
	}

	/// <summary>
	/// Download callback from the helper. The argument is the config key, which is removed from the
	/// pending list; the last one to finish starts scene loading.
	/// </summary>
	private void JSONDownloaded(string json)
	{
		JSONSToDownload.Remove(json);
		
		if(JSONSToDownload.Count == 0)
		{
			AllJSONSDownloaded();
		}
	}

	/// <summary>
	/// Post-config startup. It configures websocket reconnection from game globals, grants any
	/// pending compensation once, starts analytics and account authentication, and picks the first
	/// scene. Setting loadingLevel hands progress and completion to Update.
	/// </summary>
	private IEnumerator Increible()
	{
        Debug.Log("MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = false;");
        MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = false;

		AnalyticsManager.Instance.SetUserId(userID);
		MegaManager.Instance.Init();
        
        JSONNode timeoutObj = this._gameDataMngr.GetGlobal(GLOBAL.WS_TIMEOUT);
        JSONNode attemptsObj = this._gameDataMngr.GetGlobal(GLOBAL.WS_RECONNECT_ATTEMPTS);

        // Each reconnect setting is taken from game globals, or from DefaultTimeout (30 s) and
        // DefaultAttempts (2) when its global is absent.
        WebsocketsManager.SetReconnectData(ConnectionManager.ShouldReconnect, timeoutObj == null ? ConnectionManager.DefaultTimeout : timeoutObj.AsFloat, attemptsObj == null ? ConnectionManager.DefaultAttempts : attemptsObj.AsInt);

        if (compensation != 0)
		{
			PlayerManager.Instance.player.AddCompensation(compensation);
			compensation = 0;
		}
		
		// Send Caliber DNA info:
		Singleton<DDNA>.Instance.SetGameStartedEvent();

        // Send session start:
        AnalyticsManager.Instance.SessionStart(ConstantRandomSessionId, sessionStart, true);
		
		AccountsManager.Instance.Authenticate();
		
		// Load Game.
		UILoadingPanelControl.SHOW_ON_LOAD = true;

		if(register)
		{
			RegisterEvent(REGISTER_EVENT.TRY_LOAD_SCENE);
		}
		else
		{
			LoginEvent(LOGIN_EVENT.TRY_LOAD_SCENE);
		}
		
		// A tutorial run or the after-login-map flag both open "BattleEditor"; all other cases
		// open "MainMenuScene".
		if(TutorialManager.instance.TestIfRunTutorial())
		{
			loadingLevel = Application.LoadLevelAsync ("BattleEditor");
		}
        else if (TutorialManager.AFTER_LOGIN_GO_TO_MAP)
        {
            // Selects only the first titan found in the player's collection, then starts level 1
            // of normal PvE.
            foreach (Titan t in PlayerManager.Instance.player.titans.Values)
            {
                GlobalVariables.SELECTED_TITANS = new Titan[] { t };
                break;
            }

            UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";
            LevelGeneratorData lgd = _gameDataMngr.levelGeneratorData[PVEMode.NORMAL][1];
            GlobalVariables.ruinLevelGenerationData = lgd;
            TutorialManager.instance.runPvEStartCommand = true;

            AnalyticsManager.Instance.BattleStart(GlobalVariables.ruinLevelGenerationData.levelId, GlobalVariables.SELECTED_TITANS, GlobalVariables.ruinLevelGenerationData.maxTitans);

            loadingLevel = Application.LoadLevelAsync("BattleEditor");
        }
        else
		{
            if(!TutorialManager.instance.active)
            {
			    UILoadingPanelText.instance.ShowHide(true);
		    }

			loadingLevel = Application.LoadLevelAsync ("MainMenuScene");
		}
		yield return new WaitForSeconds(0f);
	}
	
	/// <summary>
	/// Single convergence point for the online download path and the offline default-JSON path.
	/// </summary>
	private void AllJSONSDownloaded()
	{
		StartCoroutine(Increible());
	}
	
	/// <summary>
	/// Marks the reload so the next Awake/Start skips crash reporting, then loads the intermediate
	/// scene handled in OnLevelWasLoaded.
	/// </summary>
	public void BackToMenu()
	{
		reloading = true;
		Application.LoadLevel("ReloadingScene");
	}
	
	/// <summary>
	/// Static so it survives this object's destruction and is seen by the next ConnectionManager
	/// instance.
	/// </summary>
	public static bool reloading;
	public bool crashedLastTime;
	public bool first;
	public Kong kong;
	
	void OnLevelWasLoaded(int level)
	{
		if(Application.loadedLevelName == "ReloadingScene")
		{
			ReloadingSceneLoaded();
		}
	}
	
	/// <summary>
	/// Destroys the persistent popup manager and this object before loading scene 0, where a fresh
	/// ConnectionManager starts the whole flow again.
	/// </summary>
	public void ReloadingSceneLoaded()
	{
		if(PopupManager.Instance != null)
		{
			Destroy(PopupManager.Instance.gameObject);
		}
		Destroy (this.gameObject);
		Application.LoadLevel(0);
	}

	/// <summary>
	/// Frees unused assets and shows the platform activity indicator around a level load.
	/// </summary>
	public void LoadLevelWithIndicator(string levelName)
	{
		Resources.UnloadUnusedAssets ();
		Handheld.StartActivityIndicator ();
		StartCoroutine (LoadNoseQuePoneDeNombre (levelName));
	}

	/// <summary>
	/// The indicator is stopped after waiting, following the LoadLevel call.
	/// </summary>
	public IEnumerator LoadNoseQuePoneDeNombre(string levelName)
	{
		Application.LoadLevel (levelName);
		yield return new WaitForSeconds(0f);
		Handheld.StopActivityIndicator ();
	}
	
	/// <summary>
	/// Hashes SaltLogin + Release + a random UID + a three-digit salt with xxHash. The salt is then
	/// prefixed in plain text. Random.Range(100, 999) on ints excludes 999, so the salt is 100..998
	/// and always three characters.
	/// </summary>
	public string GenerateSignature()
	{
		string salt = UnityEngine.Random.Range(100, 999).ToString();
		string signature = Constants.SaltLogin;
		signature += Constants.Release;
		signature += Utils.GenerateUID();
		signature += salt;
		
		signature = salt + xxHash.CalculateHash(Encoding.UTF8.GetBytes(signature), -1).ToString();
		return signature;
	}

    /// <summary>
    /// Posts an analytics packet to the event or funnel log, depending on packet.isFunnel. Returns
    /// false only when the matching sampling filter rejects the tracker; true otherwise, including
    /// when the helper is gone and nothing is sent.
    /// </summary>
    public bool SendEvent(string tracker, CalvenoAnalytics.CalvenoAnalyticsPacket packet, Action<string> okCallback, Action<string> errorCallback)
    {
        bool isFunnel = packet.isFunnel;
        ConnectionManager.SendingStats stats = isFunnel ? this._funnelStats : this._eventStats;
        if (stats != null && !stats.CanSendStatWithTracker(tracker))
        {
            return false;
        }

        JSONClass data = new JSONClass();
        data[TrackerKey] = tracker;
        data[TSKey] = new JSONData(Utils.GetTimestamp());
        data[ParamsKey] = packet.packet;

        if (this._connectionManagerHelper != null)
        {
            string endpoint = !isFunnel ? "/client/event/log" : "/client/funnel/log";

            this._connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + endpoint, null, data, false, okCallback, errorCallback);
        }
        else
        {
            Debug.LogError("Tried to send an Event when ConnectionManager is dead...");
        }

        return true;
    }

    /// <summary>
    /// Common identity fields plus the active scene name, used by the memory reports.
    /// </summary>
    private static void FillParams(JSONClass paramsData)
    {
        paramsData[UUIDKey] = DeviceIdentifier;
        paramsData[DeviceKey] = DeviceModel;
        paramsData[PlayerKey] = userID;
        paramsData[PlatformKey] = PlatformValue;
        paramsData[ReleaseKey] = Constants.Release;
        paramsData[OSKey] = OSName;
        paramsData[SceneKey] = SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Posts a "memory_warning" record to the error log, unfiltered; the memory value is sent as
    /// given.
    /// </summary>
    public void SendMemoryWarning(string memory)
    {
        JSONClass data = new JSONClass();
        data[TrackerKey] = MemoryWarningTrackerValue;
        data[TSKey] = new JSONData(Utils.GetTimestamp());

        JSONClass paramsData = new JSONClass();

        FillParams(paramsData);

        paramsData[MemoryKey] = memory;

        data[ParamsKey] = paramsData.ToString();

        this._connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/error/log", null, data, false, null, null);
    }

    /// <summary>
    /// The caller supplies both objects. paramsData is filled in place, and its step field carries
    /// the random analytics session id.
    /// </summary>
    public void SendMemoryStats(JSONClass data, JSONClass paramsData)
    {
        data[TrackerKey] = MemoryStatsTrackerValue;
        data[TSKey] = new JSONData(Utils.GetTimestamp());

        FillParams(paramsData);

        paramsData[StepKey] = ConnectionManager.ConstantRandomSessionId; 

        this._connectionManagerHelper.HTTPPostRequest(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/error/log", null, data, false, null, null);
    }

    /// <summary>
    /// Hands the crash-dump transfer a flat key/value array. Length &gt;&gt; 1 is the pair count:
    /// 14 entries give 7 pairs.
    /// </summary>
    public void SendCrashDumps()
    {
        string[] additionalFieldsData = {
                                    UUIDKey, DeviceIdentifier, 
                                    DeviceKey, DeviceModel, 
                                    PlayerKey, userID, 
                                    PlatformKey, PlatformValue, 
                                    ReleaseKey, Constants.Release,
                                    OSKey, OSName, 
                                    StepKey, GetStep()
                                  };

        WKCrashRepoterMethods.iOSTransferCrashLogs(HTTPSPrefix + this.GetUrl(SERVICE.STATS) + "/client/crash/dump",
                                                   DumpKey,
                                                   additionalFieldsData,
                                                   (additionalFieldsData.Length >> 1));
    }

    public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
    {
        this._connectionManagerHelper.SendPVPResult(win, oponent, titans, ranking, ts, enemyLevel);
    }

    public void SendCalvenoAnalytics(string ev, Dictionary<string, object> dic)
    {
        StartCoroutine(WaitForCalvenoAnalytics(ev, dic));
    }

    /// <summary>
    /// Current tutorial step while a tutorial is active; -1 otherwise.
    /// </summary>
    private static JSONData GetStep()
    {
        return new JSONData(TutorialManager.instance != null && TutorialManager.instance.active ? TutorialManager.instance.stepId : (short)-1);
    }

    /// <summary>
    /// Waits frame by frame until the analytics instance exists, then sends; the event is held
    /// rather than dropped.
    /// </summary>
    public IEnumerator WaitForCalvenoAnalytics(string ev, Dictionary<string, object> dic)
    {
        while(CalvenoAnalytics.Instance == null)
        {
            yield return null;
        }

        CalvenoAnalytics.Instance.SendEvent(ev, dic, false);
    }

    /// <summary>
    /// Version check only from the main menu with no tutorial or mini-tutorial running. The string
    /// argument is unused, so the method can serve as an Action&lt;string&gt;.
    /// </summary>
    public void CallCheckJSONVersion(string s = null) 
	{
		if(Application.loadedLevelName == "MainMenuScene" &&
		   TutorialManager.instance != null && !TutorialManager.instance.active && TutorialManager.instance.activeMiniTutorial == 0)
	    {
            JSONClass data = new JSONClass();
			SetCommonValues(data);
			data[UUIDKey] = DeviceIdentifier;

            this._connectionManagerHelper.HTTPRequest(HTTPSPrefix + this.GetUrl(SERVICE.GAME) + "/config/version", data, null, CheckJSONVersion, null, true);
	    }
	}

    /// <summary>
    /// Reloads the game when the server reports a config version newer than the one received at
    /// login. A missing or non-success response does nothing.
    /// </summary>
    public void CheckJSONVersion(string response)
    {
        JSONNode node = JSON.Parse(response);

        if(node != null && node.AsObject != null && node.AsObject["status"].Value == "success" && node.AsObject["data"].AsObject.ContainsKey("version"))
        {
            int version = node.AsObject["data"].AsObject["version"].AsInt;

            if(version > this.configVersion)
            {
				BackToMenu();
            }
        }
    }

	/// <summary>
	/// Starts with '&amp;', so the result is appended to a URL that already has a query string.
	/// </summary>
	public string GetCommonParams()
	{
		string commonParams = string.Format("&uuid={0}&release={1}&platform={2}&player={3}&device={4}",
		                                    DeviceIdentifier, Constants.Release, PlatformValue, userID, DeviceModel
		                                    );
		
		return commonParams;
	}

    public void CommandsSent(string response)
    {

    }

    /// <summary>
    /// Resumes websockets and the command manager on return to foreground. If no initial commands
    /// are pending, it also checks for a newer config version.
    /// </summary>
    public void OnForeground()
    {
        WebsocketsManager.OnUnPaused();

        if(CommandManager.Instance != null)
        {
            CommandManager.Instance.UnPaused();
        }

        if(!CommandManager.Instance.mustSentInitial)
        {
            this.CallCheckJSONVersion(null);
        }
    }

    /// <summary>
    /// Removing "crashTest" on a normal quit keeps the next launch from reporting a crash.
    /// </summary>
    public void OnApplicationQuit()
    {
        if(PlayerPrefs.HasKey("crashTest"))
        {
            PlayerPrefs.DeleteKey("crashTest");
        }
    }
    
    /// <summary>
    /// Removed on backgrounding too, since the OS may kill a backgrounded app without a quit
    /// callback.
    /// </summary>
    public void OnBackground()
    {   
        PlayerPrefs.DeleteKey("crashTest");
        
        if(CommandManager.Instance != null)
        {
            CommandManager.Instance.Paused();
        }

        WebsocketsManager.OnPaused();
    }

	/// <summary>
	/// Reports the step and maps its enum value onto the bar. Example: value 9 gives 0.12 + 9/11 ≈
	/// 0.938.
	/// </summary>
	public void RegisterEvent(REGISTER_EVENT ev)
	{
		AnalyticsManager.Instance.Register(ev);
		loadingBar.value = 0.12f + (((int) ev) / 11f);
	}
	
	/// <summary>
	/// Login steps use tenths. Example: value 5 gives 0.12 + 0.5 = 0.62.
	/// </summary>
	public void LoginEvent(LOGIN_EVENT ev)
	{
		AnalyticsManager.Instance.Login(ev);
		loadingBar.value = 0.12f + (((int) ev) / 10f);
	}    

    /// <summary>
    /// Cancels the after-login-map tutorial jump and autobattle before showing a blocking popup.
    /// Its only action leads to a reload.
    /// </summary>
    public void ConnectionLost()
    {
		if (TutorialManager.AFTER_LOGIN_GO_TO_MAP)
        {
            TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
        }

        if(GlobalVariables.AUTOBATTLE)
        {
            GlobalVariables.AUTOBATTLE = false;
        }

        PopupManager.Instance.ShowAlertPopupNoCloseButton(LocalizationManager.Instance.GetText("CONNECTION ERROR"), LocalizationManager.Instance.GetText("Your internet connection failed.\nPlease reload the game to save your progression."), ConnectionLostClosed);
    }

    /// <summary>
    /// Deferred to Update, so the reload runs outside the popup's callback.
    /// </summary>
    public void ConnectionLostClosed()
    {
        backToMainmenu = true;
    }

    public string GetCommandsWebSocketUrl()
    {
        string server = this.GetUrl(ConnectionManager.SERVICE.COMMANDS);
        return string.Format(ConnectionManager.WsUrl, server, userID, ConnectionManager.PlatformValue, Constants.Release, this.JSONVersion);
    }

    /// <summary>
    /// Stores the new account id and schedules a reload, so the login flow restarts under that id.
    /// </summary>
    public void Relog(string newUserId)
    {
        SetUserId(newUserId);

        PlayerPrefs.SetString("userId", newUserId);
        PlayerPrefs.Save();

        backToMainmenu = true;
    }

    /// <summary>
    /// Every identity change goes through here so the sampling filters re-evaluate the id; kong is
    /// refreshed only when assigned.
    /// </summary>
    private void SetUserId(string id)
    {
        userID = id;

        this._errorStats.SetUsedId(userID);
        this._eventStats.SetUsedId(userID);
        this._funnelStats.SetUsedId(userID);

        if(kong != null)
        {
            kong.SetCommonProps();
        }
    }

    /// <summary>
    /// Loads each filter's sampling module and ignored-tracker list from game globals.
    /// </summary>
    public void GlobalsParsed()
    {
        this._errorStats.SetGlobals(this._gameDataMngr.GetGlobal(GLOBAL.STAT_ERROR_MODULE).AsInt, this._gameDataMngr.GetGlobal(GLOBAL.STAT_ERROR_IGNORE));
        this._eventStats.SetGlobals(this._gameDataMngr.GetGlobal(GLOBAL.STAT_EVENT_MODULE).AsInt, this._gameDataMngr.GetGlobal(GLOBAL.STAT_EVENT_IGNORE));
        this._funnelStats.SetGlobals(this._gameDataMngr.GetGlobal(GLOBAL.STAT_FUNNEL_MODULE).AsInt, this._gameDataMngr.GetGlobal(GLOBAL.STAT_FUNNEL_IGNORE));
    }

    /// <summary>
    /// Per-user sampling filter for stats. With module N &gt; 0, a numeric user id passes when id %
    /// N == 0; trackers in the ignore list are always rejected.
    /// </summary>
    public class SendingStats
    {
        private int _module;
        private bool _canSendStats;
        private bool _hasSentStats;
        private bool _isFunnel;
        private JSONArray _ignoredStats;

        /// <summary>
        /// Filters allow sending until globals arrive, so early errors and events are not blocked.
        /// </summary>
        public SendingStats(bool isFunnel)
        {
            this._canSendStats = true;
            this._hasSentStats = false;
            this._isFunnel = isFunnel;
        }

        /// <summary>
        /// Replaces the decision with module != 0, without re-applying the user-id test, so
        /// SetUsedId must run after this to sample. A zero module blocks sending, except for a
        /// funnel filter that has already sent.
        /// </summary>
        public void SetGlobals(int module, JSONNode ignoredStats)
        {
            this._module = module;
            this._canSendStats = this._module != 0 || (this._isFunnel && this._hasSentStats);
            this._ignoredStats = ignoredStats.AsArray;
        }

        /// <summary>
        /// Skipped while the module is 0, which also avoids division by zero. A non-numeric id
        /// leaves the previous decision. Example: module 10 lets id 1230 through (remainder 0) but
        /// not 1231.
        /// </summary>
        public void SetUsedId(string id)
        {
            if(this._module == 0)
            {
                return;
            }

            int number;

            if(int.TryParse(id, out number))
            {
                this._canSendStats = number % this._module == 0;
            }
        }

        /// <summary>
        /// The ignore list is checked first. Every allowed call marks the filter as having sent,
        /// which SetGlobals uses for funnels.
        /// </summary>
        public bool CanSendStatWithTracker(string tracker)
        {
            if(this._ignoredStats != null && this._ignoredStats.Contains(tracker))
            {
                return false;
            }

            if(this._canSendStats)
            {
                this._hasSentStats = true;
            }

            return this._canSendStats;
        }
    }

    /// <summary>
    /// Keys for the per-environment host tables in dicEnvironments.
    /// </summary>
    public enum SERVICE
    {
        LOGIN = 0
        ,COMMANDS 
        ,STATS
        ,PVP
        ,GAME
        ,PAYMENTS
    }
}
