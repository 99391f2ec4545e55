using SimpleJSON;

public class UpgradeFinishCommand : Command
{
	private string building;

	public UpgradeFinishCommand(BuildingType aBuildingType)
	{
		id = "upgrade_finish";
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
