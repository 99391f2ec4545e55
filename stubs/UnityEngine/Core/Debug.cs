// Stand-in for UnityEngine.Debug: writes to the console.
using System;
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(Str(message)); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Str(message)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Str(message)); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
		static string Str(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
