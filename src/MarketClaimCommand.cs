/*
 * Builds a "market_claim" request for an item, with an optional piece, once at construction.
 */
using SimpleJSON;

public class MarketClaimCommand : Command
{
    private JSONClass objData;

    public MarketClaimCommand(int item, int pieceId)
    {
        id      = "market_claim";
        objData = new JSONClass();
        ts      = Utils.GetTimestamp();

        objData["cmd"]      = new JSONData(id);
        objData["item"]     = new JSONData(item);
        // -1 means no piece, and the piece key is left out.
        if(pieceId != -1)
            objData["piece"]    = new JSONData(pieceId);
        // This reads the clock again, so the ts that is sent can differ from the ts field.
        objData["ts"]       = new JSONData(Utils.GetTimestamp() );       
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
