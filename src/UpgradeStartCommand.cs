/*
 * Holds the upgrade_start command: the building type's lowercased name and a timestamp fixed in
 * the constructor, both written out by ToJSON.
 */
using SimpleJSON;

public class UpgradeStartCommand : Command
{
	private string building;

	public UpgradeStartCommand(BuildingType aBuildingType)
	{
		id = "upgrade_start";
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
