/*
 * Sends skillpoint_buy with only the command name and the timestamp taken at construction.
 */
using SimpleJSON;

public class SkillPointsCommand : Command
{
	public SkillPointsCommand ()
	{
		this.id = "skillpoint_buy";
		this.ts = Utils.GetTimestamp();
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
