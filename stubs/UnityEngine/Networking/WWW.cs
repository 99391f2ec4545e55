// Stand-ins for UnityEngine.WWW and WWWForm: real HTTP through HttpClient, sent to StandIn.ServerAddress.Rewrite(url); the reply completes on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); } }
	}
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient();
		bool _isDone;
		string _error;
		byte[] _bytes = new byte[0];
		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, StandIn.ServerAddress.Rewrite(url));
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
			Task.Run(() => Send(req));
		}
		async Task Send(HttpRequestMessage req)
		{
			string error = null;
			byte[] body = new byte[0];
			try
			{
				using (HttpResponseMessage resp = await _client.SendAsync(req))
				{
					body = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.Message; }
			StandIn.EngineLoop.Post(() => { _bytes = body; _error = error; _isDone = true; });
		}
		public string url { get; private set; }
		public bool isDone { get { return _isDone; } }
		/// <summary>
		/// Jumps from 0 to 1 here; Unity's WWW reports intermediate download progress.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }
		public string error { get { return _error; } }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return _isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
		/// <summary>
		/// Always null in this stub; Unity builds a Texture2D from the downloaded bytes.
		/// </summary>
		public Texture2D texture { get { return null; } }
		/// <summary>
		/// Always null here; Unity loads an AssetBundle from the downloaded data.
		/// </summary>
		public AssetBundle assetBundle { get { return null; } }
		public override bool keepWaiting { get { return !_isDone; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
		/// <summary>
		/// Ignores version and keeps no cache here; Unity reuses a cached bundle of that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}
}
