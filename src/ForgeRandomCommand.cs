/*
 * Describes a "forge_random" command made of a forge type, an optional piece uid and a check value
 * taken from the current lastSeed. It is serialized with the piece key present only for a nonzero
 * uid.
 */
using SimpleJSON;

public class ForgeRandomCommand : Command
{
    int         ptpUid;
    uint        check;
    int         forgeType;

    public ForgeRandomCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        check   = objData["check"].asUInt;
        forgeType = objData["forge"].AsInt;
        ptpUid  = objData["piece"].AsInt;
    }

    public ForgeRandomCommand(string aPtpUid, int aForgeType)
    {
        id          = "forge_random";
        ts          = Utils.GetTimestamp();
        // The stored forge value is one above the argument, so aForgeType 0 is sent as forge 1;
        // the JSON constructor keeps the value as received.
        forgeType   = aForgeType + 1;

        // An empty uid becomes 0, which ToJSON treats as "no piece".
        if (aPtpUid != string.Empty)
        {
            ptpUid = int.Parse(aPtpUid);
        }
        else
        {
            ptpUid  = 0;
        }

        check       = uint.Parse(ObmelorRandomManager.Instance.lastSeed);
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["check"] = new JSONData( check );
        obj["cmd"] = new JSONData( id );
        obj["forge"] = new JSONData( forgeType );

        // A parsed uid of 0 is left out the same way as an empty one.
        if(ptpUid != 0)
        {
            obj["piece"] = new JSONData( ptpUid );
        }

        obj["ts"] = new JSONData( ts );

        return obj;
    }
}
