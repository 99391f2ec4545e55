/*
 * Stores the reconnect settings that socket wrappers share: a pair of coroutine start and stop
 * callbacks, a reconnect flag, a wait between attempts, and an attempt count. The settings are
 * read and changed through get/set pairs, and the defaults leave reconnection off with zero
 * attempts.
 */
using System;
using System.Collections;
using UnityEngine;

public class WebsocketReconnectData
{
    /// <summary>
    /// These callbacks let a plain object run coroutines through a host; while StartCoroutine is
    /// null, the wrapper's StartReconnection never begins a reconnect.
    /// </summary>
    public Func<IEnumerator, Coroutine> StartCoroutine;
    public Action<IEnumerator> StopCoroutine;

    private bool _reconnectIfServerError;
    private float _timeOut;
    private int _attempts;

    public WebsocketReconnectData(Func<IEnumerator, Coroutine> startCoroutine = null, Action<IEnumerator> stopCoroutine = null, bool reconnectIfServerError = false, float timeOut = 0f, int attempts = 0)
    {
        StartCoroutine = startCoroutine;
        StopCoroutine = stopCoroutine;

        _reconnectIfServerError = reconnectIfServerError;
        _timeOut = timeOut;
        _attempts = attempts;
    }

    public bool ShouldReconnect()
    {
        return _reconnectIfServerError;
    }

    public void SetShouldReconnect(bool shouldReconnect)
    {
        _reconnectIfServerError = shouldReconnect;
    }

    public float GetTimeout()
    {
        return _timeOut;
    }

    public void SetTimeout(float timeout)
    {
        _timeOut = timeout;
    }

    public int GetAttempts()
    {
        return _attempts;
    }

    public void SetAttempts(int attempts)
    {
        _attempts = attempts;
    }
}
