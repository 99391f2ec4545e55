// Stand-in for the game's servers: one player as they keep it (state, session, what the client sent).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class PlayerRecord
	{
		private readonly object _lock = new object();
		private readonly List<JsonObject> _messages = new List<JsonObject>();
		private readonly List<JsonObject> _commands = new List<JsonObject>();
		private readonly List<StatPost> _requests = new List<StatPost>();
		private readonly List<Connection> _connections = new List<Connection>();
		private JsonObject _state;
		private readonly JsonObject _offers = new JsonObject
		{
			["titan_last_part"] = new JsonObject(),
			["titan_completed"] = new JsonObject(),
			["player_levelup"] = new JsonObject(),
			["dollars_spent"] = new JsonObject()
		};

		public PlayerRecord(int id, string uuid, JsonObject state)
		{
			Id = id;
			Uuid = uuid;
			_state = state;
		}

		public int Id { get; }

		public string Uuid { get; }

		public uint Session { get; set; }

		// Every message received on the commands socket: packets and settings requests.
		public IReadOnlyList<JsonObject> Messages
		{
			get { lock (_lock) { return _messages.ToList(); } }
		}

		// Every command of every packet, in the order sent.
		public IReadOnlyList<JsonObject> Commands
		{
			get { lock (_lock) { return _commands.ToList(); } }
		}

		// Every HTTP call that named this player (login, game services).
		public IReadOnlyList<StatPost> Requests
		{
			get { lock (_lock) { return _requests.ToList(); } }
		}

		public JsonObject CopyState()
		{
			lock (_lock) { return (JsonObject)_state.DeepClone(); }
		}

		public JsonObject CopyOffers()
		{
			lock (_lock) { return (JsonObject)_offers.DeepClone(); }
		}

		public void SetState(JsonObject state)
		{
			lock (_lock) { _state = state; }
		}

		public void UpdateState(Action<JsonObject> change)
		{
			lock (_lock) { change(_state); }
		}

		public void AddMessage(JsonObject message)
		{
			lock (_lock) { _messages.Add((JsonObject)message.DeepClone()); }
		}

		public void AddCommand(JsonObject command)
		{
			lock (_lock) { _commands.Add(command); }
		}

		public void AddRequest(string method, string path, Dictionary<string, string> fields)
		{
			lock (_lock) { _requests.Add(new StatPost(method, path, fields)); }
		}

		public void AddConnection(Connection connection)
		{
			lock (_lock) { _connections.Add(connection); }
		}

		public void RemoveConnection(Connection connection)
		{
			lock (_lock) { _connections.Remove(connection); }
		}

		public List<Connection> OpenConnections()
		{
			lock (_lock) { return _connections.Where(c => c.Socket.State == WebSocketState.Open).ToList(); }
		}

		// player/state?data=settings, as MegaManager.GotPlayer reads it: map is the hash of the saved defense map, as alliance/state gives it.
		public JsonObject Settings()
		{
			lock (_lock)
			{
				JsonObject player = _state["player"] as JsonObject ?? new JsonObject();
				return new JsonObject
				{
					["alliance"] = (int?)player["alliance"] ?? 0,
					["icon"] = (int?)player["icon"] ?? 0,
					["map"] = BattleRoutes.Maps.TryGetValue(Id, out string map) ? ServerState.Hash(Encoding.UTF8.GetBytes(map)) : string.Empty,
					["data"] = ServerState.Hash(Encoding.UTF8.GetBytes(_state.ToJsonString())),
					["name"] = (string)player["name"] ?? string.Empty
				};
			}
		}

		// player/state?id=, the player seen by another one, as EnemyPlayer reads it.
		public JsonObject EnemyState()
		{
			JsonObject state = CopyState();
			JsonObject maps = (state["maps"] ?? state["map"]) as JsonObject;
			state["pvp"] = maps != null && maps["pvp"] is JsonObject ? maps["pvp"].DeepClone() : new JsonObject { ["start"] = 0 };
			if (!(state["defenses"] is JsonObject))
			{
				state["defenses"] = new JsonObject();
			}
			if (!(state["userData"] is JsonObject))
			{
				state["userData"] = new JsonObject();
			}
			state["userData"]["pvp_name"] = (string)state["player"]?["name"] ?? string.Empty;
			return state;
		}
	}
}
