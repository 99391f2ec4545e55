/*
 * Carries resources_add with two integer amounts, t and u, either rebuilt from a received JSON
 * object or set directly; ToJSON writes a fresh object from the fields on each call.
 */
using SimpleJSON;

public class ResourcesAddCommand : Command
{
	private int t;
	private int u;

	public ResourcesAddCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.t = objData["t"].AsInt;
		this.u = objData["u"].AsInt;
	}

	public ResourcesAddCommand (int aT, int aU)
	{
		this.id = "resources_add";
		this.ts = Utils.GetTimestamp();
		this.t = aT;
		this.u = aU;
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["ts"] = new JSONData(this.ts);
		objData["t"] = new JSONData(this.t);
		objData["u"] = new JSONData(this.u);

		return objData;
	}
}
