using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// WWW logic.
/// </summary>
public class WWWLogic <T> : BaseHTTPLogic <T> where T : struct
{
	private readonly WWWForm _form;

	public WWWLogic (string url,
					 Func <IEnumerator, Coroutine> startCoroutine,
					 Action <IFormWrapper, T> onInit,
					 Action <string, string, T> onResult,
					 EHTTPMethod method) : base (url, startCoroutine, onInit, onResult, method)
	{
		if (_isPostOrPut) {
			_form = new WWWForm ();
			_postData = new WWWFormWrapper (_form);
		}
	}

	public override void Send (T data)
	{
		StartCoroutine (Update (data));
	}

	public IEnumerator Update(T data)
	{
		// For GET and other non-form methods, _postData is null, so OnInit must not add fields in
		// those cases.
		OnInit (_postData, data);

		// POST and PUT go out as a form post; every other method is a plain GET of the URL.
		var preArgs = _isPostOrPut
			?  new WWW (_url, _form)
			: new WWW(_url);
		yield return preArgs;

		var error = preArgs.error;
		var text = preArgs.text;
		// Error and text are copied out before Dispose releases the download.
		preArgs.Dispose ();
		OnResult (error, text, data);
		yield return null;
	    }
	}
