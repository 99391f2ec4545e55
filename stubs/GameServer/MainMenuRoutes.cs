// Stand-in for the game's servers: the main menu's command effects on the kept state (extractors, building upgrades, goals, level-up).
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class MainMenuRoutes
	{
		private static JsonNode Data(ServerState state, string file)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, file + ".json")));
		}

		// Adds resources as Player.AddResources does: titanium and uranium no higher than the main base's storage (main_base.json limits), none below 0.
		internal static void AddResources(ServerState state, JsonNode s, int t, int u, int c)
		{
			JsonNode limits = Data(state, "main_base")["limits"][((int)s["buildings"]["main_base"]["level"]).ToString()];
			s["resources"]["t"] = Math.Max(Math.Min((int)s["resources"]["t"] + t, (int)limits["t_max"]), 0);
			s["resources"]["u"] = Math.Max(Math.Min((int)s["resources"]["u"] + u, (int)limits["u_max"]), 0);
			s["resources"]["c"] = Math.Max((int)s["resources"]["c"] + c, 0);
		}

		// Adds what the extractor gathered since its start (its level's rate an hour, up to its max) and starts it again.
		[Command("extractor_collect")]
		private static void ExtractorCollect(ServerState state, PlayerRecord player, JsonObject command)
		{
			string resource = (string)command["resource"];
			int ts = (int)command["ts"];
			JsonNode levels = Data(state, "extractors")[resource];
			player.UpdateState(s =>
			{
				JsonNode extractor = s["buildings"]["extractor_" + resource];
				JsonNode level = levels[((int)extractor["level"]).ToString()];
				double gathered = Math.Min((ts - (int)extractor["start"]) * (int)level["production"] / 3600.0, (int)level["max"]);
				int amount = (int)Math.Round(gathered, MidpointRounding.ToEven);
				AddResources(state, s, resource == "t" ? amount : 0, resource == "u" ? amount : 0, 0);
				extractor["start"] = ts;
			});
		}

		// An upgrade starts: the next level's cost (buildings.json) is taken and its timer set.
		[Command("upgrade_start")]
		private static void UpgradeStart(ServerState state, PlayerRecord player, JsonObject command)
		{
			string building = (string)command["building"];
			JsonNode levels = Data(state, "buildings")[building];
			player.UpdateState(s =>
			{
				JsonNode next = levels[((int)s["buildings"][building]["level"] + 1).ToString()];
				foreach (string resource in new[] { "t", "u", "c" })
				{
					s["resources"][resource] = (int)s["resources"][resource] - (int)next[resource];
				}
				s["buildings"]["up"][building] = (int)command["ts"] + (int)next["time"];
			});
		}

		// An upgrade that ran out (upgrade_done) or was finished at once (upgrade_finish) raises the building's level and ends its timer.
		[Command("upgrade_done")]
		private static void UpgradeDone(ServerState state, PlayerRecord player, JsonObject command)
		{
			string building = (string)command["building"];
			player.UpdateState(s =>
			{
				s["buildings"][building]["level"] = (int)s["buildings"][building]["level"] + 1;
				(s["buildings"]["up"] as JsonObject)?.Remove(building);
			});
		}

		// Speed-up items used on an upgrade (speedups{type: count}) are taken from the player's, those beyond them were bought at
		// their price in credits (items.json), and the timer is shortened by their time; the upgrade ends once its time is reached,
		// or at once when no item was used (the free finish of its last minutes).
		[Command("upgrade_finish")]
		private static void UpgradeFinish(ServerState state, PlayerRecord player, JsonObject command)
		{
			string building = (string)command["building"];
			JsonObject used = command["speedups"] as JsonObject ?? new JsonObject();
			JsonNode items = Data(state, "items")["speedups"];
			bool done = used.Count == 0;
			player.UpdateState(s =>
			{
				JsonNode owned = s["items"]["speedups"];
				JsonNode up = s["buildings"]["up"];
				foreach (var pair in used)
				{
					int count = (int)pair.Value;
					int had = (int?)owned[pair.Key] ?? 0;
					owned[pair.Key] = Math.Max(had - count, 0);
					s["resources"]["c"] = (int)s["resources"]["c"] - Math.Max(count - had, 0) * (int)items[pair.Key]["c"];
					up[building] = ((int?)up[building] ?? 0) - count * (int)items[pair.Key]["time"] * 60;
				}
				done = done || ((int?)up[building] ?? 0) <= (int)command["ts"];
			});
			if (done)
			{
				UpgradeDone(state, player, command);
			}
		}

		// A claimed goal gives its reward (reward_t, reward_u or reward_c in goals.json) and is kept in its group's claimed list
		// (goals.daily, battles, upgrades or titans), which the next log-in reads. A claim in another interval of the day than
		// goals.daily_start first clears the daily goals, as GoalsManager.CheckDeleteProgressDaily does before the client claims.
		[Command("goal_claim")]
		private static void GoalClaim(ServerState state, PlayerRecord player, JsonObject command)
		{
			string group = (string)command["group"];
			int id = (int)command["goal"];
			int ts = (int)command["ts"];
			JsonNode goals = Data(state, "goals");
			JsonNode goal = goals[group][id.ToString()];
			int interval = 86400 / (int)goals["const"]["interval_per_day"];
			player.UpdateState(s =>
			{
				JsonNode kept = s["goals"];
				if ((int)kept["daily_start"] / interval != ts / interval)
				{
					foreach (string param in ((JsonObject)kept["daily_params"]).Select(p => p.Key).ToList())
					{
						kept["daily_params"][param] = 0;
					}
					kept["daily"] = new JsonArray();
					kept["daily_start"] = ts;
				}
				((JsonArray)kept[group]).Add(id);
				AddResources(state, s, (int?)goal["reward_t"] ?? 0, (int?)goal["reward_u"] ?? 0, (int?)goal["reward_c"] ?? 0);
			});
		}

		// The player reaches the next level and gets its rewards (player.json level2xp) as PopupLevelUpRewards gives them: its
		// resources, and its buildings' upgrades: a built building below the level named is set one below it and its upgrade
		// timed from the command (buildings.json), as UpgradeBuilding starts it.
		[Command("player_levelup")]
		private static void PlayerLevelUp(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonNode levels = Data(state, "player")["level2xp"];
			JsonNode buildings = Data(state, "buildings");
			player.UpdateState(s =>
			{
				int level = (int)s["player"]["level"] + 1;
				s["player"]["level"] = level;
				JsonNode reward = levels[level.ToString()];
				foreach (var resource in (JsonObject)reward["resources"])
				{
					int amount = (int)resource.Value;
					AddResources(state, s, resource.Key == "t" ? amount : 0, resource.Key == "u" ? amount : 0, resource.Key == "c" ? amount : 0);
				}
				foreach (var building in (JsonObject)reward["buildings"])
				{
					int current = (int)s["buildings"][building.Key]["level"];
					int target = (int)building.Value;
					if (current > 0 && current < target)
					{
						s["buildings"][building.Key]["level"] = target - 1;
						s["buildings"]["up"][building.Key] = (int)command["ts"] + (int)buildings[building.Key][target.ToString()]["time"];
					}
				}
			});
		}
	}
}
