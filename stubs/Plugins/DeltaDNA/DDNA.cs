// Stand-in for the DeltaDNA SDK (analytics service): records nothing
namespace DeltaDNA
{
	public class DDNA : Singleton<DDNA>
	{
		public class SdkSettings
		{
			public bool OnInitSendGameStartedEvent { get; set; }
		}
		public SdkSettings Settings { get; private set; }
		public string ClientVersion { get; set; }
		public DDNA() { Settings = new SdkSettings(); }
		/// <summary>
		/// Starts nothing; the real SDK opens a session here.
		/// </summary>
		public void StartSDK(string envKey, string collectURL, string engageURL) { }
		public void RecordEvent(GameEvent gameEvent) { }
		public void SetGameStartedEvent() { }
	}
}
