// Stand-in for the game's alliance service: the alliances, their members and ranks, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class AllianceRoutes
	{
		private static readonly object _lock = new object();
		private static readonly Dictionary<int, JsonObject> _alliances = new Dictionary<int, JsonObject>();
		private static readonly List<JsonObject> _messages = new List<JsonObject>();
		private static readonly string[] _common = { "player", "device", "uuid", "release", "platform", "os", "_method" };

		public static JsonObject Find(int id)
		{
			lock (_lock) { return _alliances.TryGetValue(id, out JsonObject alliance) ? (JsonObject)alliance.DeepClone() : null; }
		}

		public static int RankOf(int id, PlayerRecord player)
		{
			JsonObject alliance = Find(id);
			return Enumerable.Range(1, 4).FirstOrDefault(r => alliance["rank_" + r].AsArray().Any(m => (string)m == player.Id.ToString()));
		}

		private static bool NameTaken(string name, int except)
		{
			return name != null && _alliances.Values.Any(a => (int)a["alliance"] != except && (string)a["name"] == name);
		}

		private static void SetAlliance(PlayerRecord player, int id)
		{
			player.UpdateState(s => s["player"]["alliance"] = id);
		}

		[Route("POST alliance/state")]
		public static JsonObject Create(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				if (NameTaken(fields["name"], 0))
				{
					return Server.Success(new JsonObject { ["unique"] = false });
				}
				int id = _alliances.Count + 1;
				_alliances[id] = new JsonObject
				{
					["alliance"] = id, ["name"] = fields["name"], ["motto"] = fields["motto"], ["lang"] = int.Parse(fields["lang"]),
					["flag"] = fields["flag"], ["open"] = fields["open"], ["level"] = 1, ["power"] = 0, ["wonders"] = 0, ["map"] = string.Empty,
					["resources"] = new JsonObject { ["t"] = 0, ["u"] = 0, ["b"] = 0 }, ["war_map"] = new JsonArray(),
					["rank_1"] = new JsonArray(caller.Id.ToString()), ["rank_2"] = new JsonArray(), ["rank_3"] = new JsonArray(), ["rank_4"] = new JsonArray()
				};
				SetAlliance(caller, id);
				return Server.Success(new JsonObject { ["unique"] = true, ["alliance"] = id });
			}
		}

		// The edit names only what changed.
		[Route("PUT alliance/state")]
		public static JsonObject Modify(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject alliance = _alliances[int.Parse(fields["alliance"])];
				string name;
				if (fields.TryGetValue("name", out name) && NameTaken(name, (int)alliance["alliance"]))
				{
					return Server.Success(new JsonObject { ["unique"] = false });
				}
				foreach (string key in new[] { "name", "motto", "flag", "open" }.Where(fields.ContainsKey))
				{
					alliance[key] = fields[key];
				}
				if (fields.ContainsKey("lang"))
				{
					alliance["lang"] = int.Parse(fields["lang"]);
				}
				return Server.Success(new JsonObject { ["unique"] = true });
			}
		}

		[Route("GET alliance/state")]
		public static JsonObject State(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject alliance = _alliances[int.Parse(fields["alliance"])];
				JsonObject players = new JsonObject();
				foreach (string member in Enumerable.Range(1, 4).SelectMany(r => alliance["rank_" + r].AsArray().Select(m => (string)m)))
				{
					JsonObject player = state.Find(member).Settings();
					player["power"] = (int?)state.Find(member).CopyState()["player"]["power"] ?? 0;
					players[member] = player;
				}
				JsonObject shown = (JsonObject)alliance.DeepClone();
				shown["power"] = players.Sum(p => (int)p.Value["power"]);
				// From the war's second step the alliances that joined it face each other on one map.
				if ((int)War["step"] >= 2 && ((bool?)alliance["joined_war"] ?? false))
				{
					shown["war_map"] = new JsonArray(_alliances.Values.Where(a => (bool?)a["joined_war"] ?? false).Select(a => (JsonNode)new JsonObject
					{
						["alliance"] = a["alliance"].DeepClone(), ["name"] = a["name"].DeepClone(), ["level"] = a["level"].DeepClone(), ["flag"] = a["flag"].DeepClone(), ["flags"] = 0
					}).ToArray());
				}
				return Server.Success(new JsonObject
				{
					["alliance"] = shown, ["players"] = players,
					["war"] = War.DeepClone(), ["joined_war"] = (bool?)alliance["joined_war"] ?? false, ["wonder"] = War["wonder"].DeepClone()
				});
			}
		}

		private static void Leave(PlayerRecord player, int id)
		{
			JsonObject alliance = _alliances[id];
			for (int rank = 1; rank <= 4; rank++)
			{
				JsonArray members = alliance["rank_" + rank].AsArray();
				members.Remove(members.FirstOrDefault(m => (string)m == player.Id.ToString()));
			}
			SetAlliance(player, 0);
		}

		// A new member starts at the lowest rank; one who was in another alliance leaves it.
		private static void Join(PlayerRecord player, int id)
		{
			int old = (int)player.CopyState()["player"]["alliance"];
			if (old != 0)
			{
				Leave(player, old);
			}
			_alliances[id]["rank_4"].AsArray().Add(player.Id.ToString());
			SetAlliance(player, id);
		}

		[Route("PUT alliance/join")]
		public static JsonObject JoinRoute(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				Join(caller, int.Parse(fields["alliance"]));
				return Server.Success(new JsonObject());
			}
		}

		[Route("PUT alliance/leave")]
		public static JsonObject LeaveRoute(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				Leave(caller, int.Parse(fields["alliance"]));
				return Server.Success(new JsonObject());
			}
		}

		private static JsonNode Config(ServerState state)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "alliances.json")));
		}

		private static void Pay(PlayerRecord player, int t, int u)
		{
			player.UpdateState(s =>
			{
				s["resources"]["t"] = (int)s["resources"]["t"] - t;
				s["resources"]["u"] = (int)s["resources"]["u"] - u;
			});
		}

		// Creating or editing an alliance costs cost_edit, which the client takes before it sends this.
		[Command("alliance_edit")]
		private static void AllianceEdit(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonNode cost = Config(state)["cost_edit"];
			Pay(player, (int)cost["t"], (int)cost["u"]);
		}

		// A donation moves the resources from the player to the alliance's funds.
		[Command("fund_send")]
		public static void FundSend(ServerState state, PlayerRecord player, JsonObject command)
		{
			int t = (int?)command["t"] ?? 0, u = (int?)command["u"] ?? 0;
			Pay(player, t, u);
			lock (_lock)
			{
				JsonNode funds = _alliances[(int)player.CopyState()["player"]["alliance"]]["resources"];
				funds["t"] = (int)funds["t"] + t;
				funds["u"] = (int)funds["u"] + u;
			}
		}

		// The client asks once the funds and the members' power reach the next level's requirements (alliances.json "cost").
		[Route("PUT alliance/levelup")]
		public static JsonObject LevelUp(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject alliance = _alliances[(int)caller.CopyState()["player"]["alliance"]];
				alliance["level"] = (int)alliance["level"] + 1;
				return Server.Success(new JsonObject { ["level"] = alliance["level"].DeepClone() });
			}
		}

		// The war that alliances can join now (alliance_wars.json "wars"): step 1 is the days of peace before it. wonder: the alliance that holds the wonder.
		public static readonly JsonObject War = new JsonObject { ["war"] = 1, ["step"] = 1, ["days"] = 0, ["wonder"] = 0 };

		// The alliance joins the coming war; the join cost of its level (alliance_wars.json "cost") comes from its funds.
		[Route("PUT alliance/joinwar")]
		public static JsonObject JoinWar(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject alliance = _alliances[(int)caller.CopyState()["player"]["alliance"]];
				JsonNode cost = JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "alliance_wars.json")))["cost"][((int)alliance["level"]).ToString()];
				JsonNode funds = alliance["resources"];
				if ((int)funds["t"] < (int)cost["t"] || (int)funds["u"] < (int)cost["u"])
				{
					return new JsonObject { ["status"] = "error", ["data"] = "not enough funds" };
				}
				funds["t"] = (int)funds["t"] - (int)cost["t"];
				funds["u"] = (int)funds["u"] - (int)cost["u"];
				alliance["joined_war"] = true;
				return Server.Success(new JsonObject());
			}
		}

		private static readonly Dictionary<int, JsonObject> _locks = new Dictionary<int, JsonObject>();

		// The lock of the alliance's defence map, and in the war's third step the one lock of the wonder (key 0), held by its attacker or its repairing owner.
		private static int LockKey(PlayerRecord caller)
		{
			return (int)War["step"] >= 3 ? 0 : (int)caller.CopyState()["player"]["alliance"];
		}

		// Who edits the map: data.ts is when the holder took it (0 for nobody), data.alliance the holder's alliance.
		[Route("GET alliance/lock")]
		public static JsonObject GetLock(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			int id = LockKey(caller);
			lock (_lock)
			{
				JsonObject held;
				bool taken = _locks.TryGetValue(id, out held);
				return Server.Success(new JsonObject { ["ts"] = taken ? held["ts"].DeepClone() : 0, ["alliance"] = taken ? held["alliance"].DeepClone() : id });
			}
		}

		// The lock is taken when nobody holds it or the holder's edit time (plus the margin) is over.
		[Route("PUT alliance/lock")]
		public static JsonObject PutLock(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			int id = LockKey(caller);
			JsonNode times = JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "alliance_wars.json")))["const"];
			lock (_lock)
			{
				JsonObject held;
				bool free = !_locks.TryGetValue(id, out held) || (int)held["player"] == caller.Id || (int)held["ts"] + (int)times["edit_time"] + (int)times["margin_time"] <= ServerState.Now();
				if (free)
				{
					_locks[id] = held = new JsonObject { ["player"] = caller.Id, ["ts"] = ServerState.Now(), ["alliance"] = caller.CopyState()["player"]["alliance"].DeepClone() };
				}
				return Server.Success(new JsonObject { ["acquired"] = free, ["ts"] = held["ts"].DeepClone() });
			}
		}

		private static readonly Dictionary<string, JsonObject> _maps = new Dictionary<string, JsonObject>();

		// The alliance's defence map by its hash: the layout and the titans placed on it ("<id>_ref": owner_titan).
		[Route("GET alliance/map/edit")]
		public static JsonObject GetMap(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject map;
				return Server.Success(_maps.TryGetValue(fields["map"], out map) ? map.DeepClone() : new JsonObject { ["map"] = new JsonObject(), ["titans"] = new JsonObject() });
			}
		}

		// A saved map gets a new hash; titans lists the ones placed (id, ref) and removed (id) since the last save.
		[Route("POST alliance/map/edit")]
		public static JsonObject SaveMap(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject alliance = _alliances[(int)caller.CopyState()["player"]["alliance"]];
				JsonObject old, titans = _maps.TryGetValue((string)alliance["map"], out old) ? (JsonObject)old["titans"].DeepClone() : new JsonObject();
				foreach (JsonNode titan in JsonNode.Parse(fields["titans"]).AsArray())
				{
					titans.Remove(titan["id"] + "_ref");
					if (titan["ref"] != null)
					{
						titans[titan["id"] + "_ref"] = titan["ref"].DeepClone();
					}
				}
				string hash = (_maps.Count + 1).ToString();
				_maps[hash] = new JsonObject { ["map"] = JsonNode.Parse(fields["map"]), ["titans"] = titans };
				alliance["map"] = hash;
				return Server.Success(new JsonObject { ["map"] = hash });
			}
		}

		// The wonder's turrets that attacks damaged, as the last one left them ("<uid>_armor"); a repair takes them off.
		private static readonly JsonObject _wonder = new JsonObject();

		// The wonder is fought on its owner's defence map.
		[Route("GET alliance/map")]
		public static JsonObject WonderMap(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonObject owner;
				return Server.Success(new JsonObject { ["hash"] = _alliances.TryGetValue((int)War["wonder"], out owner) ? owner["map"].DeepClone() : string.Empty, ["state"] = _wonder.DeepClone() });
			}
		}

		// result: the attacker's turrets left ({uid: armor}), or the ids that the owner repaired ([uid, ...]).
		[Route("POST alliance/map")]
		public static JsonObject WonderResult(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			JsonNode result = JsonNode.Parse(fields["result"]);
			lock (_lock)
			{
				if (result is JsonArray)
				{
					foreach (JsonNode uid in result.AsArray())
					{
						_wonder.Remove(uid + "_armor");
					}
				}
				else
				{
					foreach (KeyValuePair<string, JsonNode> turret in result.AsObject())
					{
						_wonder[turret.Key + "_armor"] = turret.Value.DeepClone();
					}
				}
				return Server.Success(new JsonObject());
			}
		}

		// The attack on the wonder, or its repair, is over: its lock is free.
		[Command("pva_end_attack")]
		private static void WonderAttackEnd(ServerState state, PlayerRecord player, JsonObject command)
		{
			lock (_lock)
			{
				_locks.Remove(0);
			}
		}

		[Command("pva_end_defense")]
		private static void WonderRepairEnd(ServerState state, PlayerRecord player, JsonObject command)
		{
			WonderAttackEnd(state, player, command);
		}

		// A player's defence map that an attack is fought on: player is "<id>_<map hash>" (an alliance war member) or "<id>/<map hash>".
		[Route("GET player/map")]
		public static JsonObject MemberMap(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			string map;
			return BattleRoutes.Maps.TryGetValue(int.Parse(fields["player"].Split('_', '/')[0]), out map) ? Server.Success(new JsonObject { ["map"] = JsonNode.Parse(map) }) : null;
		}

		// An applicant accepted by a member who may accept: the applicant joins at the lowest rank.
		[Route("PUT alliance/accept")]
		public static JsonObject Accept(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				Join(state.Find(fields["member"]), (int)caller.CopyState()["player"]["alliance"]);
				return Server.Success(new JsonObject());
			}
		}

		[Route("PUT alliance/kick")]
		public static JsonObject Kick(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				PlayerRecord member = state.Find(fields["member"]);
				Leave(member, (int)member.CopyState()["player"]["alliance"]);
				return Server.Success(new JsonObject());
			}
		}

		[Route("PUT alliance/rank")]
		public static JsonObject Rank(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				PlayerRecord member = state.Find(fields["member"]);
				int id = (int)member.CopyState()["player"]["alliance"];
				Leave(member, id);
				_alliances[id]["rank_" + int.Parse(fields["rank"])].AsArray().Add(member.Id.ToString());
				SetAlliance(member, id);
				return Server.Success(new JsonObject());
			}
		}

		// The player who bears the name; none is an error.
		[Route("GET player/name")]
		public static JsonObject PlayerByName(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			PlayerRecord named = state.Players.FirstOrDefault(p => (string)p.CopyState()["player"]["name"] == fields["name"]);
			return named == null ? new JsonObject { ["status"] = "error", ["data"] = "no such player" } : Server.Success(new JsonObject { ["id"] = named.Id.ToString() });
		}

		// head p2p: to a player; p2a: to an alliance (to = its id); p2w: to support. The sender's name and icon go with it.
		[Route("POST message")]
		public static JsonObject Send(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			JsonObject message = new JsonObject();
			foreach (KeyValuePair<string, string> field in fields.Where(f => !_common.Contains(f.Key)))
			{
				message[field.Key] = field.Value;
			}
			Keep(caller, message);
			return Server.Success(new JsonObject());
		}

		private static void Keep(PlayerRecord caller, JsonObject message)
		{
			JsonObject player = (JsonObject)caller.CopyState()["player"];
			message["from"] = caller.Id;
			message["name"] = player["name"].DeepClone();
			message["icon"] = player["icon"].DeepClone();
			message["alliance"] = player["alliance"].DeepClone();
			message["ts"] = ServerState.Now();
			message["claimed"] = false;
			lock (_lock)
			{
				message["hash"] = (_messages.Count + 1).ToString();
				_messages.Add(message);
			}
		}

		// Items sent with a letter (resources, pieces by uid, artifacts by name) leave the sender's state and travel in the message.
		[Command("message_send")]
		public static void MessageSend(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonObject message = new JsonObject { ["head"] = "p2p", ["body"] = "item", ["to"] = ((int)command["to"]).ToString(), ["text"] = command["text"].DeepClone(), ["pieces"] = new JsonArray(), ["artifacts"] = command["artifacts"]?.DeepClone() ?? new JsonObject() };
			JsonObject resources = (JsonObject)command["resources"] ?? new JsonObject();
			message["resources"] = new JsonObject { ["t"] = (int?)resources["t"] ?? 0, ["u"] = (int?)resources["u"] ?? 0, ["c"] = 0 };
			Pay(player, (int)message["resources"]["t"], (int)message["resources"]["u"]);
			player.UpdateState(s =>
			{
				foreach (JsonNode uid in command["pieces"]?.AsArray() ?? new JsonArray())
				{
					message["pieces"].AsArray().Add(s["pieces"][uid.ToString()].DeepClone());
					s["pieces"].AsObject().Remove(uid.ToString());
				}
				foreach (KeyValuePair<string, JsonNode> artifact in message["artifacts"].AsObject())
				{
					s["artifacts"][artifact.Key] = (int)s["artifacts"][artifact.Key] - (int)artifact.Value;
				}
			});
			Keep(player, message);
		}

		// The receiver takes the items of the message, the pieces under the uids its client gave them.
		[Command("message_claim")]
		public static void MessageClaim(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonObject message;
			lock (_lock)
			{
				message = _messages.First(m => (string)m["hash"] == (string)command["hash"]);
				message["claimed"] = true;
			}
			JsonArray uids = command["pieces"]?.AsArray() ?? new JsonArray();
			player.UpdateState(s =>
			{
				foreach (string resource in new[] { "t", "u", "c" })
				{
					s["resources"][resource] = (int)s["resources"][resource] + ((int?)message["resources"]?[resource] ?? 0);
				}
				for (int i = 0; i < uids.Count; i++)
				{
					s["pieces"][uids[i].ToString()] = message["pieces"][i].DeepClone();
				}
				foreach (KeyValuePair<string, JsonNode> artifact in message["artifacts"]?.AsObject() ?? new JsonObject())
				{
					s["artifacts"][artifact.Key] = ((int?)s["artifacts"][artifact.Key] ?? 0) + (int)artifact.Value;
				}
			});
		}

		// alliance=<id>: the alliance's messages; log=true: the battle log; otherwise what was sent to the caller.
		[Route("GET messages")]
		public static JsonObject Messages(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			string alliance;
			Func<JsonObject, bool> wanted = fields.TryGetValue("alliance", out alliance)
				? m => (string)m["head"] == "p2a" && (string)m["to"] == alliance
				: fields.ContainsKey("log") ? (Func<JsonObject, bool>)(m => false) : m => (string)m["head"] != "p2a" && (string)m["to"] == caller.Id.ToString();
			lock (_lock)
			{
				return Server.Success(new JsonArray(_messages.Where(wanted).Select(m => m.DeepClone()).ToArray()));
			}
		}

		// Chat over the commands socket: a line goes to every connected player of the room (the sender too:
		// the client shows its own lines as they come back); "log" answers a room's last lines.
		public static JsonObject Chat(ServerState state, PlayerRecord player, JsonObject message)
		{
			string type = (string)message["type"];
			int alliance = (int)player.CopyState()["player"]["alliance"];
			if (type == "log")
			{
				string room = (string)message["data"]["room"];
				lock (_lock)
				{
					JsonNode[] lines = room != "global" && alliance == 0 ? new JsonNode[0] : Lines(room, alliance).Select(l => l.DeepClone()).ToArray();
					return new JsonObject { ["channel"] = "chat", ["type"] = "log", ["data"] = new JsonObject { ["room"] = room, ["msgs"] = new JsonArray(lines) } };
				}
			}
			if (type != "global" && alliance == 0)
			{
				return null;
			}
			JsonObject sender = (JsonObject)player.CopyState()["player"];
			JsonObject line = new JsonObject { ["msg"] = message["data"]["msg"].DeepClone(), ["ts"] = ServerState.Now(), ["player"] = player.Id, ["icon"] = sender["icon"].DeepClone(), ["name"] = sender["name"].DeepClone() };
			lock (_lock)
			{
				List<JsonObject> lines = Lines(type, alliance);
				lines.Add(line);
				if (lines.Count > 100)
				{
					lines.RemoveAt(0);
				}
			}
			foreach (PlayerRecord listener in state.Players.Where(p => type == "global" || (int)p.CopyState()["player"]["alliance"] == alliance))
			{
				Server.Push(listener.Id, "chat", type, line.ToJsonString());
			}
			return null;
		}

		private static readonly Dictionary<string, List<JsonObject>> _rooms = new Dictionary<string, List<JsonObject>>();

		private static List<JsonObject> Lines(string room, int alliance)
		{
			string key = room == "global" ? room : room + ":" + alliance;
			List<JsonObject> lines;
			if (!_rooms.TryGetValue(key, out lines))
			{
				_rooms[key] = lines = new List<JsonObject>();
			}
			return lines;
		}

		private static readonly List<int> _reported = new List<int>();

		public static IReadOnlyList<int> Reported
		{
			get { lock (_lock) { return _reported.ToList(); } }
		}

		// A report names the player (p) whom someone reports from the chat.
		[Route("GET player/report")]
		public static JsonObject Report(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				_reported.Add(int.Parse(fields["p"]));
			}
			return Server.Success(new JsonObject());
		}

		[Route("GET alliances")]
		public static JsonObject List(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			lock (_lock)
			{
				JsonArray list = new JsonArray();
				foreach (JsonObject a in _alliances.Values)
				{
					list.Add(new JsonObject
					{
						["alliance"] = a["alliance"].DeepClone(), ["name"] = a["name"].DeepClone(), ["level"] = a["level"].DeepClone(), ["flag"] = a["flag"].DeepClone(),
						["power"] = a["power"].DeepClone(), ["open"] = a["open"].DeepClone(), ["lang"] = a["lang"].DeepClone(),
						["members"] = Enumerable.Range(1, 4).Sum(r => a["rank_" + r].AsArray().Count)
					});
				}
				return Server.Success(list);
			}
		}
	}
}
