/*
 * Builds the defender's pvp_end_defender payload from a battle result. It holds the result's titan
 * part uids, parsed to ints and sorted numerically, a count per artifact name, the two resource
 * values and the result id. The payload is built once, and ToJSON returns it.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PVPReceivedCommand : Command
{
	private JSONClass objData;

	public PVPReceivedCommand(PVPResultData resultData)
	{
		this.id = "pvp_end_defender";
		this.objData = new JSONClass();
		this.ts = Utils.GetTimestamp();

		JSONArray pieces = new JSONArray();

		// Create a list to save all uids
		List<int> uids = new List<int>();
		foreach(PlayerTitanPart part in resultData.titanParts)
		{
			uids.Add(int.Parse(part.uid));
		}
		uids.Sort();

		foreach (int i in uids)
		{
			pieces.Add(new JSONData(i));
		}

		// Handling artifacts
		List<Artifact> drArtifacts = new List<Artifact>();
		JSONClass artifacts = new JSONClass();

		foreach(Artifact a in resultData.artifacts)
		{
			drArtifacts.Add(a);
		}

		// Sorting the list
		drArtifacts.Sort(new System.Comparison<Artifact>(CompareArtifactsOrder));

		// Creating json
		foreach(Artifact a in drArtifacts)
		{
			// Repeats of one name are counted into a single entry, so a list of B, A, A becomes
			// {"A":2,"B":1}; the name sort also fixes the key order.
			if (artifacts.ContainsKey(a.name))
				artifacts[a.name] = new JSONData(artifacts[a.name].AsInt + 1);
			else
				artifacts[a.name] = new JSONData(1);
		}

		JSONClass stats = new JSONClass();
		stats["t"] = new JSONData(resultData.t);
		stats["u"] = new JSONData(resultData.u);

		this.objData["artifacts"] = artifacts;
		this.objData["cmd"] = this.id;
		this.objData["id"] = resultData.id;
		this.objData["pieces"] = pieces;
		this.objData["resources"] = stats;
		this.objData["ts"] = new JSONData(this.ts);
	}

	private int CompareArtifactsOrder(Artifact a, Artifact b)
	{
		return a.name.CompareTo(b.name);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
