/*
 * Hears a BestHTTP WebSocket's open, close, message, unhandled message and error events; each
 * handler returns a bool.
 */
using System;
using BestHTTP.WebSocket;

public interface IRemoteDataSubscriber
{
	bool OnOpen(WebSocket ws);
	bool OnClosed(WebSocket ws, ushort code, string message);
	bool OnMessage(WebSocket ws, string message);
	bool OnMessageNotHandled(WebSocket ws, string message);
	bool OnError(WebSocket ws, Exception ex);
}
