/*
 * Handles server messages by channel, type and data, and the socket's opening.
 */
using BestHTTP.WebSocket;
using SimpleJSON;

public interface IServerNotificationHandler
{
	bool OnMessage(JSONClass obj, string channel, string type, string data);
	void OnOpen(WebSocket ws);
}
