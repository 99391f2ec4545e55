// The start: does Unity's part for the first scene (its objects, made with the project's own classes) and no more.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the first scene's objects in code. FirstScene is the only public member; the private
	/// methods make single panels, rooms and the prefab holder for it.
	/// </summary>
	public static class Boot
	{
		// Builds the first scene's objects as the scene holds them: each object is set up while inactive,
		// as a loaded scene's serialized fields are set before Awake, then activated.
		public static ConnectionManager FirstScene()
		{
			// The holder comes first because the chat line template and the tutorial's arrow grid
			// are parented under it below.
			GameObject prefabs = Prefabs();
			// Made inactive before any component is added. Unity then waits to run Awake on these
			// components until the object is activated at the end, after all their fields are
			// filled.
			GameObject managers = new GameObject("Managers");
			managers.SetActive(false);
			managers.AddComponent<ApplicationPauseManager>();
			managers.AddComponent<CommandManager>();
			managers.AddComponent<MegaManager>();
			managers.AddComponent<CalvenoAnalytics>();
			managers.AddComponent<PVPCommunicationManager>();
			managers.AddComponent<SharedImagesManagerEx>();
			GameObject chatRoot = new GameObject("Chat");
			// The chat root starts inactive too, so the chat components below wait for their
			// fields in the same way.
			chatRoot.SetActive(false);
			// A panel made under an inactive parent is inactive in the hierarchy, so its
			// components wait as well.
			ChatController chat = Panel("ChatController", chatRoot).AddComponent<ChatController>();
			chat.chatWindow = Panel("ChatWindow", chat.gameObject);
			// One chat line template is shared by the global room and the alliance room.
			GameObject chatLine = ChatLine(prefabs);
			chat.globalRoom = Room("GlobalRoom", chat.chatWindow, chatLine);
			chat.allianceRoom = Room("AllianceRoom", chat.chatWindow, chatLine);
			chat.allianceToggle = Panel("AllianceToggle", chat.chatWindow).AddComponent<Toggle>();
			chat.unreadObj = Panel("Unread", chat.gameObject);
			chat.lblUnread = Panel("UnreadLabel", chat.unreadObj).AddComponent<Text>();
			// ChatManager goes on the chat root itself and is given the controller that was just
			// filled.
			ChatManager chatManager = chatRoot.AddComponent<ChatManager>();
			chatManager.chatController = chat;
			chatManager.allPanel = Panel("AllPanel", chatRoot);
			chatManager.chatPanel = Panel("ChatPanel", chatManager.allPanel);
			chatManager.messagesController = Panel("MessagesController", chatManager.allPanel).AddComponent<MessagesController>();
			GoalsManager goals = managers.AddComponent<GoalsManager>();
			goals.blocker = Panel("GoalsBlocker", managers);
			TutorialManager tutorial = managers.AddComponent<TutorialManager>();
			tutorial.blocker = Panel("TutBlocker", managers);
			tutorial.finger = Panel("Finger", managers);
			tutorial.arrowGridPrefab = Panel("ArrowGrid", prefabs);
			// Gives the blocker's child a RectTransform, a Button and a ButtonThroughControl, all
			// on the same object.
			Panel("Button", tutorial.blocker).AddComponent<RectTransform>().gameObject.AddComponent<Button>().gameObject.AddComponent<ButtonThroughControl>();
			tutorial.arrowControl = Panel("Arrow", managers).AddComponent<ArrowControl>();
			tutorial.pilotPopupControl = Panel("PilotPopup", managers).AddComponent<PilotPopupControl>();
			tutorial.pilotPopupLowControl = Panel("PilotPopupLow", managers).AddComponent<PilotPopupControl>();
			PilotPopupNewsControl news = tutorial.pilotPopupNewsControl = Panel("PilotPopupNews", managers).AddComponent<PilotPopupNewsControl>();
			news.pilotFace = Panel("PilotFace", news.gameObject).AddComponent<Image>();
			news.title = Panel("Title", news.gameObject).AddComponent<Text>();
			news.description = Panel("Description", news.gameObject).AddComponent<Text>();
			// Each of the four popups is turned off itself, so it stays hidden when the managers
			// object is activated.
			foreach (Component popup in new Component[] { tutorial.arrowControl, tutorial.pilotPopupControl, tutorial.pilotPopupLowControl, news })
				popup.gameObject.SetActive(false);

			GameObject canvas = new GameObject("LoadingCanvas");
			canvas.SetActive(false);
			UILoadingPanelText loadingText = canvas.AddComponent<UILoadingPanelText>();
			loadingText.panel = Panel("LoadingPanel", canvas);
			loadingText.text = Panel("LoadingText", canvas).AddComponent<Text>();

			// Added after the other managers and given panels that sit under the loading canvas.
			ConnectionManager connection = managers.AddComponent<ConnectionManager>();
			connection.loadingBar = Panel("LoadingBar", canvas).AddComponent<Slider>();
			connection.loadingPanelForTutorial = Panel("LoadingPanelForTutorial", canvas);
			connection.errorPanel = Panel("ErrorPanel", canvas);
			connection.commandErrorPanel = Panel("CommandErrorPanel", canvas);
			connection.yesNoPanel = Panel("YesNoPanel", canvas);

			// The canvas is a root object, so it can be kept across scene loads; the managers and
			// chat roots are not marked here.
			Object.DontDestroyOnLoad(canvas);
			// Activation order sets the order of Awake: canvas components first, then chat, then
			// managers, so the canvas is awake before ConnectionManager wakes.
			canvas.SetActive(true);
			chatRoot.SetActive(true);
			managers.SetActive(true);
			return connection;
		}

		/// <summary>
		/// Builds a room panel with a scroll view and a lines root inside it, and gives the room
		/// the shared line template.
		/// </summary>
		private static RoomChatPanel Room(string name, GameObject parent, GameObject chatLine)
		{
			RoomChatPanel room = Panel(name, parent).AddComponent<RoomChatPanel>();
			room.scrollRect = Panel("Scroll", room.gameObject).AddComponent<ScrollRect>();
			room.rootLines = Panel("Lines", room.scrollRect.gameObject);
			room.ChatLinePrefab = chatLine;
			return room;
		}

		// The prefabs that the scene's fields hold (missing art, blank placeholders: the tutorial's grid arrow, the chat line),
		// under an inactive holder kept across scenes, out of the scene as a prefab asset is.
		private static GameObject Prefabs()
		{
			GameObject prefabs = new GameObject("Prefabs");
			// Held inactive so the templates' own components never wake or update while they sit
			// here.
			prefabs.SetActive(false);
			Object.DontDestroyOnLoad(prefabs);
			return prefabs;
		}

		// The chat line prefab: a blank placeholder with the parts that ChatLine and its icon set.
		private static GameObject ChatLine(GameObject prefabs)
		{
			// Fills every field that ChatLine and its player icon use; the icon's Button sits on
			// the icon object itself.
			ChatLine line = Panel("ChatLine", prefabs).AddComponent<ChatLine>();
			line.lblName = Panel("Name", line.gameObject).AddComponent<Text>();
			line.lblMessage = Panel("Message", line.gameObject).AddComponent<Text>();
			line.lblTime = Panel("Time", line.gameObject).AddComponent<Text>();
			line.playerIcon = Panel("PlayerIcon", line.gameObject).AddComponent<PlayerIconChat>();
			line.playerIcon.loadingObj = Panel("Loading", line.playerIcon.gameObject);
			line.playerIcon.imgPlayerIcon = Panel("Icon", line.playerIcon.gameObject).AddComponent<Image>();
			line.playerIcon.btn = line.playerIcon.gameObject.AddComponent<Button>();
			return line.gameObject;
		}

		/// <summary>
		/// Makes an empty named object under the given parent; nothing else is set on it.
		/// </summary>
		private static GameObject Panel(string name, GameObject parent)
		{
			GameObject panel = new GameObject(name);
			panel.transform.SetParent(parent.transform);
			return panel;
		}
	}
}
