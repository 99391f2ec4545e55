// The start: does Unity's part for the first scene (its objects, made with the project's own classes) and no more.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Boot
	{
		// Builds the first scene's objects as the scene holds them: each object is set up while inactive,
		// as a loaded scene's serialized fields are set before Awake, then activated.
		public static ConnectionManager FirstScene()
		{
			GameObject managers = new GameObject("Managers");
			managers.SetActive(false);
			managers.AddComponent<ApplicationPauseManager>();
			managers.AddComponent<CommandManager>();
			managers.AddComponent<MegaManager>();
			managers.AddComponent<CalvenoAnalytics>();
			managers.AddComponent<PVPCommunicationManager>();
			managers.AddComponent<ChatManager>();
			GoalsManager goals = managers.AddComponent<GoalsManager>();
			goals.blocker = Panel("GoalsBlocker", managers);
			TutorialManager tutorial = managers.AddComponent<TutorialManager>();
			tutorial.blocker = Panel("TutBlocker", managers);
			Panel("Button", tutorial.blocker).AddComponent<RectTransform>().gameObject.AddComponent<Button>();

			GameObject canvas = new GameObject("LoadingCanvas");
			canvas.SetActive(false);
			UILoadingPanelText loadingText = canvas.AddComponent<UILoadingPanelText>();
			loadingText.panel = Panel("LoadingPanel", canvas);
			loadingText.text = Panel("LoadingText", canvas).AddComponent<Text>();

			ConnectionManager connection = managers.AddComponent<ConnectionManager>();
			connection.loadingBar = Panel("LoadingBar", canvas).AddComponent<Slider>();
			connection.loadingPanelForTutorial = Panel("LoadingPanelForTutorial", canvas);
			connection.errorPanel = Panel("ErrorPanel", canvas);
			connection.commandErrorPanel = Panel("CommandErrorPanel", canvas);
			connection.yesNoPanel = Panel("YesNoPanel", canvas);
			connection.defaultJSONS = new TextAsset[0];

			Object.DontDestroyOnLoad(canvas);
			canvas.SetActive(true);
			managers.SetActive(true);
			return connection;
		}

		private static GameObject Panel(string name, GameObject parent)
		{
			GameObject panel = new GameObject(name);
			panel.transform.SetParent(parent.transform);
			return panel;
		}
	}
}
