/*
 * Builds the upgrade_finish command; the speed-up counts are read from PopupSpeedUpItems once, in
 * the constructor, so later changes there are not sent.
 */
using SimpleJSON;
using System.Collections.Generic;

public class UpgradeFinishCommand : Command
{
	private string building;
	private JSONClass speedups;

	public UpgradeFinishCommand(BuildingType aBuildingType)
	{
		id = "upgrade_finish";
		ts = Utils.GetTimestamp();
		building = aBuildingType.ToString().ToLower();

		// The speed-up items used on the upgrade, as CollectionSpeedupCommand sends them.
		speedups = new JSONClass();
		if (PopupSpeedUpItems.SPEED_UPS_USED != null)
		{
			foreach (KeyValuePair<int, int> pair in PopupSpeedUpItems.SPEED_UPS_USED)
			{
				// Counts not above zero are dropped: {3: 2, 5: 0} gives {"3": 2}.
				if (pair.Value > 0)
				{
					speedups[pair.Key.ToString()] = new JSONData(pair.Value);
				}
			}
		}
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		obj["cmd"] = id;
		obj["building"] = building;
		// No kept counts means no speedups key.
		if (speedups.Count > 0)
			obj["speedups"] = speedups;
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
