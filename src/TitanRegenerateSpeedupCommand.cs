/*
 * Carries titan_regenerate_speedup for one titan id, either read from JSON or parsed from a
 * Titan's uid; ToJSON writes a fresh object with ts, cmd and titan.
 */
using SimpleJSON;
using UnityEngine;

public class TitanRegenerateSpeedupCommand : Command
{
	private int titanId;

	public TitanRegenerateSpeedupCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.titanId = objData["titan"].AsInt;
	}

	public TitanRegenerateSpeedupCommand (Titan titan)
	{
		Debug.Log("pq");
		this.id = "titan_regenerate_speedup";
		this.ts = Utils.GetTimestamp();
		// int.Parse throws FormatException when the titan's uid is not numeric.
		this.titanId = int.Parse(titan.uid);
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["ts"] = new JSONData(this.ts);
		objData["cmd"] = this.id;
		objData["titan"] = new JSONData(this.titanId);

		return objData;
	}
}
