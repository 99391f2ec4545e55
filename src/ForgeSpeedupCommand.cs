/*
 * Carries a "forge_recharge" command for one forge type, restored from JSON or stamped with the
 * current time, and serializes cmd, forge and ts.
 */
using SimpleJSON;

public class ForgeSpeedupCommand : Command
{
    int forgeType;

    public ForgeSpeedupCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        forgeType = objData["forge"].AsInt;
    }

    public ForgeSpeedupCommand(int aForgeType)
    {
        id          = "forge_recharge";
        ts          = Utils.GetTimestamp();
        // The forge type is stored as given, unlike ForgeRandomCommand, which adds one.
        forgeType   = aForgeType;
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["cmd"] = new JSONData( id );
        obj["forge"] = new JSONData( forgeType );
        obj["ts"] = new JSONData( ts );

        return obj;
    }
}
