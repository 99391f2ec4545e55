// Stand-in for the game's servers: login, config files, the commands WebSocket, the game/PvP services and stats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Server.Build(args, FindDataFolder()).Run();
		}

		private static string FindDataFolder()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					if (Directory.Exists(Path.Combine(dir.FullName, "data")))
					{
						return Path.Combine(dir.FullName, "data");
					}
				}
			}
			throw new DirectoryNotFoundException("No folder above the current one holds data/");
		}
	}

	public static class Server
	{
		public static ServerState State { get; private set; }

		public static WebApplication Build(string[] args, string dataFolder)
		{
			WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			if (string.IsNullOrEmpty(builder.Configuration["urls"]))
			{
				builder.WebHost.UseUrls("http://127.0.0.1:5080");
			}
			WebApplication app = builder.Build();
			ServerState state = new ServerState(dataFolder);
			State = state;
			app.UseWebSockets();
			app.Run(ctx => Handle(state, ctx));
			return app;
		}

		// Sends {channel, type, data} over every open socket of the player; false when none is open.
		public static bool Push(int playerId, string channel, string type, string jsonData)
		{
			PlayerRecord player = State.Find(playerId.ToString());
			if (player == null)
			{
				return false;
			}
			JsonObject message = new JsonObject { ["channel"] = channel, ["type"] = type, ["data"] = JsonNode.Parse(jsonData) };
			bool sent = false;
			foreach (Connection connection in player.OpenConnections())
			{
				connection.SendAsync(message).GetAwaiter().GetResult();
				sent = true;
			}
			return sent;
		}

		private static async Task Handle(ServerState state, HttpContext ctx)
		{
			string[] parts = (ctx.Request.Path.Value ?? string.Empty).Trim('/').Split('/', 2);
			string host = parts[0];
			string rest = parts.Length > 1 ? parts[1] : string.Empty;
			Dictionary<string, string> fields = await ReadFields(ctx.Request);
			if (host.Contains("commands") && ctx.WebSockets.IsWebSocketRequest)
			{
				await Commands(state, ctx, rest);
				return;
			}
			JsonObject reply;
			if (host.Contains("login"))
			{
				reply = Login(state, rest, fields);
			}
			else if (host.Contains("config"))
			{
				string file = state.ConfigFileByHash(rest.EndsWith(".json") ? rest.Substring(0, rest.Length - 5) : rest);
				if (file == null)
				{
					ctx.Response.StatusCode = 404;
					return;
				}
				ctx.Response.ContentType = "application/json";
				await ctx.Response.SendFileAsync(file);
				return;
			}
			else if (host.Contains("stats"))
			{
				state.AddStat(ctx.Request.Method, rest, fields);
				reply = Success(new JsonObject());
			}
			else if (host.Contains("toolbox"))
			{
				reply = ToolsRoutes.Call(state, ctx.Request.Method, rest, fields);
			}
			else if (host.Contains("game-services") || host.Contains("player-maps"))
			{
				reply = Game(state, ctx.Request.Method, rest, fields);
			}
			else
			{
				reply = null;
			}
			if (reply == null)
			{
				ctx.Response.StatusCode = 404;
				reply = new JsonObject { ["status"] = "error", ["data"] = "unknown route " + ctx.Request.Path };
			}
			ctx.Response.ContentType = "application/json";
			await ctx.Response.WriteAsync(reply.ToJsonString());
		}

		private static async Task<Dictionary<string, string>> ReadFields(HttpRequest request)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (KeyValuePair<string, StringValues> pair in request.Query)
			{
				fields[pair.Key] = pair.Value.ToString();
			}
			if (request.HasFormContentType)
			{
				IFormCollection form = await request.ReadFormAsync();
				foreach (KeyValuePair<string, StringValues> pair in form)
				{
					fields[pair.Key] = pair.Value.ToString();
				}
			}
			return fields;
		}

		public static JsonObject Success(JsonNode data)
		{
			return new JsonObject { ["status"] = "success", ["data"] = data };
		}

		private static JsonObject Login(ServerState state, string uuid, Dictionary<string, string> fields)
		{
			PlayerRecord player = state.Login(uuid);
			player.AddRequest("GET", "login", fields);
			JsonObject data = new JsonObject
			{
				["player"] = player.Id,
				["session"] = player.Session.ToString(),
				["ts"] = ServerState.Now(),
				["ranking"] = state.Ranking(),
				["alliance_ranking"] = state.Ranking(),
				["extension"] = string.Empty,
				["compensation"] = 0,
				["version"] = state.ConfigVersion,
				["group"] = ((char)('a' + (player.Id - 1) % 26)).ToString(),
				["config"] = state.ConfigList(fields.GetValueOrDefault("lang")),
				["state"] = player.CopyState()
			};
			return Success(data);
		}

		private static JsonObject Game(ServerState state, string method, string endpoint, Dictionary<string, string> fields)
		{
			string requester;
			fields.TryGetValue("player", out requester);
			PlayerRecord caller = state.Find(requester);
			if (caller != null)
			{
				caller.AddRequest(method, endpoint, fields);
			}
			if (endpoint == "player/state" && method == "GET")
			{
				string id;
				PlayerRecord target = fields.TryGetValue("id", out id) ? state.Find(id) : caller;
				if (target == null)
				{
					return new JsonObject { ["status"] = "error", ["data"] = "no such player" };
				}
				string data;
				return Success(fields.TryGetValue("data", out data) && data == "settings" ? target.Settings() : target.EnemyState());
			}
			return Routes.Call(state, caller, method, endpoint, fields);
		}

		private static async Task Commands(ServerState state, HttpContext ctx, string user)
		{
			PlayerRecord player = state.FindOrAdd(user);
			Connection connection = new Connection(await ctx.WebSockets.AcceptWebSocketAsync());
			player.AddConnection(connection);
			byte[] buffer = new byte[16384];
			MemoryStream text = new MemoryStream();
			try
			{
				while (connection.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await connection.Socket.ReceiveAsync(buffer, ctx.RequestAborted);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await connection.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					text.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
					{
						continue;
					}
					JsonObject message = JsonNode.Parse(Encoding.UTF8.GetString(text.ToArray())) as JsonObject;
					text.SetLength(0);
					if (message == null)
					{
						continue;
					}
					JsonObject reply = state.OnSocketMessage(player, message);
					if (reply != null)
					{
						await connection.SendAsync(reply);
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
			{
				// The client went away without a close handshake.
			}
			finally
			{
				player.RemoveConnection(connection);
			}
		}
	}

	public class Connection
	{
		private readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);

		public Connection(WebSocket socket)
		{
			Socket = socket;
		}

		public WebSocket Socket { get; }

		public async Task SendAsync(JsonObject message)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
			await _sending.WaitAsync();
			try
			{
				if (Socket.State == WebSocketState.Open)
				{
					await Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
				}
			}
			finally
			{
				_sending.Release();
			}
		}
	}
}
