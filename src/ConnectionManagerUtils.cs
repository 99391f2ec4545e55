/*
 * Holds the config download address formats and writes downloaded configs into the app's
 * persistent data folder. Text configs are saved as name.json and raw bytes as name.gz.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Connection manager utils.
/// </summary>
public static class ConnectionManagerUtils
{
	public const string PrimaryJsonUriFormat = "https://config.example/{0}.json{1}";
	public const string SecondaryJsonUriFormat = "https://config.example/{0}.json";

	public static void SaveJSON(string json, string res, bool overwrite = true)
	{
		var filePath = string.Format("{0}/{1}.json", Application.persistentDataPath, json);

		// With overwrite false, an existing file is kept and nothing is written; by default the
		// file is replaced.
		if (!overwrite && File.Exists(filePath))
		{
			return;
		}

		var writer = new StreamWriter(filePath);
		writer.Write(res);
		writer.Close();
	}

	public static string SaveGZip(string json, byte[] res, bool overwrite = true)
	{
		var filePath = string.Format("{0}/{1}.gz", Application.persistentDataPath, json);

		if (!overwrite && File.Exists(filePath))
		{
			// The path is returned whether or not the file was written, so callers can use it
			// either way.
			return filePath;
		}
		File.WriteAllBytes(filePath, res);

		return filePath;
	}
}
