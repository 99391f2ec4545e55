/*
 * Sends the app's HTTP calls through BestHTTP, with requests completing on callbacks rather than
 * inside coroutines. The request methods other than config downloads and PvP results route their
 * outcome through one callback factory. That factory separates transport and server errors from
 * successes, and for service calls it also requires a JSON body whose status is "success". Config
 * downloads save a body that parses and record its hash, and PvP results reuse the base class form
 * and reply handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Connection manager helper. It contains the same functions as  ConnectionManagerHelperWWW.
/// </summary>
public class ConnectionManagerHelperBestHTTP : ConnectionManagerHelperBase, IConnectionManagerHelper
{
	private const int ErrorFromStatusCode = 500;

	public ConnectionManagerHelperBestHTTP(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine, Action<string> jsonDownloaded) 
                                                                                        : base(getUrl, startCoroutine, jsonDownloaded)
    {
    }

	/// <summary>
	/// Builds the completion handler for the request methods here. With successCallback set, the
	/// raw body is delivered. Otherwise, when useAnotherCallback is true, the body must parse to a
	/// JSON object with status "success" to reach anotherSuccessCallback, and anything else goes to
	/// errorCallback. With neither path enabled, a success is dropped silently.
	/// </summary>
	private OnRequestFinishedDelegate GeneratePostGetCallback (
		string finalUrl,
		Action <string> successCallback,
		Action <JSONClass> anotherSuccessCallback,
		Action <string> errorCallback,
		bool useAnotherCallback = false,
		string statusString = "")
	{
		return (HTTPRequest req, HTTPResponse resp) => {
			// Statuses of 500 or more are failures; lower ones, including 4xx, take the success
			// path.
			if (req.State == HTTPRequestStates.Error || resp == null || resp.StatusCode >= ErrorFromStatusCode) {
				var error = "Request Finished with Error! " +
				(req.Exception != null
					? req.Exception.Message + "\n" + req.Exception.StackTrace
					: resp == null || resp.Message == null
						? "No Exception"
						: resp.Message);
				UnityEngine.Debug.LogError (string.Format ("HTTPRequest failed: {0} {1}", finalUrl, error));
				if (errorCallback != null) {
					errorCallback (error);
				}
			} else {
				if (successCallback != null) {
					successCallback (resp == null
						? string.Empty
						: resp.DataAsText);
				} else {
					if (useAnotherCallback) {
						JSONClass json = null;
						try {
							// A malformed body is caught and treated as null, so it is reported
							// through errorCallback with an empty string instead of throwing
							// inside the callback.
							json = resp == null ? null :JSON.Parse (resp.DataAsText).AsObject;
						} catch (Exception) {
							json = null;
						}
						if (json != null && json ["status"].Value == "success") {
							if (anotherSuccessCallback != null) {
								anotherSuccessCallback (json);
							}
						} else {
							if (errorCallback != null) {
								errorCallback (json == null ? string.Empty : json.ToString ());
							}
						}
					}
				}
			}
		};
	}

    public  void HTTPRequest(string url, JSONClass objGet, JSONClass objPost, Action<string> successCallback, Action<string> errorCallback, 
                                                                                                                bool skipLoginUrl = false)
	{
		var finalUrl = GenerateURLForHTTPGet(url, objGet, skipLoginUrl);
		
			var request = new HTTPRequest(new Uri(finalUrl), GeneratePostGetCallback(finalUrl, successCallback, null, errorCallback, false, "GET"));
		request.Send();
	}

	public void HTTPPostRequest(string url, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback,
                                Action<string> errorCallback)
    {
        // skipLoginUrl is forced to true here, so url must already be a full address; objGet still
        // becomes a query string.
        var finalUrl = GenerateURLForHTTPGet(url, objGet, true);

        var request = new HTTPRequest(new Uri(finalUrl), HTTPMethods.Post,  GeneratePostGetCallback(finalUrl, successCallback, null, errorCallback, false, "POST"));

		if (objPost != null) {
			foreach (var kp in objPost) {
				if (kp.Key == null) {
					continue;
				}
				var value = kp.Value;
				if (value == null) {
					continue;
				}
				// Entries with a null key or value are skipped. With encode set, each value is
				// URL-escaped before being added, e.g. "a&b" becomes "a%26b".
				request.AddField (kp.Key, encode ? WWW.EscapeURL (value.Value) : value.Value);
			}
		}
			
		request.Send();
    }

	public IEnumerator CallService(string endpoint, string method, ObmelorDictionary <string, string> param,
                                   Action<JSONClass> callback, Action<string> errorCallback,
                                   ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME)
	{
		// Base address for the chosen service. GET parameters are appended below, while other
		// methods send them as form fields.
		var url = UrlStart + ConnectionManager.Instance.GetUrl(service) + "/" + endpoint;
		HTTPRequest request = null;
		if (param != null) {
			if (method == "GET") {
				var getString = string.Empty;
				foreach (var kp in param) {
					// Each value is unescaped and then escaped again, so both "a b" and an already
					// escaped "a%20b" end up as "a%20b" rather than being escaped twice.
					getString += kp.Key + "=" + Uri.EscapeDataString (WWW.UnEscapeURL (kp.Value ?? string.Empty)) + "&";
				}
	
				if (param.Count > 0) {
					// Drops the last "&" and prefixes "?", so {x:1,y:2} gives "?x=1&y=2". An empty
					// dictionary leaves the URL without a query.
					getString = "?" + getString.Remove (getString.Length - 1);
				}
				// Values are already escaped at this point, so this only changes spaces in keys.
				getString = getString.Replace (" ", "%20");
			
                url = UrlStart + ConnectionManager.Instance.GetUrl (service) + "/" + endpoint + getString;
				request = new HTTPRequest (new Uri (url), GeneratePostGetCallback (url, null, callback, errorCallback, true, method));
			} else {
				// Any method other than GET or POST is sent as PUT, and the original method name
				// travels in the _method field.
				request = new HTTPRequest (new Uri (url), method == "POST"
                    ? HTTPMethods.Post
                    : HTTPMethods.Put, GeneratePostGetCallback (url, null, callback, errorCallback, true, method));
				request.AddField ("_method", method);
				foreach (var kp in param) {
					request.AddField (kp.Key, kp.Value);
				}
			}
		} else {
			request = new HTTPRequest (new Uri (url), GeneratePostGetCallback (url, null, callback, errorCallback, true, "GET"));
		}
		request.Send ();
		// The request finishes later through its callback; this coroutine ends after one frame
		// without waiting for the reply.
		yield return null;
	}

    private static void PrintJsonError(HTTPRequest req, string json)
    {
        var error = "Request Finished with Error! " + (req.Exception != null
                        ? req.Exception.Message + "\n" + req.Exception.StackTrace
                        : "No Exception");
        UnityEngine.Debug.Log("Not found without extension " + json + "  " + error + " " + req.Uri);
    }

    public  void DownloadJSON(string json, string hash, string configExtension)
	{
		var request = new HTTPRequest(new Uri(string.Format(ConnectionManagerUtils.SecondaryJsonUriFormat, hash)), (req, resp) =>
		{
			// On failure the error is logged and JSONDownloaded still fires, so the caller is
			// notified either way.
			if (req.State == HTTPRequestStates.Error || resp == null)
			{
                PrintJsonError(req, json);

				JSONDownloaded(json);
			}
			else
			{
				var res = resp.DataAsText;
				var obj = JSON.Parse(res);
				// Only a body that parses to a JSON object is saved, with its hash stored in
				// PlayerPrefs under the config name. JSONDownloaded fires whether or not saving
				// happened.
				if (obj != null && obj.AsObject != null)
				{
					PlayerPrefs.SetString(json, hash);
                    ConnectionManagerUtils.SaveJSON(json, res);
				}
				JSONDownloaded(json);
			}
		});
		request.UseAlternateSSL = true;
		request.Send();
	}

    public void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		var url = GetPvPReusltsUrl();
		var request = new HTTPRequest (new Uri (url), HTTPMethods.Post, (req, resp) => {
			// error stays null on success, which OnPvPResultsSent treats as a successful send.
			var error = req.State == HTTPRequestStates.Error || resp == null || resp.StatusCode >= ErrorFromStatusCode
			? "Request Finished with Error! " +
			(req.Exception != null
				? req.Exception.Message + "\n" + req.Exception.StackTrace
				: "No Exception")
			: null;
			OnPvPResultsSent (error,
				resp == null ? string.Empty : resp.DataAsText);
		});
		// Form fields are added onto the request through the wrapper before it is sent.
		SetPvPData (new BestHTTPFromWrapper (request), win, oponent, titans, ranking, ts, enemyLevel);

		Debug.Log (string.Format ("Sending PVP result ... {0} with ranking: {1}", url, ranking));
		request.Send ();
	}

	void IConnectionManagerHelper.SetUserData (string uId, string deviceId, string deviceModel)
	{
		SetUserData (uId, deviceId, deviceModel);
	}
}
