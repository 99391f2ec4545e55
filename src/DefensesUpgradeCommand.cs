/*
 * Sends defense upgrade points as a nested object that maps turret uid to slot index to value,
 * with both levels written in sorted key order.
 */
using System.Collections.Generic;
using SimpleJSON;

public class DefensesUpgradeCommand : Command
{
    private JSONClass objData = new JSONClass();

    public DefensesUpgradeCommand(Dictionary<string, Dictionary<int, int>> dic)
    {
        ts   = Utils.GetTimestamp();

        objData = new JSONClass();

        var pointsObj = new JSONClass();
       
        List<string> keys = new List<string>();

        foreach (string uid in dic.Keys)
        {
            keys.Add(uid);
        }

        // Turret uids sort as strings, while slot indexes sort as ints before becoming string
        // keys, so {"7": {2:3, 0:5}} becomes {"7": {"0":5, "2":3}}.
        keys.Sort();

        foreach (string uid in keys)
        {
            var turretObj = new JSONClass();
            List<int> indexes = new List<int>();
            // A turret with an empty inner dictionary still gets an empty object.
            foreach (int index in dic[uid].Keys)
            {
                indexes.Add(index);
            }

            indexes.Sort();

            foreach (int index in indexes)
            {
                turretObj[index.ToString()] = new JSONData(dic[uid][index]);
            }
            
            pointsObj[uid] = turretObj;
        }

        objData["cmd"] = "defense_upgrade";
        objData["points"] = pointsObj;
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
