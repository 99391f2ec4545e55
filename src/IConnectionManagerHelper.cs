/*
 * Network calls of the connection manager: raw HTTP requests with success and error callbacks,
 * service calls that answer with JSON, JSON config downloads, PvP results and user data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public interface IConnectionManagerHelper
{
	void HTTPRequest(string url, JSONClass objGet, JSONClass objPost, Action<string> successCallback, Action<string> errorCallback, bool skipLoginUrl = false);
	void HTTPPostRequest(string url, JSONClass objGet, JSONClass objPost, bool encode, Action<string> successCallback, Action<string> errorCallback);
	/// <summary>
	/// The returned enumerator does nothing until it is run, for example as a coroutine; the
	/// service defaults to GAME.
	/// </summary>
	IEnumerator CallService(string endpoint, string method, ObmelorDictionary<string, string> param, Action<JSONClass> callback, Action<string> errorCallback, ConnectionManager.SERVICE service = ConnectionManager.SERVICE.GAME);
	void DownloadJSON(string json, string hash, string configExtension);
	void SendPVPResult(bool win, string oponent, List<GameObject> titans, string ranking, int ts, int enemyLevel);
	void SetUserData(string uId, string deviceId, string deviceModel);
}
