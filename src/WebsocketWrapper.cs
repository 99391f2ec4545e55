/*
 * Wraps one WebSocket for a single URI and fans its open, close, message and error events out to
 * an ordered subscriber list. Each event passes from subscriber to subscriber until one returns
 * true, and later ones do not see it. When the current socket closes unhandled with an abnormal
 * code, a coroutine run through the shared reconnect data opens fresh sockets. Replaced sockets
 * sit in _oldWss until their close event arrives, and then their handlers are detached. The
 * _isReconnecting and _isClosed flags gate every reconnect path, so a closed wrapper cannot be
 * revived by a pending retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class WebsocketWrapper
{
    private const int DefaultPingFrequency = 10000;
    /// <summary>
    /// 1000 is the normal-closure code in the WebSocket standard; OnClosed compares against 1001,
    /// so a normal close never triggers a reconnect.
    /// </summary>
    private const int StatusCode_1000 = 1000;
    private const int StatusCode_1001 = 1001;
    private const int StatusCode_1002 = 1002;
    private const int StatusCode_1011 = 1011;

    private WebSocket _ws;
    private readonly string _uri;
    private readonly WebsocketReconnectData _reconnectData;

    /// <summary>
    /// Sockets replaced by OpenNewWebSocket stay here so their late close events can detach
    /// handlers; Close(false) sets it to null, and OnClosed checks for that.
    /// </summary>
    private List<WebSocket> _oldWss = new List<WebSocket>();
    private int _attempt;
    private bool _isReconnecting;

    private List<IRemoteDataSubscriber> _subscribers = new List<IRemoteDataSubscriber>();

    private IEnumerator _coroutine;

    private bool _errorReconnection;

    /// <summary>
    /// Kept so Reconnect can report the last error once, after the retries end.
    /// </summary>
    private Exception _previousErrorException;
    private string _previousErrorMessage;

    private bool _isClosed;

    public WebsocketWrapper(string uri, WebsocketReconnectData reconnectData = null)
    {
        _uri = uri;
        _reconnectData = reconnectData;
    }

    public int GetSubscribersCount()
    {
        return _subscribers == null ? 0 : _subscribers.Count;
    }

    /// <summary>
    /// True only when nothing is subscribed and there is no open socket; the manager uses this to
    /// skip closing idle wrappers.
    /// </summary>
    public bool IsFullyClosed()
    {
        return _subscribers.Count == 0 && (_ws == null || !_ws.IsOpen);
    }

    public void OnPaused()
    {
        // Outside the editor, a pause closes the live socket; OnUnPaused reopens it afterwards.
        if (_ws != null && !Application.isEditor)
        {
            if (_ws.IsOpen)
            {
                _ws.Close();
            }
        }
    }

    public void OnUnPaused()
    {
        if (_ws == null || !_ws.IsOpen)
        {
            // Skipped during a reconnect so that a second socket does not compete with the
            // coroutine's attempts.
            if (!_isReconnecting)
            {
                Open();
            }
        }
    }

    public bool IsOpen()
    {
        return _ws != null && _ws.IsOpen;
    }

    public void Subscribe(IRemoteDataSubscriber subscriber)
    {
        // Duplicates are ignored, so a subscriber receives each event at most once.
        if (!_subscribers.Contains(subscriber))
        {
            _subscribers.Add(subscriber);
        }
    }

    public void UnSubscribe(IRemoteDataSubscriber subscriber)
    {
        if (_subscribers.Contains(subscriber))
        {
            _subscribers.Remove(subscriber);
        }
    }

    public void Close(bool closeOnly = true)
    {
        // Set first, so that neither StopReconnection nor any close event arriving later can
        // restart a reconnect.
        _isClosed = true;
        StopReconnection();
        // With closeOnly true, closeIfOpen is false and the socket is closed unconditionally; with
        // false, it is closed only when open. Handlers stay attached in both cases, but _ws is
        // then null, so OnClosed no longer notifies subscribers.
        CloseAndCleanUp(false, !closeOnly);

        _subscribers.Clear();
        _oldWss.Clear();

        if (!closeOnly)
        {
            _oldWss = null;
        }
    }

    /// <summary>
    /// Reopens the same socket object in place without creating a new one; it does nothing when
    /// there is no socket.
    /// </summary>
    public void TryToReopentExiting()
    {
        if (_ws != null)
        {
            _ws.Open();
        }
    }

    public void Open()
    {
        _isClosed = false;
        OpenNewWebSocket();
    }

    public void Send(string message)
    {
        if (_ws != null)
            _ws.Send(message);
    }

    void OnOpen(WebSocket ws)
    {
        // A successful open ends any running retry loop through StopCoroutine.
        StopReconnection();
        for (int i = 0, count = _subscribers.Count; i < count; i++)
        {
            if (_subscribers[i].OnOpen(ws))
            {
                break;
            }
        }
    }

    void OnClosed(WebSocket ws, UInt16 code, string message)
    {
        // The close of a retired socket only detaches its handlers and drops it; subscribers hear
        // only about the current socket.
        if (_oldWss != null && _oldWss.Contains(ws))
        {
            CleanUpWebSocket(ws);
            _oldWss.Remove(ws);
        }

        if (ws == _ws)
        {
            for (int i = 0, count = _subscribers.Count; i < count; i++)
            {
                if (_subscribers[i].OnClosed(ws, code, message))
                {
                    return;
                }
            }

            // Runs only if no subscriber claimed the close. For example, code 1006 starts
            // reconnection, while 1000 does not.
            if (code >= StatusCode_1001)
            {
                StartReconnection();
            }
        }
    }

    void OnMessage(WebSocket ws, string message)
    {
        for (int i = 0, count = _subscribers.Count; i < count; i++)
        {
            if (_subscribers[i].OnMessage(ws, message))
            {
                return;
            }
        }

        // A second pass runs only when no subscriber returned true from OnMessage.
        for (int i = 0, count = _subscribers.Count; i < count; i++)
        {
            if (_subscribers[i].OnMessageNotHandled(ws, message))
            {
                return;
            }
        }
    }

    void OnError(WebSocket ws, Exception ex)
    {
        _previousErrorException = ex;

        string errorMsg = string.Empty;

        // The server status and message are recorded only when an HTTP response exists; otherwise
        // errorMsg stays empty.
        if (ws.InternalRequest.Response != null)
        {
            errorMsg = string.Format("Status Code from Server: {0} and Message: {1}", ws.InternalRequest.Response.StatusCode, ws.InternalRequest.Response.Message);
            _previousErrorMessage = errorMsg;
        }

        SendError(ws, errorMsg, ex);
    }

    void SendError(WebSocket ws, string errorMsg, Exception ex)
    {
        Debug.Log("<color=magenta>An error occured: " + (ex != null ? ex.Message : "Unknown: " + errorMsg) + "</color>");

        if (ws == _ws)
        {
            for (int i = 0, count = _subscribers.Count; i < count; i++)
            {
                if (_subscribers[i].OnError(ws, ex))
                {
                    break;
                }
            }
        }
    }

    void StartReconnection(bool errorReconnectoin = false)
    {
        // Reconnection needs the flag enabled, no retry loop already running, an open wrapper and
        // a start callback; if any is missing, the call does nothing.
        if (_reconnectData.ShouldReconnect() && !_isReconnecting && !_isClosed && _reconnectData.StartCoroutine != null)
        {
            Debug.LogFormat("<color=cyan>WebsocketWrapper::StartReconnection In error: {0}</color>", errorReconnectoin);
            _attempt = 0;
            _errorReconnection = errorReconnectoin;
            _isReconnecting = true;
            _coroutine = Reconnect();
            _reconnectData.StartCoroutine.Invoke(_coroutine);
        }
    }

    void StopReconnection()
    {
        if (_isReconnecting && _coroutine != null)
        {
            _isReconnecting = false;
            _errorReconnection = false;
            _attempt = 0;

            if (_reconnectData.StopCoroutine != null)
            {
                _reconnectData.StopCoroutine.Invoke(_coroutine);
            }
        }
    }

    /// <summary>
    /// Makes up to GetAttempts() tries, waiting GetTimeout() seconds after each one. With 3
    /// attempts and a timeout of 2, try 0 opens a socket, waits 2 s, and tries 1 and 2 follow
    /// unless the socket opened in between.
    /// </summary>
    IEnumerator Reconnect()
    {
        int attempts = _reconnectData.GetAttempts();
        for (int i = 0; i < attempts; i++)
        {
            if (_ws.IsOpen || !_isReconnecting || _isClosed)
            {
                break;
            }

            _attempt = i;

            // On try 0 the closed current socket is replaced without being closed again; later
            // tries retire the previous attempt into _oldWss first.
            OpenNewWebSocket(i > 0);

            yield return new WaitForSeconds(_reconnectData.GetTimeout());
        }

        // After the tries, a stored error is delivered to subscribers once, and only if this run
        // was started for an error.
        if (_errorReconnection)
        {
            SendError(_ws, _previousErrorMessage, _previousErrorException);
            _errorReconnection = false;
        }

        _isReconnecting = false;
    }

    void OpenNewWebSocket(bool shouldClose = true)
    {
        if (shouldClose && _ws != null)
        {
            // The old socket is kept so that its coming close event can detach handlers, instead
            // of hitting OnClosed as the current socket.
            _oldWss.Add(_ws);
            _ws.Close();
        }

        _ws = new WebSocket(new Uri(_uri))
              {
                  PingFrequency = DefaultPingFrequency,
                  StartPingThread = true
              };
        _ws.OnOpen += OnOpen;
        _ws.OnClosed += OnClosed;
        _ws.OnError += OnError;
        _ws.OnMessage += OnMessage;
        _ws.Open();
    }

    void CleanUpWebSocket(WebSocket ws)
    {
        ws.OnOpen -= OnOpen;
        ws.OnClosed -= OnClosed;
        ws.OnError -= OnError;
        ws.OnMessage -= OnMessage;
    }

    void CloseAndCleanUp(bool cleanUp = true, bool closeIfOpen = false)
    {
        if (_ws != null)
        {
            // If closeIfOpen is false, the socket is always closed; if it is true, it is closed
            // only when open.
            if (!closeIfOpen || _ws.IsOpen)
            {
                _ws.Close();
            }

            if (cleanUp)
            {
                CleanUpWebSocket(_ws);
            }

            _ws = null;
        }
    }
}
