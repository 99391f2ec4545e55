/*
 * Carries the pilot_unlock command for one pilot name, stamped with its creation time and rebuilt
 * as JSON on each ToJSON call.
 */
using SimpleJSON;

public class PilotUnlockCommand : Command
{
	private string pilot;

	public PilotUnlockCommand (string aPilot)
	{
		this.id = "pilot_unlock";
		this.ts = Utils.GetTimestamp();
		this.pilot = aPilot;
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["pilot"] = this.pilot;
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
