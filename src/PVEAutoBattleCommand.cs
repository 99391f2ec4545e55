/*
 * Builds a "pve_autobattle" request once, at construction, from a PvE id and the titans'
 * GameObjects, whose ObjectID components supply numeric uids.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEAutoBattleCommand : Command
{
    JSONClass objData;

    public PVEAutoBattleCommand(  int pveId, List<GameObject> titans, int turrets, bool win )
    {
        id      = "pve_autobattle";
        ts      = Utils.GetTimestamp();

        objData = new JSONClass();

        JSONArray titansA = new JSONArray();
        // A null list yields an empty titans array.
        if (titans != null)
        {
            foreach (GameObject titan in titans)
            {
                titansA.Add(new JSONData(int.Parse(titan.GetComponent<ObjectID>().titanClass.uid)));
            }
        }

        JSONArray turretsA = new JSONArray();
        // check is sent only when lastSeed differs from the session id, and it is parsed as an
        // unsigned integer.
        if (ObmelorRandomManager.Instance.lastSeed != ConnectionManager.Instance.sessionID)
            objData["check"] = new JSONData(uint.Parse(ObmelorRandomManager.Instance.lastSeed));
        objData["cmd"]    = id;
        objData["pve"]    = new JSONData(pveId);
        objData["titans"] = titansA;
        // A fresh timestamp is written here rather than the ts field.
        objData["ts"]     = new JSONData(Utils.GetTimestamp());
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
