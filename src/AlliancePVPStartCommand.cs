/*
 * Builds the alliance PvP start request with the defender id, the map name and the selected
 * titans. The payload is fixed in the constructor and returned by ToJSON as is.
 */
using System.Collections.Generic;
using SimpleJSON;

public class AlliancePVPStartCommand : Command
{
    private JSONClass objData;

    public AlliancePVPStartCommand(string defender, string map, List<Titan> titans)
    {
        id = "apvp_start";
        objData = new JSONClass();
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        objData["defender"] = new JSONData(int.Parse(defender));
        objData["map"] = map;

        List<int> titanIds = new List<int>();
        foreach (Titan titan in titans)
        {
            titanIds.Add(int.Parse(titan.uid));
        }

        // Uids are parsed to ints before sorting so they sort numerically: "10" and "9" become [9,
        // 10]. A non-numeric uid makes int.Parse throw.
        titanIds.Sort();

        JSONArray arr = new JSONArray();
        foreach (int uid in titanIds)
        {
            arr.Add(new JSONData(uid));
        }

        objData["titans"] = arr;
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
