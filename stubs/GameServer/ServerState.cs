// Stand-in for the game's servers: what they keep in memory (players, accounts, stats posts, config file hashes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class ServerState
	{
		private readonly object _lock = new object();
		private readonly Dictionary<string, int> _idsByUuid = new Dictionary<string, int>();
		private readonly Dictionary<int, PlayerRecord> _players = new Dictionary<int, PlayerRecord>();
		private readonly Dictionary<string, int> _accounts = new Dictionary<string, int>();
		private readonly List<StatPost> _stats = new List<StatPost>();
		private readonly Random _random = new Random();

		public ServerState(string dataFolder)
		{
			DataFolder = dataFolder;
		}

		public string DataFolder { get; }

		public int ConfigVersion { get; set; } = 1;

		public IReadOnlyList<PlayerRecord> Players
		{
			get { lock (_lock) { return _players.Values.ToList(); } }
		}

		public IReadOnlyList<StatPost> Stats
		{
			get { lock (_lock) { return _stats.ToList(); } }
		}

		public static int Now()
		{
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// The PvP tournament running now: one a week.
		public string Ranking()
		{
			return (Now() / 604800).ToString();
		}

		public PlayerRecord Login(string uuid)
		{
			lock (_lock)
			{
				int id;
				if (!_idsByUuid.TryGetValue(uuid, out id))
				{
					id = _players.Count == 0 ? 1 : _players.Keys.Max() + 1;
					_idsByUuid[uuid] = id;
					_players[id] = new PlayerRecord(id, uuid, NewPlayerState());
				}
				_players[id].Session = (uint)_random.NextInt64(1, uint.MaxValue);
				return _players[id];
			}
		}

		public PlayerRecord Find(string id)
		{
			int number;
			PlayerRecord player;
			lock (_lock)
			{
				return int.TryParse(id, out number) && _players.TryGetValue(number, out player) ? player : null;
			}
		}

		// A socket may name a player this server has not seen log in (e.g. after a restart of the server).
		public PlayerRecord FindOrAdd(string id)
		{
			lock (_lock)
			{
				int number = int.Parse(id);
				PlayerRecord player;
				if (!_players.TryGetValue(number, out player))
				{
					player = _players[number] = new PlayerRecord(number, string.Empty, NewPlayerState());
				}
				return player;
			}
		}

		public void AddStat(string method, string path, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				_stats.Add(new StatPost(method, path, fields));
			}
		}

		// The texts come in the login's language: texts_<lang>.json stands as "texts" (texts.json, English, when there is none).
		public JsonObject ConfigList(string lang)
		{
			JsonObject list = new JsonObject();
			foreach (string file in Directory.GetFiles(DataFolder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (!name.StartsWith("texts_"))
				{
					list[name] = Hash(file);
				}
			}
			string texts = Path.Combine(DataFolder, "texts_" + lang + ".json");
			if (File.Exists(texts))
			{
				list["texts"] = Hash(texts);
			}
			return list;
		}

		public string ConfigFileByHash(string hash)
		{
			return Directory.GetFiles(DataFolder, "*.json").FirstOrDefault(f => Hash(f) == hash);
		}

		private static string Hash(string file)
		{
			return Hash(File.ReadAllBytes(file));
		}

		public static string Hash(byte[] bytes)
		{
			return Convert.ToHexStringLower(SHA1.HashData(bytes));
		}

		// A new player starts from the state the client itself loads after the first tutorial
		// (init_state.json), with the titanium extractor not started: that makes the client run the
		// first tutorial (TutorialManager.TestTutorial) until it sends init_state.
		private JsonObject NewPlayerState()
		{
			JsonObject state = InitState();
			state["buildings"]["extractor_t"]["start"] = 0;
			state["buildings"]["extractor_u"]["start"] = 0;
			return state;
		}

		private JsonObject InitState()
		{
			return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, "init_state.json")));
		}

		public JsonObject OnSocketMessage(PlayerRecord player, JsonObject message)
		{
			player.AddMessage(message);
			if (message.ContainsKey("pack"))
			{
				JsonObject cmds = message["cmds"] as JsonObject;
				foreach (KeyValuePair<string, JsonNode> cmd in cmds.OrderBy(c => int.Parse(c.Key)))
				{
					JsonObject command = (JsonObject)cmd.Value.DeepClone();
					Apply(player, command);
					Routes.Apply(this, player, command);
					player.AddCommand(command);
				}
				return new JsonObject { ["status"] = "success", ["data"] = new JsonObject { ["pack"] = message["pack"].DeepClone() } };
			}
			if ((string)message["channel"] == "chat")
			{
				return AllianceRoutes.Chat(this, player, message);
			}
			if ((string)message["channel"] != "settings")
			{
				return null;
			}
			string type = (string)message["type"];
			JsonObject data = new JsonObject();
			if (type == "ts")
			{
				data["ts"] = Now();
			}
			else if (type == "login")
			{
				data["offers"] = new JsonObject { ["offers"] = player.CopyOffers() };
			}
			else if (type == "account")
			{
				data = Account(player, (JsonObject)message["data"]);
			}
			else
			{
				return null;
			}
			return new JsonObject { ["channel"] = "settings", ["type"] = type, ["data"] = data };
		}

		// "check" answers the player bound to the account (0 for none); "set" binds it to this player.
		private JsonObject Account(PlayerRecord player, JsonObject request)
		{
			string action = (string)request["action"];
			string kind = request.ContainsKey("kongregate") ? "kongregate" : "google_play_games";
			string key = kind + ":" + request[kind];
			int bound;
			lock (_lock)
			{
				if (action == "set")
				{
					_accounts[key] = player.Id;
				}
				bound = _accounts.TryGetValue(key, out bound) ? bound : 0;
			}
			return new JsonObject { ["action"] = action, ["player"] = bound.ToString() };
		}

		private void Apply(PlayerRecord player, JsonObject command)
		{
			switch ((string)command["cmd"])
			{
				case "init_state":
					JsonObject state = InitState();
					state["buildings"]["extractor_t"]["start"] = command["ts"].DeepClone();
					state["buildings"]["extractor_u"]["start"] = command["ts"].DeepClone();
					player.SetState(state);
					break;
				case "funnel_checkpoint":
					player.UpdateState(s =>
					{
						if (!(s["funnels"] is JsonObject))
						{
							s["funnels"] = new JsonObject { ["tutorials"] = new JsonArray() };
						}
						s["funnels"]["checkpoint"] = command["id"].DeepClone();
					});
					break;
			}
		}
	}

	public class StatPost
	{
		public StatPost(string method, string path, Dictionary<string, string> fields)
		{
			Method = method;
			Path = path;
			Fields = fields;
		}

		public string Method { get; }

		public string Path { get; }

		public Dictionary<string, string> Fields { get; }
	}
}
