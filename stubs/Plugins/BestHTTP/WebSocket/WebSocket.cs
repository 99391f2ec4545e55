// Stand-in for the BestHTTP plug-in: a WebSocket on ClientWebSocket to the GAME_SERVER address; events run on the main thread
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
		private readonly Uri _uri;
		private ClientWebSocket _socket;
		private CancellationTokenSource _cts;
		private Task _sending = Task.CompletedTask;
		public OnWebSocketOpenDelegate OnOpen;
		public OnWebSocketMessageDelegate OnMessage;
		public OnWebSocketClosedDelegate OnClosed;
		public OnWebSocketErrorDelegate OnError;
		public int PingFrequency { get; set; }
		public bool StartPingThread { get; set; }
		public HTTPRequest InternalRequest { get; private set; }
		public bool IsOpen { get { return _socket != null && _socket.State == WebSocketState.Open; } }
		public WebSocket(Uri uri)
		{
			_uri = uri;
			InternalRequest = new HTTPRequest(uri, null);
		}
		public void Open()
		{
			if (_socket != null && _socket.State != WebSocketState.Closed && _socket.State != WebSocketState.Aborted) return;
			_socket = new ClientWebSocket();
			_socket.Options.CollectHttpResponseDetails = true;
			// StartPingThread here only sets the ClientWebSocket keep-alive interval from
			// PingFrequency, where BestHTTP runs its own ping thread to send ping frames.
			if (StartPingThread) _socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
			_cts = new CancellationTokenSource();
			var socket = _socket;
			var token = _cts.Token;
			Task.Run(() => Run(socket, token));
		}
		public void Send(string message)
		{
			var socket = _socket;
			var bytes = Encoding.UTF8.GetBytes(message);
			lock (this)
			{
				_sending = _sending.ContinueWith(t => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
			}
		}
		public void Close()
		{
			var socket = _socket;
			if (socket == null) return;
			if (socket.State == WebSocketState.Open) socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			else _cts.Cancel();
		}
		private async Task Run(ClientWebSocket socket, CancellationToken token)
		{
			try
			{
				await socket.ConnectAsync(new Uri(StandIn.ServerAddress.Rewrite(_uri.OriginalString)), token);
			}
			catch (Exception e)
			{
				if (token.IsCancellationRequested)
				{
					StandIn.EngineLoop.Post(() => { if (OnClosed != null) OnClosed(this, (ushort)WebSocketCloseStatus.NormalClosure, ""); });
					return;
				}
				if (socket.HttpStatusCode != 0) InternalRequest.Response = new HTTPResponse { StatusCode = (int)socket.HttpStatusCode, Message = socket.HttpStatusCode.ToString() };
				StandIn.EngineLoop.Post(() => { if (OnError != null) OnError(this, e); });
				return;
			}
			StandIn.EngineLoop.Post(() => { if (OnOpen != null) OnOpen(this); });
			var buffer = new byte[8192];
			var text = new MemoryStream();
			try
			{
				while (true)
				{
					var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						if (socket.State == WebSocketState.CloseReceived) await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						var code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
						var reason = result.CloseStatusDescription ?? "";
						StandIn.EngineLoop.Post(() => { if (OnClosed != null) OnClosed(this, code, reason); });
						return;
					}
					text.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage) continue;
					var message = Encoding.UTF8.GetString(text.ToArray());
					text.SetLength(0);
					if (result.MessageType == WebSocketMessageType.Text) StandIn.EngineLoop.Post(() => { if (OnMessage != null) OnMessage(this, message); });
				}
			}
			catch (Exception e)
			{
				StandIn.EngineLoop.Post(() => { if (OnError != null) OnError(this, e); });
			}
		}
	}
}
