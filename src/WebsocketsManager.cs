/*
 * Keeps a static registry that maps each URI to one socket wrapper, with a single reconnect-data
 * object that all wrappers created after Init share. Init must run first, because most methods
 * read _sockets without a null check. Callers open, subscribe, send and close by URI, and the
 * pause and unpause calls are forwarded to every wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class WebsocketsManager
{
    private static Dictionary<string, WebsocketWrapper> _sockets;
    private static WebsocketReconnectData _reconnectData;

    /// <summary>
    /// An existing registry is kept, but a new reconnect-data object replaces the old one; wrappers
    /// already created keep their reference to the previous object.
    /// </summary>
    public static void Init(Func<IEnumerator, Coroutine> startCoroutine = null, Action<IEnumerator> stopCoroutine = null, bool reconnectIfServerError = false, float timeOut = 0f, int attempts = 0)
    {
        if (_sockets == null)
        {
            _sockets = new Dictionary<string, WebsocketWrapper>();
        }

        _reconnectData = new WebsocketReconnectData(startCoroutine, stopCoroutine, reconnectIfServerError, timeOut, attempts);
    }

    //Do this only FULL shutdown, otherwise WebsocketsManager will have no valid sockets to subscribe to
    public static void CleanUp()
    {
        // Closes every wrapper that still has subscribers or an open socket, then drops the
        // registry, so Init must run again before further use.
        if (_sockets != null)
        {
            foreach (KeyValuePair<string, WebsocketWrapper> kvp in _sockets)
            {
                WebsocketWrapper ws = kvp.Value;
                if (ws != null && !ws.IsFullyClosed())
                {
                    ws.Close(false);
                }
            }

            _sockets.Clear();
            _sockets = null;
        }

        _reconnectData = null;
    }

    /// <summary>
    /// This clears the callbacks on the shared object, so no wrapper built from it can start or
    /// stop reconnect coroutines afterwards.
    /// </summary>
    public static void ResetCallbacks()
    {
        if (_reconnectData != null)
        {
            _reconnectData.StartCoroutine = null;
            _reconnectData.StopCoroutine = null;
        }
    }

    public static void SetReconnectData(bool reconnectIfServerError = false, float timeOut = 0f, int attempts = 0)
    {
        // This changes the shared instance, so existing wrappers see the new values on their next
        // reconnect; it requires Init.
        _reconnectData.SetAttempts(attempts);
        _reconnectData.SetTimeout(timeOut);
        _reconnectData.SetShouldReconnect(reconnectIfServerError);
    }

    public static IEnumerable<WebsocketWrapper> GetSockets()
    {
        return _sockets?.Values;
    }

    public static bool IsOpen(string uri)
    {
        WebsocketWrapper socket;
        return _sockets.TryGetValue(uri, out socket) && socket != null && socket.IsOpen();
    }

    public static void OnPaused()
    {
        Dictionary<string, WebsocketWrapper>.ValueCollection sockets = _sockets.Values;
        foreach (WebsocketWrapper socket in sockets)
        {
            socket.OnPaused();
        }
    }

    public static void OnUnPaused()
    {
        Dictionary<string, WebsocketWrapper>.ValueCollection sockets = _sockets.Values;
        foreach (WebsocketWrapper socket in sockets)
        {
            socket.OnUnPaused();
        }
    }

    //! Whenever we need to subscribe to something we don't have we need to create a socket and insert that in our registry
    public static void OpenWebsocket(string uri, IRemoteDataSubscriber subscriber = null)
    {
        // A missing key or a null entry both lead to a new wrapper, because TryGetValue leaves the
        // value null on a miss. Open always builds a fresh socket and retires any current one.
        WebsocketWrapper websocket;
        if (!_sockets.TryGetValue(uri, out websocket) || websocket == null)
        {
            if (websocket == null)
            {
                WebsocketWrapper newWebsocket = new WebsocketWrapper(uri, _reconnectData);
                _sockets[uri] = newWebsocket;
                websocket = newWebsocket;
            }
        }

        websocket.Open();
        if (subscriber != null)
        {
            websocket.Subscribe(subscriber);
        }
    }

    //! When the socket has no more subscribers we need to close it 
    public static void CloseWebsocket(string uri)
    {
        // Close clears the wrapper's subscribers, but the wrapper stays registered, so a later
        // Subscribe or OpenWebsocket reuses it.
        WebsocketWrapper socket;
        if (_sockets.TryGetValue(uri, out socket) && socket != null && !socket.IsFullyClosed())
        {
            socket.Close();
        }
    }

    //! WHen we need to send data to a websocket
    public static void Send(string uri, string data)
    {
        // Unknown URIs are ignored, and no wrapper is created to send the data.
        WebsocketWrapper socket;
        if (_sockets.TryGetValue(uri, out socket) && socket != null)
        {
            socket.Send(data);
        }
    }

    public static void Subscribe(string uri, IRemoteDataSubscriber subscriber)
    {
        WebsocketWrapper websocket;
        if (!_sockets.TryGetValue(uri, out websocket) || websocket == null)
        {
            // The wrapper is registered but not opened; it connects only when OpenWebsocket runs.
            WebsocketWrapper newWebsocket = new WebsocketWrapper(uri, _reconnectData);
            _sockets[uri] = newWebsocket;
            websocket = newWebsocket;
        }

        websocket.Subscribe(subscriber);
    }

    public static void UnSubscribe(string uri, IRemoteDataSubscriber subscriber)
    {
        WebsocketWrapper socket;
        if (_sockets.TryGetValue(uri, out socket) && socket != null)
        {
            socket.UnSubscribe(subscriber);
        }
    }
}
