/*
 * Describes a "forge_start" command for a player part: titan class, part name, category and
 * modification as lowercased enum names, plus the part's armor and damage. The JSON constructor
 * reads the same keys back, and ToJSON also writes a res key fixed at 0.
 */
using SimpleJSON;
using System;

public class ForgeStartCommand : Command
{
    string titanClass;
    string part;
    string cat;
    string mod;
    uint   armor;
    uint   dmg;

    public ForgeStartCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        id      = objData["cmd"].Value;
        titanClass = objData["class"].Value;
        part    = objData["part"].Value;
        cat     = objData["cat"].Value;
        mod     = objData["mod"].Value;
        armor   = objData["armor"].asUInt;
        dmg     = objData["dmg"].asUInt;
    }

    public ForgeStartCommand(PlayerTitanPart ptp)
    {
        id         = "forge_start";
        ts         = Utils.GetTimestamp();
        titanClass = ptp.titanPart.titanClass.ToString().ToLower();
        // Uses the same naming as ForgeSelectedCommand: an ARM becomes "arm_" plus the lowercased
        // attack type, and other parts get just their lowercased type name.
        part       = ptp.titanPart.partType == TitanPartType.ARM ? ptp.titanPart.partType.ToString().ToLower() + "_" + ptp.titanPart.attackType.ToString().ToLower() : ptp.titanPart.partType.ToString().ToLower() ;
        cat        = ptp.titanPart.titanCategory.ToString().ToLower();
        mod        = ptp.titanPart.partModification.ToString().ToLower();
        // armor and damage come from the player part itself, not from titanPart.
        armor      = ptp.armor;
        dmg        = ptp.damage;
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["cmd"]     = id;
        obj["class"]   = titanClass;
        obj["part"]    = part;
        obj["cat"]     = cat;
        obj["mod"]     = mod;
        obj["armor"]   = new JSONData(armor);
        obj["dmg"]     = new JSONData(dmg);
        // res is not stored anywhere; it is always sent as 0, and the JSON constructor ignores it.
        obj["res"]     = new JSONData(0);
        obj["ts"]      = new JSONData(ts);

        return obj;
    }
}
