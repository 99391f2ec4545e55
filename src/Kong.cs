/*
 * Configures and starts the Kongregate SDK with Swrve, Adjust and Crashlytics settings when the
 * component is enabled, then routes its event bundles to the account manager. Pause and resume are
 * forwarded to the SDK, shared analytics properties come from a registered callback, and a static
 * timestamp lets GetNextTime report elapsed milliseconds between calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Kongregate;

public class Kong : MonoBehaviour {
	private long userId;
	public string username;
	private bool mHasKongPlus;
	private bool isGuest;
	private string mAuthToken;

	/// <summary>
	/// Shared by all instances; seeded in OnEnable and replaced on every GetNextTime call.
	/// </summary>
	public static double lastTs = 0.0;

	#region Custom Setup
	void SetSwrve()
	{
		KongregateAPI.Settings.SwrveAppId = 0;
		KongregateAPI.Settings.SwrveApiKey = "YOUR_SWRVE_API_KEY";
	}

	void SetAdjust()
	{
		KongregateAPI.Settings.AdjustAppToken = "YOUR_ADJUST_APP_TOKEN";

		var adjustMap = new Dictionary<string, object> { 
			{"sale", "YOUR_ADJUST_SALE_TOKEN"}, 
			{"session", "YOUR_ADJUST_SESSION_TOKEN"}, 
			{"install", "YOUR_ADJUST_INSTALL_TOKEN"} 
		};
		KongregateAPI.Settings.AdjustEventTokenMap = adjustMap;
		KongregateAPI.Settings.AdjustEnvironment = "production";
	}
	#endregion
		
	/// <summary>
	/// Swrve and Adjust settings are filled before Initialize; SetCommonProps must follow
	/// Initialize because it fetches the API through GetAPI.
	/// </summary>
	void OnEnable () {
		SetSwrve();
		SetAdjust();

		var swrveParams = new Dictionary<string, object> { {"swrve.pushEnabled", false} };
		KongregateAPI.Settings.SwrveConfig = swrveParams;
		Debug.LogFormat("<color=green>Initialize</color>");
		KongregateAPI kongAPI = KongregateAPI.Initialize (0, "YOUR_KONGREGATE_API_KEY", KongregateAPI.Settings.SwrveConfig);
		SetCommonProps ();
		kongAPI.SetEventBundleListener(gameObject, (string eventName, string eventJSON) =>
			{
				string s = "Kongregate API Event Bundle name: [" + eventName + "] params: [" + eventJSON + "]";
				Debug.LogFormat("<color=green>{0}</color>", s);

				HandleKongregateEvent(eventName);
			});

		// Logging settings for Crashlytics
		KongregateAPI.Settings.CrashlyticsLogging = true;
		KongregateAPI.Settings.CrashlyticsUserKeys = true;

		kongAPI.Mobile.ButtonSetNativeRendering(false);
		lastTs = Utils.GetTimestampDouble ();
	}

	/// <summary>
	/// True means the app is going to the background, so the SDK pauses; false resumes it.
	/// </summary>
	void OnApplicationPause(bool pausing)
	{
		KongregateAPI kongAPI = KongregateAPI.GetAPI ();
		if (pausing) {
			kongAPI.OnPause ();
		} else {
			kongAPI.OnResume ();
		}
	}

	void HandleKongregateEvent(string eventName)
	{
		KongregateAPI kongAPI = KongregateAPI.GetAPI();

		// Login, user change and token change all trigger the same KongLogged call; any other
		// event name is ignored.
		if ("KONG_API_EVENT_LOGIN_COMPLETE".Equals(eventName))
		{
			AccountsManager.Instance.KongLogged ();
		} 
		else if ("KONG_API_EVENT_USER_CHANGED".Equals(eventName))
		{
			AccountsManager.Instance.KongLogged ();
		} 
		else if ("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED".Equals(eventName))
		{
			AccountsManager.Instance.KongLogged ();
		}
	}
	
	public void SetCommonProps()
	{
		// The level is read once here and captured, defaulting to 1, while the user id is read
		// each time the callback runs.
		int playerLevel = PlayerPrefs.GetInt("player_level", 1);

		KongregateAPI.GetAPI().Analytics.SetCommonPropsCallback(() => new Dictionary<string, object>
				       {
						{"player_level", playerLevel },
						{"server_player_id", ConnectionManager.userID}
					    }
			);
	}

	public static double GetNextTime()
	{
		// Milliseconds since the Unix epoch in UTC; with lastTs 1000 and date 1750, the method
		// returns 750 and stores 1750.
		double date = (System.DateTime.Now.ToUniversalTime()- new System.DateTime(1970,1,1)).TotalMilliseconds;
		double res = (date) - lastTs;
		lastTs = date;
		return res;
	}
}
