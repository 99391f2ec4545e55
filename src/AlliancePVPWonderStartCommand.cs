/*
 * Starts a wonder attack. The payload is built once in the constructor, and ToJSON returns that
 * instance.
 */
using System.Collections.Generic;
using SimpleJSON;

public class AlliancePVPWonderStartCommand : Command
{
    private JSONClass objData;

    public AlliancePVPWonderStartCommand(List<Titan> titans)
	{
        id = "pva_start";
        objData = new JSONClass();
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;

        // With a null or empty list, the "titans" key is left out entirely rather than sent as an
        // empty array. Otherwise the uids are parsed and sorted numerically.
        if (titans != null && titans.Count > 0)
        {
            List<int> titanIds = new List<int>();
            foreach (Titan titan in titans)
            {
                titanIds.Add(int.Parse(titan.uid));
            }

            titanIds.Sort();

            JSONArray arr = new JSONArray();
            foreach (int uid in titanIds)
            {
                arr.Add(new JSONData(uid));
            }

            objData["titans"] = arr;
        }

        objData["ts"] = new JSONData(ts);
	}

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
