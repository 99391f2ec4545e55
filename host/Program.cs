// Runs the game's own start-up from the first scene: log in (or register), download the config, build the
// player and load the first scene that the game chooses, then stops. Settings: GAME_SERVER, GAME_DATA_DIR.
using StandIn;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Boot.FirstScene();
			bool loaded = EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenuScene" || SceneManager.GetActiveScene().name == "BattleEditor", 3000);
			EngineLoop.RunFrames(30);
			System.Console.WriteLine(loaded ? "Loaded " + SceneManager.GetActiveScene().name : "The start did not reach a scene");
			return loaded ? 0 : 1;
		}
	}
}
