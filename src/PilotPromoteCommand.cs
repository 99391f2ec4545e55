/*
 * Carries the pilot_medalup command for one pilot name, built either from an existing JSON object
 * or from the name alone; ToJSON rebuilds the payload from the fields on each call.
 */
using SimpleJSON;

public class PilotPromoteCommand : Command
{
	private string pilot;

	public PilotPromoteCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.pilot = objData["pilot"].Value;
	}

	public PilotPromoteCommand (string aPilot)
	{
		this.id = "pilot_medalup";
		this.ts = Utils.GetTimestamp();
		this.pilot = aPilot;
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["pilot"] = new JSONData(this.pilot);
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
