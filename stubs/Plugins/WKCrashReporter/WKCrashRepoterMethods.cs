// Stand-in for the bridge to the studio's native crash reporter (an iOS plug-in): the process's memory, no crash logs to send.
public static class WKCrashRepoterMethods
{
	// The memory the application holds, in bytes.
	public static long iOSApplicationRuntimeMemory()
	{
		return System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
	}

	// Only the iOS native reporter writes crash logs: here there are none to send.
	public static void iOSTransferCrashLogs(string url, string dumpKey, string[] additionalFields, int additionalFieldsCount)
	{
	}
}
