// The tests' one boot helper: the server stand-in in-process on a free loopback port, and the start's own boot code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	private static WebApplication _server;

	public static string Root
	{
		get
		{
			DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) dir = dir.Parent;
			return dir.FullName;
		}
	}

	public static GameServer.ServerState Server
	{
		get { return GameServer.Server.State; }
	}

	// A fresh data folder (PlayerPrefs, cmds.txt) for a new player.
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Runs the first scene through log-in, config, player and the load of the scene that the game picks.
	public static ConnectionManager Boot(string dataFolder)
	{
		if (_server == null)
		{
			_server = GameServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0" }, Path.Combine(Root, "data"));
			_server.StartAsync().Wait();
			Environment.SetEnvironmentVariable("GAME_SERVER", _server.Urls.First());
		}
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			UnityEngine.Object.Destroy(go);
		}
		SceneManager.LoadScene(0);
		EngineLoop.RunFrame();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
		ConnectionManager connection = Host.Boot.FirstScene();
		Run(() => Scene == "MainMenuScene" || Scene == "BattleEditor");
		return connection;
	}

	// A player past the first tutorial, in the main menu: the tutorial's end sends init_state, the next start logs in.
	public static string BootPastTutorial()
	{
		string data = NewDataFolder();
		Boot(data);
		CommandManager.Instance.SendInitStateCommand();
		GameServer.PlayerRecord player = Server.Find(ConnectionManager.userID);
		Run(() => player.Commands.Any(c => (string)c["cmd"] == "init_state"));
		Boot(data);
		Xunit.Assert.Equal("MainMenuScene", Scene);
		return data;
	}

	public static GameServer.PlayerRecord ServerPlayer
	{
		get { return Server.Find(ConnectionManager.userID); }
	}

	public static string Scene
	{
		get { return SceneManager.GetActiveScene().name; }
	}

	// Runs frames until the condition holds; fails the test after about thirty seconds.
	public static void Run(Func<bool> done)
	{
		Xunit.Assert.True(EngineLoop.RunUntil(done, 6000), "the frames ran out before the condition held");
	}

	// A screen component as the scene holds it: each public field naming an object gets one of its own (children filled to depth); active unless it starts closed.
	public static T Make<T>(int depth = 1, Action<T> set = null, bool active = true) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		T component = go.GetComponent<T>() ?? go.AddComponent<T>();
		Fill(component, depth);
		if (set != null) set(component);
		go.SetActive(active);
		return component;
	}

	public static void Fill(Component component, int depth)
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			if (field.GetValue(component) as UnityEngine.Object != null || type.IsAbstract || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) continue;
			GameObject child = new GameObject(field.Name);
			child.transform.SetParent(component.transform);
			RectTransform rect = child.AddComponent<RectTransform>();
			Component value = type == typeof(GameObject) ? null : type == typeof(Transform) || type == typeof(RectTransform) ? rect : child.AddComponent(type);
			if (value != null && depth > 0) Fill(value, depth - 1);
			field.SetValue(component, value == null ? (object)child : value);
		}
	}
}
