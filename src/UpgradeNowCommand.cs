/*
 * Holds the upgrade_now command: the building type's lowercased name and a timestamp fixed in the
 * constructor, both written out by ToJSON.
 */
using SimpleJSON;

public class UpgradeNowCommand : Command
{
	private string building;

	public UpgradeNowCommand(BuildingType aBuildingType)
	{
		id = "upgrade_now";
		ts = Utils.GetTimestamp();
		building = aBuildingType.ToString().ToLower();
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		obj["cmd"] = id;
		obj["building"] = building;
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
