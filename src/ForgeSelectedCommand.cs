/*
 * Represents a "forge_selected" command that names one player part by its numeric id, its
 * lowercased titan class and its part name, plus a check value from lastSeed. One constructor
 * restores these from JSON, and the other derives them from a PlayerTitanPart.
 */
using SimpleJSON;
using System;

public class ForgeSelectedCommand : Command
{
    string titanClass;
    int    pieceId;
    string part;
    uint   check;
    public ForgeSelectedCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        pieceId = objData["id"].AsInt;
        ts      = objData["ts"].AsInt;
        id      = objData["cmd"].Value;
        titanClass = objData["class"].Value;
        part    = objData["part"].Value;
        check   = objData["check"].asUInt;
    }

    public ForgeSelectedCommand(PlayerTitanPart ptp)
    {
        id         = "forge_selected";
        ts         = Utils.GetTimestamp();
        titanClass = ptp.titanPart.titanClass.ToString().ToLower();
        // Arms are qualified by attack type: partType ARM gives "arm_" plus the lowercased
        // attackType name, and any other part type gives only its own lowercased name.
        part       = ptp.titanPart.partType == TitanPartType.ARM ? ptp.titanPart.partType.ToString().ToLower() + "_" + ptp.titanPart.attackType.ToString().ToLower() : ptp.titanPart.partType.ToString().ToLower() ;
        check      = uint.Parse(ObmelorRandomManager.Instance.lastSeed);
        pieceId    = int.Parse(ptp.uid);
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();

        obj["check"] = new JSONData( check);
        // Plain strings are assigned through SimpleJSON's implicit string conversion.
        obj["class"] = titanClass;
        obj["cmd"]   = id;
        obj["id"]    = new JSONData(pieceId);
        obj["part"]  = part;
        obj["ts"]    = new JSONData( ts );

        return obj;
    }
}
