using System;

// Server time: the last timestamp the server sent, advanced by the local clock since then.
public static class CustomTime
{
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	private static double _offset;

	public static double serverTime
	{
		get { return GetTimestampDouble(); }
		set { _offset = value - LocalTimestamp(); }
	}

	private static double LocalTimestamp()
	{
		return (DateTime.UtcNow - Epoch).TotalSeconds;
	}

	public static double GetTimestampDouble()
	{
		return LocalTimestamp() + _offset;
	}

	public static int GetTimestamp()
	{
		return (int)GetTimestampDouble();
	}

	public static string GetFormatedTimestamp(int ts)
	{
		return Epoch.AddSeconds(ts).ToLocalTime().ToString("dd/MM/yyyy HH:mm");
	}
}
