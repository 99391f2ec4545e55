/*
 * Wraps a "forge_claim" command for one piece, either restored from JSON or created with the
 * current timestamp, and serializes cmd, ts and a numeric piece_id.
 */
using SimpleJSON;

public class ForgeClaimCommand : Command
{
    string piece_id;

    public ForgeClaimCommand(JSONClass objData)
    {
        id      = objData["cmd"].Value;
        ts      = objData["ts"].AsInt;
        piece_id = objData["piece_id"].Value;
    }

    public ForgeClaimCommand(string aPiece_id)
    {
        id        = "forge_claim";
        ts        = Utils.GetTimestamp();
        piece_id  = aPiece_id;
    }

    public override JSONClass ToJSON()
    {
        JSONClass obj = new JSONClass();
        obj["cmd"]      = new JSONData(id);
        obj["ts"]       = new JSONData( ts );
        // piece_id is kept as a string and parsed only here, so a non-numeric id throws
        // FormatException when serializing, not when constructing.
        obj["piece_id"] = new JSONData( int.Parse(piece_id) );

        return obj;
    }
}
