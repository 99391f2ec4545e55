/*
 * Prebuilds the scout_buy payload with its timestamp; the command name is written only into the
 * payload, and id is not assigned.
 */
using SimpleJSON;

public class ScoutBuyCommand : Command
{
	private JSONClass objData = new JSONClass();
	
	public ScoutBuyCommand()
	{
		this.ts = Utils.GetTimestamp();
		objData = new JSONClass();
		objData["cmd"] = "scout_buy";
		objData["ts"] = new JSONData(this.ts);
	}
	
	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
