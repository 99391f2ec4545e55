// Stand-in for the BestHTTP plug-in: the request-finished callback
namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
