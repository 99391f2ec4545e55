/*
 * Keeps one live alliance manager in the scene and gives other code a route to the game server.
 * Awake registers the instance and OnDestroy clears it only if it is still the registered one.
 * Start opens the alliance UI through the controller, picking the wars screen when a global flag
 * asks for it. StartCallService hands requests to ConnectionManager's coroutine. GetPlayerInfo
 * sends a GET through HTTPWrapper, whose generic data type selects the matching OnHTTPInit
 * overload and carries the caller's callbacks to the result handler, which hands back the
 * response's "data" object as text.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class MegaManagerAlliance : MonoBehaviour
{
    #region Constants
    private const string PingUrl = "tw-ping.example";
    private const string CallServiceBaseUrlFormat = "https://{0}/{1}";
    private const string CallServiceGetUrlFormat = "https://{0}/{1}{2}";
    private const string PlayerURLFormat = "https://{0}/player/state?id={1}{2}";
    private const string GetMethod = "GET";
    #endregion

    #region Public properties
    public AllianceMainController controller;
    #endregion

    #region Properties
    private static MegaManagerAlliance _instance;
    /// <summary>
    /// Null until Awake runs and again after this object is destroyed, so callers such as
    /// MessageSlot check it before use.
    /// </summary>
    public static MegaManagerAlliance Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    #region Unity lifecycle
    private void OnDestroy()
    {
        controller = null;
        // Only clears the static reference if it still points here, so a newer instance that has
        // already registered in its own Awake is not lost.
        if (_instance == this)
        {
            _instance = null;
        }
	}
	
	private void Awake()
    {
		_instance = this;
	}
	
	// Use this for initialization
	void Start()
    {
        Init();
	}
	#endregion

	#region Public methods
    public void Init()
    {
        // The flag is consumed here: it is read once and reset to false, so the wars screen opens
        // on this Init only and later Inits open the default screen.
        string openScreen = GlobalVariables.Defense.GO_TO_ALLIANCES ? "wars" : string.Empty;
        GlobalVariables.Defense.GO_TO_ALLIANCES = false;
        controller.Init(openScreen);
    }
    /// <summary>
    /// Runs the request as a coroutine on this MonoBehaviour, so it stops if this object is
    /// destroyed before the reply arrives.
    /// </summary>
    public void StartCallService(string endpoint, string metodo, ObmelorDictionary<string, string> param, System.Action<JSONClass> callback, System.Action<string> errorCallback)
    {
        StartCoroutine(ConnectionManager.Instance.CallService(endpoint, metodo, param, callback, errorCallback));
    }
    public void StartGetPlayerInfo(string playerId, string data, System.Action<string> callback, System.Action<string> errorCallback)
    {
        GetPlayerInfo(playerId, data, callback, errorCallback);
    }
	#endregion

	#region CallService methods
    /// <summary>
    /// Per-request state carried through HTTPWrapper from Send to the init and result handlers.
    /// </summary>
    private struct CallServiceData
    {
        public string method;
        public ObmelorDictionary<string, string> param;
        public System.Action<JSONClass> callback;
        public System.Action<string> errorCallback;
    }
    /// <summary>
    /// For GET, or when there are no parameters, the form stays empty. Otherwise the verb goes in a
    /// "_method" field, followed by every key/value pair.
    /// </summary>
    private static void OnHTTPInit(IFormWrapper form, CallServiceData data)
    {
        string method = data.method;
        ObmelorDictionary<string, string> param = data.param;
        if (param != null && method != GetMethod)
        {
            form.AddField("_method", method);
            foreach (KeyValuePair<string, string> entry in param)
            {
                form.AddField(entry.Key, entry.Value);
            }
        }
    }
    private void OnHTTPResultCallService(string error, string text, CallServiceData data)
    {
        var errorCallback = data.errorCallback;
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(error);
            if (errorCallback != null)
            {
                errorCallback(error);
            }
        }
        else
        {
            // An empty body gives null instead of being parsed, and a body whose parsed root is
            // not an object also ends up as null through AsObject.
            JSONClass json = !string.IsNullOrEmpty(text) ? JSON.Parse(text).AsObject : null;
            // A reply counts as success only if its "status" field is exactly "success". Any other
            // status, an empty body or a non-object body goes to the error callback.
            if (json != null && json["status"].Value == "success")
            {
                var callback = data.callback;
                if (callback != null)
                {
                    callback(json);
                }
            }
            else if (errorCallback != null)
            {
                // The error callback gets the whole reply serialised back to text, or an empty
                // string when there was nothing to parse.
                errorCallback(json != null ? json.ToString() : string.Empty);
            }
        }
    }
    #endregion

    #region GetPlayerInfo methods
    private struct PlayerInfoData
    {
        public System.Action<string> callback;
        public System.Action<string> errorCallback;
    }
    /// <summary>
    /// The player-state request carries its parameters in the URL, so no form fields are added.
    /// </summary>
    private static void OnHTTPInit(IFormWrapper form, PlayerInfoData data)
    {

    }
    private void OnHTTPResultGetPlayerInfo(string error, string text, PlayerInfoData data)
    {
        var errorCallback = data.errorCallback;
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(error);
            if (errorCallback != null)
            {
                errorCallback(error);
            }
        }
        else
        {
            JSONClass json = !string.IsNullOrEmpty(text) ? JSON.Parse(text).AsObject : null;
            // This handler does not check a "status" field; any object body counts as success.
            if (json == null)
            {
                if (errorCallback != null)
                {
                    errorCallback(string.IsNullOrEmpty(text) ? "Empty player info response" : "Invalid player info response: " + text);
                }
            }
            else
            {
                var callback = data.callback;
                if (callback != null)
                {
                    // Only the "data" sub-object reaches the caller, re-serialised as a string.
                    callback(json["data"].AsObject.ToString());
                }
            }
        }
    }
    public void GetPlayerInfo(string playerId, string data, System.Action<string> callback, System.Action<string> errorCallback)
    {
        string url = string.Format(PlayerURLFormat, ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME), playerId, ConnectionManager.Instance.GetCommonParams());
        Debug.Log(url);
        HTTPWrapper<PlayerInfoData> http = new HTTPWrapper<PlayerInfoData>(url, StartCoroutine, OnHTTPInit, OnHTTPResultGetPlayerInfo, EHTTPMethod.Get);
        http.Send(new PlayerInfoData()
            {
                callback = callback,
                errorCallback = errorCallback
            });
    }
    #endregion
}
