/*
 * Builds a "purchase_claim" request for a store id string, optionally with every piece id, and
 * logs it each time ToJSON returns it.
 */
using SimpleJSON;
using System.Collections.Generic;

public class OfferPurchaseCommand : Command
{
    private JSONClass objData;

    public OfferPurchaseCommand(string idStore, List<int> pieces )
    {
        objData             = new JSONClass();
        id                  = "purchase_claim";
        ts                  = Utils.GetTimestamp();

        objData["cmd"] = id;
        objData["id"] = new JSONData( idStore );
        if(pieces != null)
        {
            // Sorting in place also reorders the caller's list; the array gets all ids in
            // ascending order, so [7, 3] is sent as [3, 7].
            pieces.Sort( );
            JSONArray array = new JSONArray();
            foreach(int i in pieces)
            {
                array.Add( new JSONData(i) );
            }
            objData["pieces"]   = array;
        }
        objData["ts"]       = new JSONData( ts );
    }

    public override JSONClass ToJSON()
    {        
        UnityEngine.Debug.Log(objData.ToString());
        return objData;
    }
}
