// Stand-in addition (not Unity's surface): every request the stand-ins send goes to the base address in GAME_SERVER.
using System;
namespace StandIn
{
	public static class ServerAddress
	{
		// https://host.example/a?x -> <GAME_SERVER>/host.example/a?x (ws/wss for WebSocket schemes); the original host stays as the first path part.
		public static string Rewrite(string url)
		{
			string baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(baseUrl)) throw new InvalidOperationException("GAME_SERVER is not set: no request may reach the address " + url);
			Uri u = new Uri(url, UriKind.Absolute);
			Uri b = new Uri(baseUrl, UriKind.Absolute);
			bool socket = u.Scheme == "ws" || u.Scheme == "wss";
			string scheme = socket ? (b.Scheme == "https" ? "wss" : "ws") : b.Scheme;
			int start = url.IndexOf("://", StringComparison.Ordinal) + 3;
			int rest = url.IndexOfAny(new[] { '/', '?', '#' }, start);
			string tail = rest < 0 ? "/" : url.Substring(rest);
			if (!tail.StartsWith("/")) tail = "/" + tail;
			return scheme + "://" + b.Authority + b.AbsolutePath.TrimEnd('/') + "/" + u.Host + tail;
		}
	}
}
