/*
 * Front for one generic request that forwards AddField and Send to a transport object created in
 * the constructor.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// HTTP wrapper.
/// </summary>
public class HTTPWrapper <T> where T : struct
{
	private const bool IsBestHTTP = true;

	private BaseHTTPLogic <T> _httpLogic;

	public HTTPWrapper (string url,
						Func <IEnumerator, Coroutine> startCoroutine,
						Action <IFormWrapper, T> onInit,
						Action <string, string, T> onResult,
						EHTTPMethod method)
	{
		// The BestHTTP implementation is the one constructed here.
		_httpLogic = new BestHTTPLogic <T> (url, startCoroutine, onInit, onResult, method);
	}

	public void AddField (string fieldName, string value)
	{
		_httpLogic.AddField (fieldName, value);
	}

	public void Send (T data)
	{
		_httpLogic.Send (data);
	}
}
