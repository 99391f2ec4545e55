// Stand-in for the BestHTTP plug-in: an HTTP request sent through HttpClient to the GAME_SERVER address
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
	public class HTTPRequest
	{
		private readonly HTTPMethods _method;
		private readonly OnRequestFinishedDelegate _callback;
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public Uri Uri { get; private set; }
		public HTTPRequestStates State { get; internal set; }
		public Exception Exception { get; internal set; }
		public HTTPResponse Response { get; internal set; }
		public bool UseAlternateSSL { get; set; }
		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			_method = method;
			_callback = callback;
			UseAlternateSSL = HTTPManager.UseAlternateSSLDefaultValue;
		}
		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
		public void Send()
		{
			State = HTTPRequestStates.Processing;
			Task.Run(Run);
		}
		private async Task Run()
		{
			try
			{
				// UseAlternateSSL is only stored: every request goes through HttpClient and its
				// platform TLS, where BestHTTP would switch to its own BouncyCastle TLS.
				var message = new HttpRequestMessage(new HttpMethod(_method.ToString().ToUpperInvariant()), StandIn.ServerAddress.Rewrite(Uri.OriginalString));
				if (_fields.Count > 0) message.Content = new FormUrlEncodedContent(_fields);
				using (var reply = await HTTPManager.Client.SendAsync(message))
				{
					Response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Message = reply.ReasonPhrase, Data = await reply.Content.ReadAsByteArrayAsync() };
				}
				State = HTTPRequestStates.Finished;
			}
			catch (Exception e)
			{
				Exception = e;
				State = HTTPRequestStates.Error;
			}
			if (_callback != null) StandIn.EngineLoop.Post(() => _callback(this, Response));
		}
	}
}
