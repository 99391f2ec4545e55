/*
 * Carries titan_disassemble for one titan id, either read from a received JSON object or taken
 * from a Titan whose uid is parsed as an int; ToJSON rebuilds the payload on each call.
 */
using SimpleJSON;

public class TitanDisassembleCommand : Command
{
	private int titanId;

	public TitanDisassembleCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.titanId = objData["titan"].AsInt;
	}

	public TitanDisassembleCommand (Titan titan)
	{
		this.id = "titan_disassemble";
		this.ts = Utils.GetTimestamp();
		this.titanId = int.Parse(titan.uid);
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["titan"] = new JSONData(this.titanId);
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
