// Stand-in for the AppsFlyer plug-in (analytics service): tracks nothing
using System.Collections.Generic;

public class AppsFlyer
{
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
