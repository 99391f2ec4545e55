/*
 * Builds the titan_start_repair command with the titan's id and the time it was made.
 */
using SimpleJSON;

public class TitanStartRepairCommand : Command
{
	private int titanId;

	public TitanStartRepairCommand(Titan titan)
	{
		id = "titan_start_repair";
		ts = Utils.GetTimestamp();
		titanId = int.Parse(titan.uid);
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		// The command is sent as {cmd, titan, ts}.
		obj["cmd"] = id;
		obj["titan"] = new JSONData(titanId);
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
