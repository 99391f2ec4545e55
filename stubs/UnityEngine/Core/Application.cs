// Stand-in for UnityEngine.Application: data folder from GAME_DATA_DIR, the old LoadLevel calls, Android player values.
using System;
using System.IO;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "persistent" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static bool isEditor { get { return false; } }
		public static string bundleIdentifier { get { return identifier; } }
		/// <summary>
		/// Fixed here; Unity returns the id from the player settings.
		/// </summary>
		public static string identifier { get { return "com.example.game"; } }
		public static string version { get { return "1.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only logs; Unity opens the URL in the system browser or app.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL (not opened): " + url); }
		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManager.LoadSceneAsync(levelName); }
	}
}
