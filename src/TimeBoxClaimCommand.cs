/*
 * Builds the timebox_claim payload for a box id once; ToJSON logs it and returns it.
 */
using SimpleJSON;
using UnityEngine;

public class TimeBoxClaimCommand : Command
{
	private JSONClass objData;

	public TimeBoxClaimCommand(int boxId, PlayerTitanPart ptp)
	{
		this.objData = new JSONClass();
		this.id = "timebox_claim";
		this.ts = Utils.GetTimestamp();
		this.objData["cmd"] = this.id;
		this.objData["id"] = new JSONData(boxId);
		// The piece key is added only when a part is given, as that part's uid parsed to an int.
		if (ptp != null)
		{
			this.objData["piece"] = new JSONData(int.Parse(ptp.uid));
		}
		this.objData["ts"] = new JSONData(this.ts);
	}

	public override JSONClass ToJSON ()
	{
		Debug.Log(this.objData.ToString ());
		return objData;
	}
}
