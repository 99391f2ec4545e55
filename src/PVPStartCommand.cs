/*
 * Builds the pvp_start payload naming the defender, the map string as given and the attacking
 * titans. The titans' uids are parsed to ints and sorted numerically into an array, and ToJSON
 * returns the prebuilt object.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PVPStartCommand : Command
{
	private JSONClass objData;

	public PVPStartCommand(string defender, string map, List<Titan> titans)
	{
		this.id = "pvp_start";
		this.objData = new JSONClass();
		this.ts = Utils.GetTimestamp();
		this.objData["cmd"] = this.id;
		this.objData["defender"] = new JSONData(int.Parse(defender));
		this.objData["map"] = map;

		List<int> uids = new List<int>();
		foreach(Titan t in titans)
		{
			uids.Add(int.Parse(t.uid));
		}
		uids.Sort();

		JSONArray tt = new JSONArray();
		foreach(int u in uids)
		{
			tt.Add(new JSONData(u));
		}

		this.objData["titans"] = tt;
		this.objData["ts"] = new JSONData(this.ts);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
