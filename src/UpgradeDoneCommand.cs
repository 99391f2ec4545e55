/*
 * Records the upgrade_done command for a building type, lowercased, with the timestamp taken at
 * construction; ToJSON writes those three fields.
 */
using SimpleJSON;

public class UpgradeDoneCommand : Command
{
	private string building;

	public UpgradeDoneCommand(BuildingType aBuildingType)
	{
		id = "upgrade_done";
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
