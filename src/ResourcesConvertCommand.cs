/*
 * Sends resources_convert with the single integer b2c as given, written alongside the command name
 * and timestamp.
 */
using SimpleJSON;

public class ResourcesConvertCommand : Command
{
	private int b2c;

	public ResourcesConvertCommand (int ab2c)
	{
		this.id = "resources_convert";
		this.ts = Utils.GetTimestamp();
		this.b2c = ab2c;
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["b2c"] = new JSONData(this.b2c);
		objData["cmd"] = this.id;
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
