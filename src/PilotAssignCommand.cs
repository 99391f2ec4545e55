/*
 * Carries the pilot_assign command, either rebuilt from a received JSON object or created from a
 * pilot name and a titan; ToJSON writes a fresh object from the fields on every call.
 */
using SimpleJSON;

public class PilotAssignCommand : Command
{
	private string pilot;
	private int titan;

	public PilotAssignCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.pilot = objData["pilot"].Value;
		this.titan = objData["titan"].AsInt;
	}

	public PilotAssignCommand (string aPilot, Titan t)
	{
		this.id = "pilot_assign";
		this.ts = Utils.GetTimestamp();
		this.pilot = aPilot;
		this.titan = int.Parse(t.uid);
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["pilot"] = this.pilot;
		objData["titan"] = new JSONData(this.titan);
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
