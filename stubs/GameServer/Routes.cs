// Stand-in for the game's servers: the table of game-service routes and command effects, gathered from the [Route] and [Command] methods of this assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

namespace GameServer
{
	// A game/PvP/alliance service call, "METHOD endpoint" (e.g. "PUT alliance/join"): (state, caller, fields) -> reply, null for 404.
	[AttributeUsage(AttributeTargets.Method)]
	public class RouteAttribute : Attribute
	{
		public RouteAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	// What a command packet's command (by its "cmd") changes in the player's kept state: (state, player, command).
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public CommandAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public static class Routes
	{
		private static readonly Dictionary<string, MethodInfo> _routes = Gather<RouteAttribute>(a => a.Name);
		private static readonly Dictionary<string, MethodInfo> _commands = Gather<CommandAttribute>(a => a.Name);

		private static Dictionary<string, MethodInfo> Gather<T>(Func<T, string> name) where T : Attribute
		{
			return typeof(Routes).Assembly.GetTypes()
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where(m => m.GetCustomAttribute<T>() != null)
				.ToDictionary(m => name(m.GetCustomAttribute<T>()));
		}

		public static JsonObject Call(ServerState state, PlayerRecord caller, string method, string endpoint, Dictionary<string, string> fields)
		{
			MethodInfo route;
			return _routes.TryGetValue(method + " " + endpoint, out route) ? (JsonObject)route.Invoke(null, new object[] { state, caller, fields }) : null;
		}

		public static void Apply(ServerState state, PlayerRecord player, JsonObject command)
		{
			MethodInfo effect;
			if (_commands.TryGetValue((string)command["cmd"], out effect))
			{
				effect.Invoke(null, new object[] { state, player, command });
			}
		}
	}
}
