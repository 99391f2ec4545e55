// Stand-in for the UTNotifications plug-in (notification service): schedules nothing, sends no registration id
namespace UTNotifications
{
	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		private static readonly Manager _instance = new Manager();
		public static Manager Instance { get { return _instance; } }
		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) { return false; }
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id) { }
		public void PostLocalNotification(string title, string text, int id) { }
		public void CancelAllNotifications() { }
	}
}
