/*
 * Builds a "forge_package" command from a package id and a set of player parts. The parts are
 * ordered by numeric uid, their ids become the pieces array, and the current lastSeed is captured
 * as an unsigned check value. ToJSON emits check, cmd, package, an optional pieces array and ts,
 * and logs the result.
 */
using SimpleJSON;
using System.Collections.Generic;

public class ForgePackageCommand : Command
{
    JSONArray    pieces;
    uint         check;
    int          packageId;

    public ForgePackageCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        check   = objData["check"].asUInt;
        packageId = objData["package"].AsInt;

        pieces  = objData["pieces"].AsArray;
    }

    public ForgePackageCommand(List<PlayerTitanPart> ptps, int packageId)
    {
        id          = "forge_package";
        ts          = Utils.GetTimestamp();
        this.packageId   = packageId;

        // List.Sort reorders the caller's list in place; SortParts compares uids as integers, so
        // "9" sorts before "10", unlike a string comparison.
        ptps.Sort(SortParts);
        pieces      = new JSONArray();
        foreach (PlayerTitanPart ptp in ptps)
        {
            pieces.Add( new JSONData( int.Parse(ptp.uid) ) );
        }

        // uint.Parse throws if lastSeed is not a non-negative integer.
        check       = uint.Parse( ObmelorRandomManager.Instance.lastSeed );
    }
    int SortParts(PlayerTitanPart a, PlayerTitanPart b)
    {
        if (int.Parse(a.uid) < int.Parse(b.uid))
        {
            return -1;
        }
        else if (int.Parse(a.uid) > int.Parse(b.uid))
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["check"]    = new JSONData( check );
        obj["cmd"]      = new JSONData( id );
        obj["package"]  = new JSONData(packageId);

        // An empty part list leaves the pieces key out entirely rather than sending [].
        if(pieces.Count > 0)
        {
            obj["pieces"]   = pieces;
        }

        obj["ts"]       = new JSONData(ts);

        UnityEngine.Debug.Log(obj.ToString());
        return obj;
    }
}
