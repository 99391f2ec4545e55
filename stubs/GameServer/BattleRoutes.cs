// Stand-in for the game's servers: the battle scenes' command effects on the kept state (auto-battle points, PvE ends, defense evolutions, ended tutorials) and the saved defense maps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class BattleRoutes
	{
		// Each player's defense map as the defense editor saved it (the scenario text), by player id.
		public static readonly ConcurrentDictionary<int, string> Maps = new ConcurrentDictionary<int, string>();
		[Route("POST player/map")]
		private static JsonObject SaveMap(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			Maps[caller.Id] = fields["map"];
			return Server.Success(new JsonObject());
		}

		// Refilled auto-battle points: the pve config's refill price in credits, and the points' clock starts again (0 = full).
		[Command("autobattle_buy")]
		private static void AutoBattleBuy(ServerState state, PlayerRecord player, JsonObject command)
		{
			int price = (int)JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "pve.json")))["const"]["autobattle2c"];
			player.UpdateState(s =>
			{
				s["resources"]["c"] = (int)s["resources"]["c"] - price;
				s["maps"]["pve"]["start"] = 0;
			});
		}

		// A PvE battle started: the level's cost (pve.json maps[pve].t/u) is taken.
		[Command("pve_start")]
		private static void PveStart(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonNode level = JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "pve.json")))["maps"][command["pve"].ToString()];
			player.UpdateState(s =>
			{
				s["resources"]["t"] = (int)s["resources"]["t"] - (int)level["t"];
				s["resources"]["u"] = (int)s["resources"]["u"] - (int)level["u"];
			});
		}

		// A PvE battle ended: each titan keeps the armour it came back with (titans{uid: armour}). A win adds what EndSequenceManager
		// adds from the level's rewards (pve.json map_new_rewards on a first clear, else map_replay_rewards; the command tells no
		// medal, so the level enters maps.pve.progress with none): titanium and uranium as Player.AddResources adds them, free
		// forge rolls, the player's xp, and the xp shared among the titans still standing to their pilots, each up to the xp of the
		// level that its medals allow (academy.json), as Utils.ManagePilotXP adds it.
		[Command("pve_end")]
		private static void PveEnd(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonNode pve = JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "pve.json")));
			JsonNode academy = JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "academy.json")));
			string level = command["pve"].ToString();
			JsonObject titans = (JsonObject)command["titans"];
			player.UpdateState(s =>
			{
				foreach (var titan in titans)
					s["titans"][titan.Key]["armor"] = (int)titan.Value;
				JsonObject progress = (JsonObject)s["maps"]["pve"]["progress"];
				if (!(bool)command["win"])
					return;
				JsonNode reward = pve[progress.ContainsKey(level) ? "map_replay_rewards" : "map_new_rewards"][level];
				if (!progress.ContainsKey(level))
					progress[level] = 0;
				MainMenuRoutes.AddResources(state, s, (int)reward["t"], (int)reward["u"], 0);
				JsonObject forge = (JsonObject)s["buildings"]["forge"]["types"];
				foreach (var pack in (JsonObject)reward["forge_packages"])
				{
					if (forge[pack.Key] == null)
						forge[pack.Key] = new JsonObject { ["free"] = 0 };
					forge[pack.Key]["free"] = ((int?)forge[pack.Key]["free"] ?? 0) + (int)pack.Value;
				}
				s["player"]["xp"] = (int)s["player"]["xp"] + (int)reward["player_xp"];
				List<string> standing = titans.Where(t => (int)t.Value > 0).Select(t => t.Key).ToList();
				foreach (var pilot in ((JsonObject)s["pilots"]).Where(p => standing.Contains((string)p.Value["titan"])))
				{
					JsonNode data = academy["pilots"][pilot.Key];
					float last = (int)data["level_max"] - 1, max = (int)academy["medals"][((int)pilot.Value["medals"]).ToString()] - 1;
					int maxXp = (int)Math.Round(((int)data["xp_last"] - (int)data["xp_max"]) / (last * last) * max * max + ((int)data["xp_max"] - (int)data["xp_min"]) / last * max + (int)data["xp_min"], MidpointRounding.ToEven);
					pilot.Value["xp"] = Math.Min((int)pilot.Value["xp"] + (int)Math.Round((double)(int)reward["xp"] / standing.Count, MidpointRounding.ToEven), maxXp);
				}
			});
		}

		// The titans defending the player's map: locked.titans_defense (uids as text), which the next log-in reads.
		[Command("titans_defending")]
		private static void TitansDefending(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s => s["locked"]["titans_defense"] = new JsonArray(((JsonArray)command["titans"]).Select(t => (JsonNode)t.ToString()).ToArray()));
		}

		// A context tutorial seen to its end: kept in funnels.tutorials, which the next log-in reads.
		[Command("tutorial_end")]
		private static void TutorialEnd(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s =>
			{
				JsonArray tutorials = (JsonArray)s["funnels"]["tutorials"];
				if (!tutorials.Any(t => (string)t == (string)command["tutorial"]))
					tutorials.Add((string)command["tutorial"]);
			});
		}

		// Points added to the defenses' evolutions: points{turret{evo (from 1): points}} add to buildings.defense.defenses[turret][evo - 1].
		[Command("defense_upgrade")]
		private static void DefenseUpgrade(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s =>
			{
				JsonObject defenses = (JsonObject)s["buildings"]["defense"]["defenses"];
				foreach (var turret in (JsonObject)command["points"])
				{
					if (defenses[turret.Key] == null)
						defenses[turret.Key] = new JsonArray();
					JsonArray evos = (JsonArray)defenses[turret.Key];
					foreach (var evo in (JsonObject)turret.Value)
					{
						int index = int.Parse(evo.Key) - 1;
						while (evos.Count <= index)
							evos.Add(0);
						evos[index] = (int)evos[index] + (int)evo.Value;
					}
				}
			});
		}

		// The defenses' points given back: each turret's evolutions cleared to the first one's 0, for the defense config's reset_points_credits.
		[Command("defense_buy")]
		private static void DefenseBuy(ServerState state, PlayerRecord player, JsonObject command)
		{
			int price = (int)JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "defense.json")))["const"]["reset_points_credits"];
			player.UpdateState(s =>
			{
				JsonObject defenses = (JsonObject)s["buildings"]["defense"]["defenses"];
				foreach (string turret in defenses.Select(d => d.Key).ToList())
					defenses[turret] = new JsonArray(0);
				s["resources"]["c"] = (int)s["resources"]["c"] - price;
			});
		}
	}
}
