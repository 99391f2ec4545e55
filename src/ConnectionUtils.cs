/*
 * Maps the app's HTTP method enum to BestHTTP's method values, as an extension method.
 */
using BestHTTP;
using UnityEngine;

/// <summary>
/// Connection utils.
/// </summary>
public static class ConnectionUtils
{
	private const string WarningMessage = "Appropriate HTTTP method was not found GET selected";

	public static HTTPMethods ToHTTPMethods (this EHTTPMethod method)
	{
		switch (method) {
		case EHTTPMethod.Post:
			return HTTPMethods.Post;
		case EHTTPMethod.Get:
			return HTTPMethods.Get;
		case EHTTPMethod.Put:
			return HTTPMethods.Put;
		case EHTTPMethod.Patch:
			return HTTPMethods.Patch;
		case EHTTPMethod.Head:
			return HTTPMethods.Head;
		case EHTTPMethod.Delete:
			return HTTPMethods.Delete;
		// Any enum value without a case here logs a warning and falls back to GET instead of
		// failing.
		default:
			Debug.LogWarning (WarningMessage);
			return HTTPMethods.Get;
		}
	}
}
