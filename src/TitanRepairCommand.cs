/*
 * Builds the titan_repair command with the titan's id and the time it was made.
 */
using SimpleJSON;

public class TitanRepairCommand : Command
{
	private int titanId;

	public TitanRepairCommand(Titan titan)
	{
		id = "titan_repair";
		ts = Utils.GetTimestamp();
		// uid is a string; int.Parse throws unless it is a whole number.
		titanId = int.Parse(titan.uid);
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		obj["cmd"] = id;
		obj["titan"] = new JSONData(titanId);
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
