/*
 * Records a "pve_end" result: each titan's remaining armor keyed by uid, the damage for each
 * turret keyed by name, and win and retreat flags. The constructor gathers and orders both maps.
 * ToJSON puts them together with cmd, pve and ts into a new object on each call.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEEndCommand : Command
{
    int                pve_id;
    JSONClass          _titans;
    JSONClass          turrets;
    bool               win;
    bool               retreat;

    public PVEEndCommand(int aPveId, List<GameObject> titans, ObmelorDictionary<string, int> aTurrets, bool aWin, bool aRetreat)
    {
        id          = "pve_end";
        ts          = Utils.GetTimestamp();
        win         = aWin;
        pve_id      = aPveId;

        int idAux           = 0;
        _titans             = new JSONClass();
        List<KeyValuePair<string, int>> lTitans = new List<KeyValuePair<string, int>>();

        if (titans != null)
        {
            foreach (GameObject titan in titans)
            {
                // Armor is rounded to the nearest integer, so 37.6 becomes 38.
                lTitans.Add(new KeyValuePair<string, int>(titan.GetComponent<ObjectID>().titanClass.uid, Mathf.RoundToInt(titan.GetComponent<StatsControl>().getCurrentArmor())));
            }

            // Entries are inserted in the order Utils.CompareTitansOrder gives; a repeated uid
            // overwrites the earlier value.
            lTitans.Sort(Utils.CompareTitansOrder);
            foreach(KeyValuePair<string, int> pair in lTitans)
            {
                _titans[pair.Key] = new JSONData(pair.Value);
            }
        }

        List<string> lTurrets = new List<string>();
        if(aTurrets != null)
        {
            foreach( string key in aTurrets.Keys)
            {
                lTurrets.Add(key);
            }
        }

        // Sorting the turret names fixes the key order; with a null dictionary the list stays
        // empty and the loop below never touches aTurrets.
        lTurrets.Sort();

        turrets = new JSONClass();

        foreach (string t in lTurrets)
        {
            int dmg = aTurrets[t];

            turrets.Add(t, new JSONData(dmg));
        }

        retreat         = aRetreat;
    }

    public override JSONClass ToJSON()
    {
        JSONClass dataJ = new JSONClass();
        dataJ["cmd"]     = id;
        dataJ["pve"]     = new JSONData(pve_id);
        dataJ["retreat"] = new JSONData(retreat);
        dataJ["titans"]  = _titans;
        dataJ["ts"]      = new JSONData(ts);
        dataJ["turrets"] = turrets;
        dataJ["win"]     = new JSONData(win);

        return dataJ;
    }
}
