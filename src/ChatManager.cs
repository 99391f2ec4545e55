/*
 * Keeps chat history for each room in memory, capped at 100 messages per room, and sends chat
 * commands to the server as JSON over the commands websocket. A history reply goes through
 * LogReceived, which resets the room's queue and replays each entry through OnMessageReceived, the
 * same path that live messages take and the point where muted players are skipped. SendChat
 * enforces a flood limit using the timestamps of the last three sends, and local notices join the
 * history through AddMessage. The instance persists across scenes, closes chat when the app goes
 * to background, and shows or hides the chat by scene and tutorial state.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ChatMessage
{
    public string sender;
    public string message;
    public int ts;
    public int playerId;
    public int playerIconId;

    /// <summary>
    /// Leaves every field at its default when the object is null; the sender name is URL-unescaped,
    /// but the message text is stored unchanged.
    /// </summary>
    public ChatMessage(JSONClass objMessage)
    {
        if(objMessage != null && objMessage.AsObject != null)
        {
            message = objMessage.AsObject["msg"].Value;
            ts = objMessage.AsObject["ts"].AsInt;
            playerId = objMessage.AsObject["player"].AsInt;
            playerIconId = objMessage.AsObject["icon"].AsInt;
            sender = WWW.UnEscapeURL(objMessage.AsObject["name"].Value);
        }
    }

    /// <summary>
    /// Builds a local notice with an empty sender and player id 0; playerIconId keeps its default
    /// of 0.
    /// </summary>
    public ChatMessage(string aMessage, int aTs)
    {
        sender = string.Empty;
        message = aMessage;
        ts = aTs;
        playerId = 0;
    }
}

public class ChatManager : MonoBehaviour, IForegroundController
{
    private static ChatManager _instance;
    private string selectedChannelName;
    private int selectedChannelIndex;
    private string roomChannel;
    public string ChatAppId;
    public ChatController chatController;
    public string UserName { get; set; }
    private int lastRetryConnection;
    private string faction;
    public bool initialized;

    public GameObject allPanel;
    public GameObject chatPanel;
    public MessagesController messagesController;

    public static string globalRoomName = "global";
    
    /// <summary>
    /// Maps room name to message queue, oldest message first.
    /// </summary>
    public ObmelorDictionary<string, System.Collections.Generic.Queue<ChatMessage>> messages = new ObmelorDictionary<string, System.Collections.Generic.Queue<ChatMessage>>();
    public List<int> mutedIds = new List<int>();
    public List<int> reportedIds = new List<int>();
    private string chatName;
    private string inputLine = string.Empty;
    private string userIdInput = string.Empty;
    /// <summary>
    /// Holds the timestamps of the most recent accepted sends, at most three, oldest first; the
    /// flood check in SendChat reads them.
    /// </summary>
    private Queue<int> queueTs = new Queue<int>();

    //################################################################################

    public static ChatManager Instance
    {
        get { return _instance; }
    }

    void OnDestroy()
    {
		allPanel = null;
        chatPanel = null;
        messagesController = null;
		chatController = null;
        CleanUpUtils.CleanUp(ref messages);
        if(_instance == this)
            _instance = null;
    }

    // Use this for initialization
    void Start ()
    {
        // Instance is set in Start, not Awake, so it stays null until Start runs.
        _instance = this;
        DontDestroyOnLoad(gameObject);

        // ApplicationPauseManager.Instance must already be set here, otherwise this line throws.
        ApplicationPauseManager.Instance.Register(this);
    }
    
    /// <summary>
    /// Show calls this each time chat opens, and it clears the mute and report lists, so mutes last
    /// only until the chat is next shown.
    /// </summary>
    public void Init()
    {
        string channel = PlayerManager.Instance.player.playerAllianceName;
        chatName = channel;
        chatController.Init();
        messagesController.gameObject.SetActive(false);
        initialized = true;
        mutedIds.Clear();
        reportedIds.Clear();
    }

    /// <summary>
    /// Records the id and sends the report with the id as parameter "p", then shows the
    /// confirmation popup without waiting for the request; a repeated id is added again.
    /// </summary>
    public void AddReported(int id)
    {
        reportedIds.Add(id);
        ObmelorDictionary<string, string> param = new ObmelorDictionary<string, string>();
        param["p"] = id.ToString();
        StartCoroutine(ConnectionManager.Instance.CallService("player/report", "GET", param, null, null, ConnectionManager.SERVICE.GAME));
        LocalizationManager lm = LocalizationManager.Instance;

        PopupManager.Instance.ShowAlertPopup(lm.GetText("tid_chat_reported_title"), lm.GetText("tid_chat_reported_desc"), null);
        
    }
    /// <summary>
    /// Muting only filters messages that arrive later through OnMessageReceived; messages already
    /// queued stay, and duplicate ids are not checked.
    /// </summary>
    public void AddMuted(int id)
    {
        mutedIds.Add(id);
    }

    public void LogReceived(JSONClass obj)
    {
        JSONArray arrMessages = obj["msgs"].AsArray;
        string room = obj["room"].Value;
        // The first log for a room creates its queue; a repeated log empties the existing queue
        // and refreshes the view before refilling it.
        if (!messages.ContainsKey(room))
        {
            messages.Add(room, new Queue<ChatMessage>());
        }
        else
        {
            messages[room].Clear();
            chatController.Refresh(room);
        }
        foreach (JSONNode message in arrMessages)
        {
            OnMessageReceived(room, message.AsObject);
        }

        // Replayed history counts as already read, so the room's unread count is reset once after
        // the loop.
        chatController.ResetUnreadMessages(room);
    }

    public void OnMessageReceived(string channel, JSONClass obj)
    {
        if(!messages.ContainsKey(channel))
        {
            messages.Add(channel, new Queue<ChatMessage>());
        }        
        // The mute check runs after the queue is created, so a muted sender's message can still
        // leave an empty room entry.
        int id = obj.AsObject["player"].AsInt;
        if(mutedIds.Contains(id))
            return;
        messages[channel].Enqueue(new ChatMessage(obj));
        // Enforces the cap: the 101st enqueue drops the oldest message and leaves 100.
        if(messages[channel].Count > 100)
            messages[channel].Dequeue();        
        chatController.AddMessage(channel);
        chatController.Refresh(channel);
    }

    public void AddMessage(string channel, ChatMessage message)
    {
        if (!messages.ContainsKey(channel))
        {
            messages.Add(channel, new Queue<ChatMessage>());
        }
        messages[channel].Enqueue(message);
        if (messages[channel].Count > 100)
            messages[channel].Dequeue();        
        chatController.AddMessage(channel);
        chatController.Refresh(channel);
    }

    public void SendChat(string roomName, string s)
    {
        int ts = Utils.GetTimestamp();
        // With three sends recorded, a new send is refused if it falls within 5 of the oldest one;
        // for example, sends at 10, 11 and 12 followed by one at 14 give 14 - 10 = 4, so a local
        // flooder notice is shown instead.
        if(queueTs.Count >=3 && ts - queueTs.Peek() < 5)
        {
            ChatMessage msg = new ChatMessage(LocalizationManager.Instance.GetText("tid_chat_flooder"), ts);                
            Instance.AddMessage(roomName, msg);                
            // A refused send is not recorded, so sending works again once the oldest recorded send
            // is at least 5 old.
            return;
        }
        JSONClass obj = new JSONClass();
        // The envelope carries channel "chat", the room name as type, and the text under data.msg.
        obj["channel"] = "chat";
        obj["type"] = roomName;
        JSONClass data = new JSONClass();
        data["msg"] = s;
        obj["data"] = data;
        WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), obj.ToString());

        // Keeping at most three timestamps means Peek always returns the third most recent
        // accepted send.
        if(queueTs.Count==3)
            queueTs.Dequeue();

        queueTs.Enqueue(ts);
    }

    public void GetLog(string channel)
    {
        // Asks the server for a room's history with type "log" and the room name under data.room.
        JSONClass obj = new JSONClass();
        obj["channel"] = "chat";
        obj["type"] = "log";
        JSONClass data = new JSONClass();
        data["room"] = channel;
        obj["data"] = data;
        WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), obj.ToString());
    }

    public void Show()
    {
        // Chat opens only in MainMenuScene when no main or mini tutorial is active; otherwise the
        // call does nothing.
        if(!TutorialManager.instance.active && TutorialManager.instance.activeMiniTutorial == 0 && Application.loadedLevelName == "MainMenuScene")
        {
            Init();
            allPanel.SetActive(true);
            messagesController.gameObject.SetActive(false);
            chatPanel.SetActive(true);
        }
    }

    public void MessagesPressed()
    {
        chatPanel.SetActive(false);
        messagesController.gameObject.SetActive(true);
        messagesController.Init(true);
    }

    public void CloseMessagesPressed()
    {
        chatPanel.SetActive(true);
        messagesController.gameObject.SetActive(false);
    }

    public void Hide()
    {
        chatPanel.SetActive(true);
        messagesController.gameObject.SetActive(false);
        allPanel.SetActive(false);
    }

	public void OnRecivedAllianceData()
	{
        // faction is set to "alliance" when the player has an alliance name, and to null
        // otherwise.
        faction = string.IsNullOrEmpty(PlayerManager.Instance.player.allianceName) ? null : "alliance";
        chatController.SetFactionData();
	}

	public void OnConnected()
	{
		chatController.Init();
        // After each connection, history for both the global and the alliance rooms is requested
        // again.
        ChatManager.Instance.GetLog("global");
        ChatManager.Instance.GetLog("alliance");
	}
    
    public void OnForeground()
    {
    }

    public void OnBackground()
    {
        // Going to background closes an open chat through the same path as pressing the main
        // button.
        if (chatController.opened)
            chatController.MainPressed();
    }
    private void OnLevelWasLoaded(int level)
    {
		// Outside MainMenuScene, or while a battle tutorial is active, the chat controller is
		// hidden and marked as closed.
		if (Application.loadedLevelName == "MainMenuScene")
        {
            if (TutorialManager.instance.activeBattleTutorial == 0)
            {
                chatController.gameObject.SetActive(true);
            }
            else
            {
                chatController.opened = false;
                chatController.gameObject.SetActive(false);
            }
		}
		else 
        {
            chatController.opened = false;
            chatController.gameObject.SetActive(false);
		}
	}

}
