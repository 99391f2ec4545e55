/*
 * Sends the end of a wonder attack. Each titan's remaining armor goes in as a uid-to-armor object,
 * ordered by Utils.CompareTitansOrder, and the turrets string is passed through unchanged.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;

public class AlliancePVPWonderAttackEndCommand : Command
{
    private JSONClass objData;

    public AlliancePVPWonderAttackEndCommand(List<GameObject> allTitans, string turrets)
	{
        id = "pva_end_attack";
        ts = Utils.GetTimestamp();
        objData = new JSONClass();

        objData["cmd"] = id;

        var titansObj = new JSONClass();

        List<KeyValuePair<String, int>> listTitans = new List<KeyValuePair<string, int>>();

        foreach (GameObject titan in allTitans)
        {
            // Armor is rounded with Mathf.RoundToInt. If two titans share a uid, the value of the
            // later one in sorted order is kept.
            int archHealth = Mathf.RoundToInt(titan.GetComponent<StatsControl>().getCurrentArmor());
            listTitans.Add(new KeyValuePair<String, int>(titan.GetComponent<ObjectID>().titanClass.uid, archHealth));
        }

        listTitans.Sort(Utils.CompareTitansOrder);

        foreach (KeyValuePair<String, int> pair in listTitans)
        {
            titansObj[pair.Key] = new JSONData(pair.Value);
        }

        objData["titans"] = titansObj;
        // turrets is stored as a JSON string value and is not parsed into an object.
        objData["turrets"] = turrets;
        objData["ts"] = new JSONData(ts);
	}

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
