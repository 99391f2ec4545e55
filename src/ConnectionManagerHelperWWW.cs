/*
 * Performs the same calls as the BestHTTP helper using Unity's WWW, running each one as a
 * coroutine through the startCoroutine delegate. Each public method starts a coroutine that builds
 * the URL or form, yields until the download finishes, and routes w.error or w.text to the
 * callbacks. Service calls also parse the body and require status "success". Config downloads and
 * PvP results share the saving and reply handling from the utilities and the base class.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Connection manager helper. It contains the same functions as  ConnectionManagerHelperBestHTTP.
/// </summary>
public class ConnectionManagerHelperWWW : ConnectionManagerHelperBase, IConnectionManagerHelper
{
    public ConnectionManagerHelperWWW(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine,
        Action<string> jsonDownloaded) : base(getUrl, startCoroutine, jsonDownloaded)
    {
    }

    public void HTTPRequest(string url, JSONClass objGet, JSONClass objPost, Action<string> succesCallback, Action<string> errorCallback, 
                                                                                                                bool skipLoginUrl = false)
	{
		// The work runs in a coroutine, so the callbacks fire on a later frame, not before this
		// method returns.
		StartCoroutine(HTTPRequestPure (url, objGet, objPost, succesCallback, errorCallback, skipLoginUrl));
	}

	private IEnumerator HTTPRequestPure(string url, JSONClass objGet, JSONClass objPost, 
										Action<string> succesCallback, Action<string> errorCallback, bool skipLoginUrl = false)
	{
		var finalUrl = GenerateURLForHTTPGet(url, objGet, skipLoginUrl);
        
		var w = new WWW(finalUrl);
        yield return w;

		// A non-empty error string marks failure; only then is errorCallback used, otherwise the
		// raw text goes to the success callback.
		if (!string.IsNullOrEmpty(w.error)) {
			UnityEngine.Debug.LogError (string.Format("HTTPRequest failed: {0} {1}", finalUrl, w.error));
			if (errorCallback != null) {
				errorCallback (w.error);
			}
		} else {
			if (succesCallback != null) {
				succesCallback (w.text);
			}
		}
	}

	public void HTTPPostRequest(string url, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback, 
								Action<string> errorCallback)
	{
		StartCoroutine(HTTPPostRequestPure (url, objGet, objPost, encode, successCallback, errorCallback));
	}

	private IEnumerator HTTPPostRequestPure(string url, JSONClass objGet, JSONClass objPost, 
											bool encode, Action<string> successCallback, Action<string> errorCallback)
	{
		var finalUrl = GenerateURLForHTTPGet(url, objGet, true);
		var form = new WWWForm();
	    WWW w;
		// A WWW built with a form is sent as a POST. Without objPost, the same URL is fetched with
		// a GET.
		if (objPost != null) {
			foreach (var kp in objPost) {
				if (kp.Key == null) {
					continue;
				}
				var value = kp.Value;
				if (value == null) {
					continue;
				}
				form.AddField (kp.Key, encode ? WWW.EscapeURL (value.Value) : value.Value);
			}

			w = new WWW (finalUrl, form);
		} else {
			w = new WWW (finalUrl);
		}

        yield return w;
        if (!string.IsNullOrEmpty(w.error)) {
			UnityEngine.Debug.LogError (string.Format("HTTPRequest failed: {0} {1}", finalUrl, w.error));
			if (errorCallback != null) {
				errorCallback (w.error);
			}
		} else {
			if (successCallback != null) {
				successCallback (w.text);
			}
		}
	}

	public IEnumerator CallService(string endpoint, string method, ObmelorDictionary <string, string> param,
                                   Action<JSONClass> callback, Action<string> errorCallback, ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME)
	{
		var url = UrlStart + ConnectionManager.Instance.GetUrl(service) + "/" + endpoint;
        WWW w = null;
		if (param != null) {
			if (method == "GET") {
				var getString = string.Empty;
				foreach (var kp in param) {
					// Unescaping before escaping keeps already escaped values from being escaped
					// twice, e.g. "a%20b" stays "a%20b".
					getString += kp.Key + "=" + Uri.EscapeDataString (WWW.UnEscapeURL (kp.Value ?? string.Empty)) + "&";
				}
	
				if (param.Count > 0) {
					// Drops the last "&" and prefixes "?", so {x:1,y:2} gives "?x=1&y=2".
					getString = "?" + getString.Remove (getString.Length - 1);
				}
				getString = getString.Replace (" ", "%20");
			
                url = UrlStart + ConnectionManager.Instance.GetUrl (service) + "/" + endpoint + getString;
				w = new WWW (url);
				Debug.Log (url);
			} else {
				// WWW can only post a form, so PUT and other methods are all sent as POST, with
				// the intended method in the _method field.
				var form = new WWWForm ();
				form.AddField ("_method", method);
				foreach (var kp in param) {
					form.AddField (kp.Key, kp.Value);
				}
				w = new WWW (url, form);
			}
		} else {
			w = new WWW (url);
		}
		yield return w;

		if (!string.IsNullOrEmpty (w.error)) {
			Debug.Log(w.error);
			if (errorCallback != null) {
				errorCallback (w.error);
			}
		} else {
			// A body that fails to parse is logged and leaves objResponse null, which then goes to
			// errorCallback as an empty string.
			JSONClass objResponse = null;
			try {
				var node = JSON.Parse (w.text);
				if (node != null) {
					objResponse = node.AsObject;
				}
			} catch (Exception e) {
				Debug.Log (e.Message);
			}
		
			// Only an object whose status is "success" reaches callback. A parsed reply with any
			// other status is passed to errorCallback as its JSON text.
			if (objResponse != null && objResponse ["status"].Value == "success") {
				if (callback != null) {
					callback (objResponse);
				}
            } else
            {
				if (errorCallback != null) {
					errorCallback (objResponse == null ? string.Empty : objResponse.ToString ());
				}
			}
		}
	}

	public void DownloadJSON(string json, string hash, string configExtension)
	{
		StartCoroutine(DownloadJSONPure (json, hash, configExtension));
	}

	private IEnumerator DownloadJSONPure(string json, string hash, string configExtension)
    {
        var w = new WWW(string.Format(ConnectionManagerUtils.SecondaryJsonUriFormat, hash));
        yield return w;

        // On error nothing is saved, but JSONDownloaded still fires so the caller is notified
        // either way.
        if (!string.IsNullOrEmpty(w.error))
        {
            JSONDownloaded(json);
            yield break;
        }
        var res = w.text;
        var obj = JSON.Parse(res);
        // Only a body that parses to a JSON object is saved and has its hash recorded in
        // PlayerPrefs.
        if (obj != null && obj.AsObject != null)
        {
            PlayerPrefs.SetString(json, hash);
            ConnectionManagerUtils.SaveJSON(json, res);
        }
        JSONDownloaded(json);
    }

    public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		StartCoroutine (SendPVPResultPure (win, oponent, titans, ranking, ts, enemyLevel));
	}

	public IEnumerator SendPVPResultPure(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		var form = new WWWForm();
		SetPvPData (new WWWFormWrapper (form), win, oponent, titans, ranking, ts, enemyLevel);

		var url = GetPvPReusltsUrl ();
		Debug.Log (string.Format ("Sending PVP result ... {0} with ranking: {1}", url, ranking));


		var w = new WWW(url, form);
        yield return w;

		// w.error is empty on success, which OnPvPResultsSent treats as a successful send.
		OnPvPResultsSent (w.error, w.text);
	}

	void IConnectionManagerHelper.SetUserData (string uId, string deviceId, string deviceModel)
	{
		SetUserData (uId, deviceId, deviceModel);
	}
}
