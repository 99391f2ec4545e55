/*
 * Runs a reusable BestHTTP request that the constructor builds once for a fixed URL and method.
 * Send stores the payload, lets OnInit add form fields through the wrapper, and starts the
 * request. The completion handler then classifies the outcome and reports the error or the body
 * together with the stored payload.
 */
using BestHTTP;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Best http logic.
/// </summary>
public class BestHTTPLogic <T> : BaseHTTPLogic <T> where T : struct
{
    private readonly HTTPRequest _request;

	public BestHTTPLogic (string url,
						  Func <IEnumerator, Coroutine> startCoroutine,
						  Action <IFormWrapper, T> onInit,
						  Action <string, string, T> onResult,
						  EHTTPMethod method) : base (url, startCoroutine, onInit, onResult, method)
	{
		_request = new HTTPRequest (new Uri (url), ConnectionUtils.ToHTTPMethods (method), OnRequestFinished);
		_request.UseAlternateSSL = true;
		if (_isPostOrPut) {
			_postData = new BestHTTPFromWrapper (_request);
		}
	}

	private void OnRequestFinished (HTTPRequest req, HTTPResponse resp)
	{
		DebugUtils.Log ("text =" + (resp == null ? string.Empty : resp.DataAsText), Color.magenta);
		var error = string.Empty;
		var text = string.Empty;
		// Transport errors, a missing response and any status of 500 or more count as failure. A
		// 404 response, for example, is passed on as body text with an empty error.
		if (req.State == HTTPRequestStates.Error || resp == null || resp.StatusCode >= ErrorFromStatusCode) {
			error = "Request Finished with Error! " +
			(req.Exception != null
			? req.Exception.Message + "\n" + req.Exception.StackTrace
			: resp == null || resp.Message == null
			? "No Exception"
			: resp.Message);
			UnityEngine.Debug.LogError (string.Format ("HTTPRequest failed: {0} {1}", _url, error));
		} else {
			text = resp == null ? string.Empty : resp.DataAsText;
		}
		OnResult (error, text, _tempData);
	}

	public void Update (T data)
	{
		// The single request and _tempData are shared, so a second Send before completion replaces
		// the payload that the callback reports.
		_tempData = data;
		OnInit (_postData, data);
		_request.Send ();
	}

	public override void Send (T data)
	{
		Update (data);
	}
}   
