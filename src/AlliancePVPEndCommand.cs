/*
 * Reports the end of an alliance PvP fight. The constructor gathers each titan's remaining armor
 * and each turret's damage, sorts both and fixes the payload. ToJSON returns that same instance on
 * every call.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;

public class AlliancePVPEndCommand : Command
{
    private JSONClass objData;

    public AlliancePVPEndCommand(string pvp, ObmelorDictionary<string, int> aTurrets, List<GameObject> allTitans, bool aWin, bool retreat)
    {
        id = "apvp_end";
        ts = Utils.GetTimestamp();
        objData = new JSONClass();

        var titansObj = new JSONClass();

        List<KeyValuePair<String, int>> listTitans = new List<KeyValuePair<string, int>>();

        // Each titan is keyed by its class uid, with its armor rounded to the nearest int, so 47.6
        // becomes 48. Titans sharing a uid overwrite one another in titansObj, and the last one in
        // sorted order wins.
        foreach (GameObject titan in allTitans)
        {
            int archHealth = Mathf.RoundToInt(titan.GetComponent<StatsControl>().getCurrentArmor());
            listTitans.Add(new KeyValuePair<String, int>(titan.GetComponent<ObjectID>().titanClass.uid, archHealth));
        }

        listTitans.Sort(Utils.CompareTitansOrder);

        foreach (KeyValuePair<String, int> pair in listTitans)
        {
            titansObj[pair.Key] = new JSONData(pair.Value);
        }

        var turretsObj = new JSONClass();

        List<string> tKeys = new List<string>();

        foreach (string key in aTurrets.Keys)
        {
            tKeys.Add(key);
        }

        // Turret uids sort as strings, so "10" comes before "9".
        tKeys.Sort();

        foreach (var uid in tKeys)
        {
            var damage = aTurrets[uid];
            turretsObj.Add(uid, new JSONData(damage));
        }

        objData["cmd"] = id;
        // pvp must have the form "defender_map": "12_north" gives defender 12 and map "north".
        // int.Parse throws if the first part is not numeric.
        objData["defender"] = new JSONData(int.Parse(pvp.Split('_')[0]));
        objData["map"] = pvp.Split('_')[1];

        // The retreat flag is reported only for a loss.
        if (!aWin)
        {
            objData["retreat"] = new JSONData(retreat);
        }

        objData["titans"] = titansObj;
        objData["ts"] = new JSONData(ts);
        objData["turrets"] = turretsObj;
        objData["win"] = new JSONData(aWin);
    }

    private int CompareArtifactsOrder(Artifact a, Artifact b)
    {
        return a.name.CompareTo(b.name);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
