/*
 * Carries a command with only a name and a timestamp, either read back from JSON or created with
 * the name repair_one.
 */
using SimpleJSON;

public class RepairAllCommand : Command
{
	public RepairAllCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
	}

	public RepairAllCommand ()
	{
		this.id = "repair_one";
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
