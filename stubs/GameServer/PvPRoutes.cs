// Stand-in for the game's PvP service: opponents, rankings, battle log and results, and the PvP commands' effects on the kept state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class PvPRoutes
	{
		private static readonly object _lock = new object();
		private static readonly List<JsonObject> _log = new List<JsonObject>();

		private static JsonNode Config(ServerState state)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "pvp.json")));
		}

		private static int Trophies(PlayerRecord player)
		{
			return (int?)player.CopyState()["player"]?["trophies"] ?? 0;
		}

		// Another player as the opponent lists show them; map is the hash of the defense map that player saved (GET player/map fetches it by "<id>/<hash>").
		private static JsonObject Opponent(PlayerRecord player)
		{
			JsonObject p = player.CopyState()["player"] as JsonObject ?? new JsonObject();
			return new JsonObject { ["player"] = player.Id, ["name"] = (string)p["name"] ?? string.Empty, ["icon"] = (int?)p["icon"] ?? 0, ["trophies"] = (int?)p["trophies"] ?? 0, ["power"] = (int?)p["power"] ?? 0, ["map"] = BattleRoutes.Maps.TryGetValue(player.Id, out string map) ? ServerState.Hash(System.Text.Encoding.UTF8.GetBytes(map)) : string.Empty, ["data"] = string.Empty };
		}

		private static IEnumerable<PlayerRecord> Others(ServerState state, PlayerRecord caller)
		{
			return state.Players.Where(p => p != caller && !string.IsNullOrEmpty(p.Uuid));
		}

		[Route("GET pvp/opponents")]
		private static JsonObject Opponents(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			JsonArray opponents = new JsonArray(Others(state, caller).OrderByDescending(p => p.Id).Take(3).Select(p => (JsonNode)Opponent(p)).ToArray());
			return Server.Success(new JsonObject { ["ranking"] = state.Ranking(), ["trophies"] = Trophies(caller), ["opponents"] = opponents });
		}

		[Route("GET pvp/opponent")]
		private static JsonObject OneOpponent(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			PlayerRecord opponent = state.Find(fields["opponent"]);
			return opponent == null ? null : Server.Success(new JsonObject { ["ranking"] = state.Ranking(), ["trophies"] = Trophies(caller), ["opponent"] = Opponent(opponent) });
		}

		// global and pvp rank the players by trophies, alliances the alliances by their members' trophies; the top ten are listed.
		[Route("GET pvp/ranking")]
		private static JsonObject Ranking(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			string kind = fields["ranking"];
			string name = kind == "global" ? "global" : state.Ranking();
			List<JsonObject> board = state.Players.Where(p => !string.IsNullOrEmpty(p.Uuid)).Select(Opponent).OrderByDescending(o => (int)o["trophies"]).ToList();
			int position = board.FindIndex(o => (int)o["player"] == caller.Id) + 1;
			int allianceTrophies = 0;
			if (kind == "alliances")
			{
				int mine = (int?)caller.CopyState()["player"]?["alliance"] ?? 0;
				board = state.Players.GroupBy(p => (int?)p.CopyState()["player"]?["alliance"] ?? 0).Where(g => g.Key > 0 && AllianceRoutes.Find(g.Key) != null).Select(g =>
				{
					JsonObject a = AllianceRoutes.Find(g.Key);
					return new JsonObject { ["alliance"] = g.Key, ["name"] = a["name"]?.DeepClone(), ["flag"] = a["flag"]?.DeepClone(), ["members"] = g.Count(), ["power"] = g.Sum(p => (int?)p.CopyState()["player"]?["power"] ?? 0), ["trophies"] = g.Sum(Trophies) };
				}).OrderByDescending(o => (int)o["trophies"]).ToList();
				position = board.FindIndex(o => (int)o["alliance"] == mine) + 1;
				allianceTrophies = position > 0 ? (int)board[position - 1]["trophies"] : 0;
			}
			return Server.Success(new JsonObject
			{
				["ranking"] = name,
				["position"] = new JsonObject { [name] = position },
				["trophies"] = new JsonObject { ["global"] = Trophies(caller), [state.Ranking()] = kind == "alliances" ? allianceTrophies : Trophies(caller) },
				["leaderboard"] = new JsonArray(board.Take(10).Select(o => (JsonNode)o).ToArray()),
				["end"] = (int.Parse(state.Ranking()) + 1) * 604800
			});
		}

		[Route("GET pvp/log")]
		private static JsonObject Log(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			string id = caller.Id.ToString();
			JsonArray log;
			lock (_lock)
			{
				log = new JsonArray(_log.Where(e => (string)e["attacker"]["id"] == id || (string)e["defender"]["id"] == id).Select(e => e.DeepClone()).ToArray());
			}
			return Server.Success(new JsonObject { ["log"] = log, ["trophies"] = Trophies(caller), ["ranking"] = state.Ranking() });
		}

		// The attacker's result: trophies move by the pvp config's table for the trophy gap, the defender's log gets the battle and is told at once.
		[Route("POST pvp/result")]
		private static JsonObject Result(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			PlayerRecord defender = state.Find(fields["defender"]);
			if (defender == null)
			{
				return null;
			}
			bool win = fields["result"] == "win";
			int mine = Trophies(caller), his = Trophies(defender);
			JsonObject table = (JsonObject)Config(state)["ranking"];
			JsonNode bet = table.Select(r => new { Key = int.Parse(r.Key), r.Value }).OrderByDescending(r => r.Key).FirstOrDefault(r => mine - his >= r.Key)?.Value ?? table.OrderBy(r => int.Parse(r.Key)).First().Value;
			int change = win ? (int)bet["win"] : -(int)bet["lose"];
			caller.UpdateState(s => s["player"]["trophies"] = Math.Max(0, mine + change));
			defender.UpdateState(s => s["player"]["trophies"] = Math.Max(0, his - change));
			JsonObject a = Opponent(caller), d = Opponent(defender);
			a["id"] = caller.Id.ToString();
			d["id"] = defender.Id.ToString();
			JsonObject entry = new JsonObject
			{
				["id"] = Guid.NewGuid().ToString("N"),
				["attacker"] = a, ["defender"] = d,
				["result"] = win ? "lose" : "win",
				["ts"] = ServerState.Now(),
				["data"] = JsonNode.Parse(fields["data"]),
				["trophies"] = new JsonObject { ["global"] = -change },
				["titans"] = fields.TryGetValue("titans", out string titans) ? JsonNode.Parse(titans) : new JsonArray()
			};
			lock (_lock)
			{
				_log.Add(entry);
			}
			JsonObject push = (JsonObject)entry.DeepClone();
			push["attacker"] = caller.Id;
			push["defender"] = defender.Id;
			Server.Push(defender.Id, "battle", "log", push.ToJsonString());
			return Server.Success(new JsonObject { ["trophies"] = new JsonObject { ["global"] = Math.Max(0, mine + change) } });
		}

		// A scout point spent on the defense building's clock (maps.pvp.start, 0 = full), as DefenseBuilding.ScoutUsed counts it.
		[Command("pvp_scout")]
		private static void Scout(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonNode g = Config(state)["globals"];
			int max = (int)g["scout_max"], every = (int)g["time2scout"], now = (int)command["ts"];
			player.UpdateState(s =>
			{
				int start = (int?)s["maps"]["pvp"]["start"] ?? 0;
				bool full = start == 0 || (now - start) / every >= max;
				s["maps"]["pvp"]["start"] = full ? now - (max - 1) * every : start + every;
			});
		}

		[Command("scout_buy")]
		private static void ScoutBuy(ServerState state, PlayerRecord player, JsonObject command)
		{
			int price = (int)Config(state)["globals"]["scout2c"];
			player.UpdateState(s =>
			{
				s["resources"]["c"] = (int)s["resources"]["c"] - price;
				s["maps"]["pvp"]["start"] = 0;
			});
		}

		// What the defender lost in a battle: the resources, the pieces by id and the artifacts by rarity.
		[Command("pvp_end_defender")]
		private static void EndDefender(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s =>
			{
				foreach (string r in new[] { "t", "u" })
				{
					s["resources"][r] = (int)s["resources"][r] - ((int?)command["resources"]?[r] ?? 0);
				}
				foreach (JsonNode piece in (JsonArray)command["pieces"])
				{
					((JsonObject)s["pieces"]).Remove(piece.ToString());
				}
				foreach (KeyValuePair<string, JsonNode> a in (JsonObject)command["artifacts"])
				{
					s["artifacts"][a.Key] = Math.Max(0, ((int?)s["artifacts"][a.Key] ?? 0) - (int)a.Value);
				}
			});
		}

		// What the attacker took in a battle: the resources, the stolen pieces by id and the artifacts by rarity.
		[Command("pvp_end_attacker")]
		private static void EndAttacker(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s =>
			{
				foreach (string r in new[] { "t", "u" })
				{
					s["resources"][r] = (int)s["resources"][r] + ((int?)command["resources"]?[r] ?? 0);
				}
				foreach (KeyValuePair<string, JsonNode> piece in (JsonObject)command["pieces"] ?? new JsonObject())
				{
					s["pieces"][piece.Key] = piece.Value.DeepClone();
				}
				foreach (KeyValuePair<string, JsonNode> a in (JsonObject)command["artifacts"] ?? new JsonObject())
				{
					s["artifacts"][a.Key] = ((int?)s["artifacts"][a.Key] ?? 0) + (int)a.Value;
				}
			});
		}

		// The prize of the player's position in a finished tournament, kept as claimed.
		[Command("pvp_claim")]
		private static void Claim(ServerState state, PlayerRecord player, JsonObject command)
		{
			string ranking = (string)command["ranking"];
			int position = state.Players.Count(p => !string.IsNullOrEmpty(p.Uuid) && Trophies(p) > Trophies(player)) + 1;
			JsonNode config = Config(state);
			JsonNode prize = ((JsonObject)(config["rewards_" + ranking] ?? config["rewards"])).Where(r => position >= int.Parse(r.Key) && position <= (int)r.Value["position_max"]).Select(r => r.Value).FirstOrDefault();
			player.UpdateState(s =>
			{
				foreach (string r in new[] { "t", "u", "c" })
				{
					s["resources"][r] = (int)s["resources"][r] + ((int?)prize?[r] ?? 0);
				}
				((JsonArray)s["maps"]["pvp"]["rewards"]).Add(ranking);
			});
		}
	}
}
