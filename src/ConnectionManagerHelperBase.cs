/*
 * Holds what the two transport helpers share: user identity set through SetUserData, URL building
 * for query strings, filling of a PvP result form, and handling of the reply to it. A helper calls
 * SetPvPData on a form wrapper and posts it to the address from GetPvPReusltsUrl. It then passes
 * the error and body to OnPvPResultsSent, which updates the player's trophies on success.
 */
using System;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionManagerHelperBase
{
    protected const string UrlStart = "https://";
    protected const string PvPResult = "/pvp/result";

    private readonly Func<ConnectionManager.SERVICE, string> GetUrl;
    protected readonly Func<IEnumerator, Coroutine> StartCoroutine;
    protected readonly Action<string> JSONDownloaded;

    /// <summary>
    /// These identity fields stay null until SetUserData runs; SetPvPData sends them as the player,
    /// uuid and device fields.
    /// </summary>
    private string uId;
    private string deviceId;
    private string deviceModel;

    public ConnectionManagerHelperBase(Func<ConnectionManager.SERVICE, string> getUrl, Func<IEnumerator, Coroutine> startCoroutine,
        Action<string> jsonDownloaded)
    {
        GetUrl = getUrl;
        StartCoroutine = startCoroutine;
        JSONDownloaded = jsonDownloaded;
    }

    public void SetUserData(string uId, string deviceId, string deviceModel)
	{
		this.uId = uId;
		this.deviceId = deviceId;
		this.deviceModel = deviceModel;
	}

    protected string GenerateURLForHTTPGet(string url, JSONClass objGet, bool skipLoginUrl = false)
	{
		// Unless skipLoginUrl is set, the URL starts with the scheme plus the LOGIN service host.
		// With it set, the caller's url must already be absolute.
		var finalUrl = (!skipLoginUrl ? (UrlStart + GetUrl(ConnectionManager.SERVICE.LOGIN)) : string.Empty);
		if (!string.IsNullOrEmpty(url))
		{
			finalUrl += url;
		}
		if (objGet != null)
		{
			finalUrl += "?";
			foreach (var kp in objGet)
			{
				// Each pair is appended with a following "&" and values are inserted as they are,
				// so url "/p" with {a:1,b:x} gives the host followed by "/p?a=1&b=x&".
				finalUrl += string.Format("{0}={1}&", kp.Key, kp.Value.Value);
			}
		}
		return finalUrl;
	}

	protected void SetPvPData(IFormWrapper form, bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel)
	{
		var additionalData = new JSONClass();
		additionalData["s"] = new JSONData(ts);
		additionalData["l"] = new JSONData(enemyLevel);
		additionalData["total_power"] = new JSONData(PlayerManager.Instance.player.totalTitanPower);

		// These values come from SetUserData, so it must run before any PvP result is sent.
		form.AddField("player", uId);
		form.AddField("uuid", deviceId);
		form.AddField("device", deviceModel);
		form.AddField("platform", "android");
		form.AddField("release", Constants.Release);
		form.AddField("defender", oponent);
		form.AddField("result", win ? "win" : "lose");
		if (!string.IsNullOrEmpty(ranking))
		{
			form.AddField("ranking", ranking);
		}
		form.AddField("data", additionalData.ToString());

		var objArray = new JSONArray();
		foreach (var kvp in titans)
		{
			var titan = kvp.GetComponent<ObjectID>().titanClass;
			var jobArr = new JSONClass();
			jobArr["id"] = titan.uid;
			jobArr["class"] = titan.titanClass.ToString().ToLower();
			jobArr["pilot"] = titan.pilot.name;
			jobArr["medals"] = new JSONData(titan.pilot.medals);
			// Power is recalculated before withPilotPower is read, so the sent value reflects the
			// titan's current state.
			titan.CalculatePower();
			jobArr["power"] = new JSONData(titan.withPilotPower);
			objArray.Add(jobArr);
		}
		form.AddField("titans", objArray.ToString());
	}

    protected string GetPvPReusltsUrl()
    {
        return UrlStart + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + PvPResult;
    }

    protected void OnPvPResultsSent(string error, string text)
	{
		if (!string.IsNullOrEmpty(error))
		{
            Debug.Log("Sending PVP result: " + error);
        }
		else
		{
			Debug.Log("Send player state sent" + text);

			var json = JSON.Parse(text).AsObject;
			// Only a reply with status "success" updates trophies, taken from data.trophies.global
			// and saved at once. Any other reply is only logged.
			if (json != null && json["status"].Value == "success")
			{
                PlayerManager.Instance.player.trophies = json["data"].AsObject["trophies"].AsObject["global"].AsInt;
                PlayerManager.Instance.player.SaveData();
			}
		}
	}
}
