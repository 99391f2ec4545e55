// Stand-in for UnityEngine.SceneManagement.SceneManager: no scene is written, so a load destroys every root object not kept by DontDestroyOnLoad and loads nothing else.
using System.Collections.Generic;
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string _name;
		internal int _buildIndex;
		public string name { get { return _name ?? ""; } }
		public int buildIndex { get { return _buildIndex; } }
	}
	public static class SceneManager
	{
		static readonly List<string> _names = new List<string> { "" };
		static Scene _active;
		static Scene? _pending;
		static AsyncOperation _pendingOp;
		public static Scene GetActiveScene() { return _active; }
		static Scene Named(string name)
		{
			if (!_names.Contains(name)) _names.Add(name);
			return new Scene { _name = name, _buildIndex = _names.IndexOf(name) };
		}
		static Scene Indexed(int index) { return new Scene { _name = index < _names.Count ? _names[index] : "", _buildIndex = index }; }
		public static void LoadScene(string sceneName) { Queue(Named(sceneName)); }
		public static void LoadScene(int sceneBuildIndex) { Queue(Indexed(sceneBuildIndex)); }
		internal static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(Named(sceneName)); }
		static AsyncOperation Queue(Scene s)
		{
			_pending = s;
			_pendingOp = new AsyncOperation();
			return _pendingOp;
		}
		// Run by StandIn.EngineLoop at the end of the frame in which the load was asked for.
		internal static void ProcessPendingLoad()
		{
			if (_pending == null) return;
			Scene s = _pending.Value;
			AsyncOperation op = _pendingOp;
			_pending = null;
			StandIn.Lifecycle.UnloadScene();
			_active = s;
			Time.LevelLoaded();
			foreach (MonoBehaviour mb in StandIn.Lifecycle.Behaviours.ToArray())
				if (mb.isActiveAndEnabled) StandIn.Messages.Run(mb, "OnLevelWasLoaded", s.buildIndex);
			op.Complete();
		}
	}
}
