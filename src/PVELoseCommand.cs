/*
 * Carries a "pve_lose" report: the PvE id, each titan's id and remaining armor, a turret count and
 * a check value. One constructor reads it back from server JSON, and the other builds it from the
 * battle's titan GameObjects and the current lastSeed. ToJSON writes check, cmd, pve, titans, ts
 * and turrets.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVELoseCommand : Command
{
    string         pve_id;
    List<TitanCommandData> _titans;
    int            turrets;
    uint           check; 

    //SERVER DATA
    public PVELoseCommand(JSONClass objData)
    {
        id         = objData["cmd"].Value;
        ts         = objData["ts"].AsInt;
        turrets    = objData["turrets"].AsInt;
        pve_id     = objData["pve"].Value;
        check      = objData["check"].asUInt;
        _titans     = new List<TitanCommandData>();
        // A missing or empty titans array leaves the list empty.
        if(objData["titans"].AsArray != null && objData["titans"].AsArray.Count > 0)
        {
            foreach(JSONNode json in objData["titans"].AsArray)
            {
                TitanCommandData pl = new TitanCommandData();
                pl.armor = json["armor"].AsInt;
                pl.ID = json["id"].AsInt;
                _titans.Add(pl);
            }
        }
    }

    public PVELoseCommand(string aPveId, List<GameObject> aTitans, int aTurrets)
    {
        id         = "pve_lose";
        ts         = Utils.GetTimestamp();
        pve_id     = aPveId;
        turrets    = aTurrets;
        check      = uint.Parse( ObmelorRandomManager.Instance.lastSeed);

        // idAux counts every titan, so a titan without a titanClass gets its position in aTitans;
        // the third one, for example, gets ID 2.
        int idAux = 0; 
        _titans = new List<TitanCommandData>();
        foreach(GameObject go in aTitans)
        {
            TitanCommandData pl = new TitanCommandData();
            if (go.GetComponent<ObjectID>().titanClass != null) {
                pl.ID = int.Parse(go.GetComponent<ObjectID>().titanClass.uid);
            } else
            {
                pl.ID = idAux;
            }
            idAux++;
            // The cast truncates toward zero, so 37.9 armor is sent as 37.
            pl.armor = (int)go.GetComponent<StatsControl>().getCurrentArmor();
            _titans.Add(pl);
        }       
    }

    public override JSONClass ToJSON()
    {
        JSONClass objData = new JSONClass();
        objData["check"]   = new JSONData(check);
        objData["cmd"]     = id;
        objData["pve"]     = pve_id;
        
        JSONArray array = new JSONArray();
        // With no titans, the titans key is still sent, as an empty array.
        if (_titans.Count > 0)
        {
            foreach (TitanCommandData pl in _titans)
            {
                JSONClass data = new JSONClass();
                data["armor"] = new JSONData(pl.armor);
                data["id"] = new JSONData(pl.ID);


                array.Add(data);
            }
        }

        objData["titans"]  = array;
        objData["ts"]      = new JSONData(ts);
        objData["turrets"] = new JSONData(turrets);

        return objData;
    }
}
