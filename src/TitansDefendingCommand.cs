/*
 * Builds the titans_defending command: the given titan ids go out as a JSON array under titans,
 * with the timestamp.
 */
using System.Collections.Generic;
using SimpleJSON;

public class TitansDefendingCommand : Command
{
	private List<int> titans;

	public TitansDefendingCommand(List<int> aTitans)
	{
		id = "titans_defending";
		ts = Utils.GetTimestamp();
		// The list is kept, not copied, so changes made before ToJSON show in the array.
		titans = aTitans;
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		JSONArray list = new JSONArray();
		foreach (int titan in titans)
		{
			list.Add(new JSONData(titan));
		}
		obj["cmd"] = id;
		obj["titans"] = list;
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
