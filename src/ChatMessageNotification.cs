/*
 * Hands chat messages from the WebSocket to ChatManager. Global and alliance messages go to
 * OnMessageReceived with their type, log messages go to LogReceived, and opening the socket calls
 * ChatManager.OnConnected.
 */
using SimpleJSON;
using UnityEngine;

using BestHTTP.WebSocket;

public class ChatMessageNotification : BaseServerNotification
{

    #region Constants

    private const string ConfigChannel = "chat";
    private const string TypeGlobalMessage = "global";
	private const string TypeAlliancelMessage = "alliance";
	private const string TypeLog = "log";
    #endregion

    protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
    {
		Debug.Log(channel);
		Debug.Log(obj);
		Debug.Log(type);
		// Both checks need the chat channel, and each match returns true so the notifications
		// handler stops passing the message on.
		if(channel == ConfigChannel)
			if(type == TypeGlobalMessage || type == TypeAlliancelMessage)
        {
			ChatManager.Instance.OnMessageReceived(type,obj["data"].AsObject);
			return true;
        }
		if(channel == ConfigChannel)
		if(type == TypeLog)
		{
			ChatManager.Instance.LogReceived(obj["data"].AsObject);
			return true;
		}
        return false;
    }

    public override void OnOpen(WebSocket ws)
    {
        ChatManager.Instance.OnConnected();
    }
}
