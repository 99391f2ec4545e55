// Stand-in for UnityEngine.Analytics (Unity Analytics service): records nothing and answers Ok.
using System.Collections.Generic;
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
		public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }
	}
}
