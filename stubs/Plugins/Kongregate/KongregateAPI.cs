// Stand-in for the Kongregate SDK (sign-in and analytics service): no user, no events sent
using System;
using System.Collections.Generic;
using UnityEngine;

public class KongregateAPI
{
	public static class Settings
	{
		public static int SwrveAppId;
		public static string SwrveApiKey;
		public static Dictionary<string, object> SwrveConfig;
		public static string AdjustAppToken;
		public static Dictionary<string, object> AdjustEventTokenMap;
		public static string AdjustEnvironment;
		public static bool CrashlyticsLogging;
		public static bool CrashlyticsUserKeys;
	}
	public class MobileServices
	{
		public void ButtonSetNativeRendering(bool nativeRendering) { }
		public void OpenKongregateWindow() { }
	}
	public class AnalyticsServices
	{
		/// <summary>
		/// Never calls the callback; the SDK reads common properties through it for each event.
		/// </summary>
		public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback) { }
		public void AddEvent(string name, IDictionary<string, object> properties) { }
		public void StartPurchase(string productId, int quantity, IDictionary<string, object> properties) { }
		public void FinishPurchase(string resultCode, string transactionId, IDictionary<string, object> properties) { }
	}
	public class UserServices
	{
		public long GetUserId() { return 0; }
	}
	private static readonly KongregateAPI _api = new KongregateAPI();
	public MobileServices Mobile { get; private set; }
	public AnalyticsServices Analytics { get; private set; }
	public UserServices Services { get; private set; }
	private KongregateAPI()
	{
		Mobile = new MobileServices();
		Analytics = new AnalyticsServices();
		Services = new UserServices();
	}
	public static KongregateAPI Initialize(long gameId, string apiKey, Dictionary<string, object> config) { return _api; }
	public static KongregateAPI GetAPI() { return _api; }
	/// <summary>
	/// Never calls the listener; the SDK sends its events through it.
	/// </summary>
	public void SetEventBundleListener(GameObject gameObject, Action<string, string> listener) { }
	public void OnPause() { }
	public void OnResume() { }
}
namespace Kongregate { internal class NamespaceMarker { } }
