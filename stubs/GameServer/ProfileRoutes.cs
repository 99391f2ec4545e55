// Stand-in for the game's servers: the player's profile calls (settings, profile, info, feedback), the push token and the admin panel's commands.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class ProfileRoutes
	{
		public static readonly ConcurrentDictionary<int, string> PushTokens = new ConcurrentDictionary<int, string>();
		// The name is unique when no other player holds it; "id" names its holder (the caller when free).
		[Route("POST player/settings")]
		private static JsonObject CreateSettings(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			string name;
			fields.TryGetValue("name", out name);
			PlayerRecord holder = name == null ? null : state.Players.FirstOrDefault(p => p != caller && (string)p.CopyState()["player"]["name"] == name);
			if (holder == null)
			{
				caller.UpdateState(s =>
				{
					if (name != null) s["player"]["name"] = name;
					s["player"]["icon"] = int.Parse(fields["icon"]);
				});
			}
			return Server.Success(new JsonObject { ["unique"] = holder == null, ["id"] = (holder ?? caller).Id.ToString() });
		}
		[Route("PUT player/settings")]
		private static JsonObject ChangeSettings(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			return CreateSettings(state, caller, fields);
		}
		[Route("GET player/profile")]
		private static JsonObject Profile(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			JsonObject player = (JsonObject)caller.CopyState()["player"];
			JsonObject data = new JsonObject { ["trophies"] = player["trophies"].DeepClone() };
			if ((int)player["alliance"] != 0) data["alliance"] = Alliance(caller, (int)player["alliance"]);
			return Server.Success(data);
		}
		[Route("GET player/info")]
		private static JsonObject Info(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			PlayerRecord target = state.Find(fields["info"]);
			if (target == null) return null;
			JsonObject s = target.CopyState();
			JsonObject player = (JsonObject)s["player"];
			return Server.Success(new JsonObject
			{
				["defense"] = s["buildings"]["defense"]["level"].DeepClone(),
				["trophies"] = player["trophies"].DeepClone(),
				["power"] = player["power"].DeepClone(),
				["collects"] = ((JsonObject)s["collections"]).Sum(c => ((JsonArray)c.Value).Count),
				["name"] = player["name"].DeepClone(),
				["map"] = target.Settings()["map"].DeepClone(),
				["alliance"] = Alliance(target, (int)player["alliance"])
			});
		}
		// The player's alliance as the profile screens read it; id 0 for none.
		private static JsonObject Alliance(PlayerRecord player, int id)
		{
			JsonObject alliance = id == 0 ? null : AllianceRoutes.Find(id);
			if (alliance == null) return new JsonObject { ["id"] = 0 };
			return new JsonObject { ["id"] = id, ["name"] = alliance["name"].DeepClone(), ["level"] = alliance["level"].DeepClone(), ["flag"] = alliance["flag"].DeepClone(), ["rank"] = AllianceRoutes.RankOf(id, player) };
		}
		[Route("POST player/feedback")]
		private static JsonObject Feedback(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			return Server.Success(new JsonObject { ["message"] = fields["message"] });
		}
		// WWW posts the token as a form with "_method" PUT.
		[Route("POST push_notification/token")]
		private static JsonObject PushToken(ServerState state, PlayerRecord caller, Dictionary<string, string> fields)
		{
			if (fields["_method"] != "PUT") return null;
			PushTokens[caller.Id] = fields["token"];
			return Server.Success(new JsonObject());
		}
		[Command("resources_set")]
		private static void SetResources(ServerState state, PlayerRecord player, JsonObject command)
		{
			player.UpdateState(s =>
			{
				foreach (string r in new[] { "t", "u", "c" }) s["resources"][r] = command[r].DeepClone();
			});
		}
		// The player starts over: the new player's state, the first tutorial still to play.
		[Command("player_reset")]
		private static void ResetPlayer(ServerState state, PlayerRecord player, JsonObject command)
		{
			JsonObject fresh = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(state.DataFolder, "init_state.json")));
			fresh["buildings"]["extractor_t"]["start"] = 0;
			fresh["buildings"]["extractor_u"]["start"] = 0;
			player.SetState(fresh);
		}
	}
}
