/*
 * Shared state for generic request objects that carry a struct payload T: the URL, the method, a
 * coroutine starter and two callbacks. Subclasses build the transport, call OnInit so the caller
 * can fill form fields from the payload, and send the request. They then pass the error, the body
 * text and the same payload to OnResult.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Wrapper.
/// </summary>
public abstract class BaseHTTPLogic <T> where T : struct
{
    protected const int ErrorFromStatusCode = 500;

    protected readonly Func <IEnumerator, Coroutine> StartCoroutine;

    protected IFormWrapper _postData;
    protected readonly Action <IFormWrapper, T> OnInit;
    protected readonly Action <string, string, T> OnResult;
    protected readonly string _url;

    /// <summary>
    /// Payload of the latest Send, kept so a completion handler that runs later can hand it back to
    /// OnResult.
    /// </summary>
    protected T _tempData;

    protected bool _isPostOrPut;

    protected EHTTPMethod _method;

    public BaseHTTPLogic (string url,
						  Func <IEnumerator, Coroutine> startCoroutine,
						  Action <IFormWrapper, T> onInit,
						  Action <string, string, T> onResult,
						  EHTTPMethod method)
    {
		StartCoroutine = startCoroutine;
		OnInit = onInit;
		OnResult = onResult;
		_isPostOrPut = method == EHTTPMethod.Post || method == EHTTPMethod.Put;
		_url = url;
		_method = method;
    }

	public abstract void Send (T data);

	public void AddField (string fieldName, string value)
	{
		// Subclasses only create _postData for POST or PUT, so this check keeps GET and other
		// methods from touching a null form.
		if (_isPostOrPut) {
			_postData.AddField (fieldName, value);
		}
	}
}
