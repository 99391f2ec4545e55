/*
 * Represents a "pve_start" request: a PvE id and the numeric uids of the chosen titans, either
 * read from server JSON or taken from Titan objects. ToJSON rebuilds the titans array in stored
 * order on every call, without sorting.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEStartCommand : Command
{
    int       pve;
    List<int> titans;

    //read serverData
    public PVEStartCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        pve     = objData["pve"].AsInt;
        titans = new List<int>();
        // Each array element is read as an integer id.
        foreach(JSONNode titanNode in objData["titans"].AsArray)
        {
            titans.Add(titanNode.AsInt);
        }
    }

    public PVEStartCommand(int aPve, List<Titan> aTitans)
    {
        id          = "pve_start";
        ts          = Utils.GetTimestamp();
        pve         = aPve;
        titans      = new List<int>();
        foreach(Titan titan in aTitans)
        {
            // uids must be numeric; int.Parse throws FormatException otherwise.
            titans.Add(int.Parse(titan.uid));
        }
    }

    
    public override JSONClass ToJSON()
    {
        JSONClass objData = new JSONClass();
        objData["cmd"] = id;
        JSONArray titansA = new JSONArray();
        foreach(int i in titans)
        {
            titansA.Add(new JSONData(i));
        }

        objData["pve"] = new JSONData(pve);
        objData["titans"] = titansA;
        objData["ts"] = new JSONData(ts);

        return objData;
    }
}
