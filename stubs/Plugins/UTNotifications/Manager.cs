// Stand-in for the UTNotifications plug-in (notification service): keeps the local notifications it is given (id -> text) and registers at once with a made-up id
namespace UTNotifications
{
	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		private static readonly Manager _instance = new Manager();
		public static Manager Instance { get { return _instance; } }
		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public readonly System.Collections.Generic.Dictionary<int, string> Scheduled = new System.Collections.Generic.Dictionary<int, string>();
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			if (OnSendRegistrationId != null) OnSendRegistrationId("StandIn", System.Guid.NewGuid().ToString("N"));
			return true;
		}
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id) { Scheduled[id] = text; }
		public void PostLocalNotification(string title, string text, int id) { Scheduled[id] = text; }
		public void CancelAllNotifications() { Scheduled.Clear(); }
	}
}
