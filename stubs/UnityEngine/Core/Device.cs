// Stand-ins for UnityEngine.Screen, Input (no touches, no keys), SystemInfo, QualitySettings, Handheld and Profiler.
using System;
using System.IO;
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1920 by 1080 here, while Unity reports the actual screen or
		/// window resolution.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
	public enum KeyCode { Return = 13, A = 97, D = 100, E = 101, K = 107, Q = 113, R = 114, S = 115, W = 119, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
	public static class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}
	public static class SystemInfo
	{
		static string _id, _idFile;
		// A stable id, made once and kept in the data folder (each data folder is another device).
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (_idFile == file) return _id;
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				_idFile = file;
				return _id = File.ReadAllText(file).Trim();
			}
		}
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		/// <summary>
		/// Both arguments are ignored here, while Unity switches to the given quality level.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
	public static class Handheld
	{
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static uint GetMonoHeapSize() { return (uint)GC.GetGCMemoryInfo().HeapSizeBytes; }
		public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetTotalReservedMemory() { return (uint)GC.GetGCMemoryInfo().TotalCommittedBytes; }
		public static uint GetTotalUnusedReservedMemory() { return GetTotalReservedMemory() - Math.Min(GetTotalReservedMemory(), GetTotalAllocatedMemory()); }
		/// <summary>
		/// This is always 0 in this stub, while Unity estimates the object's memory use in bytes.
		/// </summary>
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}
}
