/*
 * Adapts a BestHTTP request to IFormWrapper, so shared form-filling code adds fields directly onto
 * that request.
 */
using BestHTTP;

/// <summary>
/// Best http form wrapper.
/// </summary>
public class BestHTTPFromWrapper : IFormWrapper
{
	private HTTPRequest _request;

	public BestHTTPFromWrapper (HTTPRequest request)
	{
		_request = request;
	}

	public void AddField (string fieldName, string value)
	{
		_request.AddField (fieldName, value);
	}
}
