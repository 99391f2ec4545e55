/*
 * Builds the pvp_claim payload once in the constructor, and ToJSON returns that same object on
 * every call.
 */
using SimpleJSON;

public class PVPClaimCommand : Command
{
	private JSONClass objData = new JSONClass();

	public PVPClaimCommand(string ranking, PlayerTitanPart ptp)
	{
		this.ts = Utils.GetTimestamp();
		objData = new JSONClass();
		objData["cmd"] = new JSONData("pvp_claim");

		JSONArray parts = new JSONArray();
		// With no part given, pieces is sent as an empty array rather than left out.
		if (ptp != null)
		{
			parts.Add(new JSONData(int.Parse(ptp.uid)));
		}

		objData["pieces"] = parts;
		objData["ranking"] = ranking;
		objData["ts"] = new JSONData(this.ts);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
