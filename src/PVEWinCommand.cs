/*
 * Carries a "pve_win" report: the PvE id, a turret count, a check value, the damaged titans with
 * their remaining armor, and the ids of the pieces won. The JSON constructor restores these from
 * server data, while the other constructor takes titan GameObjects and PlayerTitanParts and reads
 * lastSeed. ToJSON writes pieces and titans as arrays, possibly empty, alongside check, cmd, pve,
 * ts and turrets.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class PVEWinCommand : Command
{
    string                 pve_id;
    List<TitanCommandData> _titans;
    List<int>              _parts;
    int                    turrets;
    uint                   check;

    //SERVER DATA
    public PVEWinCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        pve_id = objData["pve"].Value;
        turrets = objData["turrets"].AsInt;
        check = objData["check"].asUInt;
        _titans = new List<TitanCommandData>();
        // A missing or empty titans array leaves _titans empty.
        if (objData["titans"].AsArray != null && objData["titans"].AsArray.Count > 0)
        {
            foreach (JSONNode json in objData["titans"].AsArray)
            {
                TitanCommandData pl = new TitanCommandData();
                pl.armor = json["armor"].AsInt;
                pl.ID = json["id"].AsInt;
                _titans.Add(pl);
            }
        }

        _parts = new List<int>();
        // Pieces arrive as plain integers, not objects.
        if (objData["pieces"].AsArray != null && objData["pieces"].AsArray.Count > 0)
        {
            foreach (JSONNode json in objData["pieces"].AsArray)
            {
                _parts.Add(json.AsInt);
            }
        }
    }


    public PVEWinCommand(string aPveId, List<GameObject> titans, int aTurrets, List<PlayerTitanPart> parts)
    {
        id = "pve_win";
        ts = Utils.GetTimestamp();
        pve_id = aPveId;
        turrets = aTurrets;
        // uint.Parse throws if lastSeed is not a non-negative integer.
        check = uint.Parse(ObmelorRandomManager.Instance.lastSeed);



        int idAux = 0;
        _titans = new List<TitanCommandData>();
        foreach (GameObject titan in titans)
        {
            TitanCommandData pl = new TitanCommandData();
            // Only titans for which didReciveAnyDamage returns true are reported; the others are
            // skipped entirely.
            if (titan.GetComponent<StatsControl>().didReciveAnyDamage())
            {
                if (titan.GetComponent<ObjectID>().titanClass != null)
                {
                    pl.ID = int.Parse(titan.GetComponent<ObjectID>().titanClass.uid);
                }
                else
                {
                    pl.ID = idAux;
                }
                // idAux advances only for reported titans, so the fallback counts damaged titans:
                // if the first titan is skipped and the second lacks a titanClass, the second gets
                // ID 0.
                idAux++;
                // The cast truncates toward zero, so 12.8 armor is sent as 12.
                pl.armor = (int)titan.GetComponent<StatsControl>().getCurrentArmor();
                _titans.Add(pl);
            }
        }
        _parts = new List<int>();
        foreach (PlayerTitanPart part in parts)
        {
            _parts.Add(int.Parse(part.uid));
        }
    }

    public override JSONClass ToJSON()
    {
        JSONClass objData = new JSONClass();
        objData["check"] = new JSONData(check);

        objData["cmd"] = id;

        JSONArray array = new JSONArray();
        // An empty parts list still sends pieces as [].
        if (_parts.Count > 0)
        {
            foreach (int i in _parts)
            {
                array.Add(new JSONData(i));
            }
        }

        objData["pieces"] = array;

        objData["pve"] = pve_id;

        JSONArray array2 = new JSONArray();
        if (_titans.Count > 0)
        {
            foreach (TitanCommandData pl in _titans)
            {
                JSONClass data = new JSONClass();
                data["armor"] = new JSONData(pl.armor);
                data["id"] = new JSONData(pl.ID);


                array2.Add(data);
            }
        }

        objData["titans"] = array2;
        objData["ts"] = new JSONData(ts);
        objData["turrets"] = new JSONData(turrets);

        return objData;
    }
}
