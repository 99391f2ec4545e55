/*
 * Prebuilds the pvp_scout payload with its timestamp; the command name is written only into the
 * payload, and id is not assigned.
 */
using SimpleJSON;

public class ScoutCommand : Command
{
	private JSONClass objData = new JSONClass();

	public ScoutCommand()
	{
		this.ts = Utils.GetTimestamp();
		objData = new JSONClass();
		objData["cmd"] = "pvp_scout";
		objData["ts"] = new JSONData(this.ts);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
