// Stand-in for the game's servers: the map tools' server (toolbox), which serves the tools' source files (data/tools) and keeps what they upload.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class ToolsRoutes
	{
		// What the tools uploaded (the form's data), by path (e.g. "config-generator/tw/single_map").
		public static readonly ConcurrentDictionary<string, string> Uploads = new ConcurrentDictionary<string, string>();

		// GET files-manager/tw/source/<name>: the file's text as data.content; a form (sent with _method PUT) is an upload.
		public static JsonObject Call(ServerState state, string method, string path, Dictionary<string, string> fields)
		{
			string data;
			if (method == "POST" && fields.TryGetValue("data", out data))
			{
				Uploads[path] = data;
				return Server.Success(new JsonObject());
			}
			string file = Path.Combine(state.DataFolder, "tools", Path.GetFileName(path) + ".json");
			return method == "GET" && path.StartsWith("files-manager/tw/source/") && File.Exists(file) ? Server.Success(new JsonObject { ["content"] = File.ReadAllText(file) }) : null;
		}
	}
}
