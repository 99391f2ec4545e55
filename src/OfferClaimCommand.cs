/*
 * Builds an "offer_claim" request for an offer type and titan id, optionally with pieces, and logs
 * it each time ToJSON returns it.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class OfferClaimCommand : Command
{
    private JSONClass objData;

    public OfferClaimCommand(string type, int titanId, List<int> pieces = null )
    {
        objData             = new JSONClass();
        id                  = "offer_claim";
        ts                  = Utils.GetTimestamp();
        
        objData["cmd"]      = id;
        objData["id"]       = new JSONData(titanId);
        objData["offer"]    = type;
        if(pieces != null)
        {
            // Sort works in place on the caller's list, and only the smallest id, pieces[0], is
            // sent; an empty list throws ArgumentOutOfRangeException.
            pieces.Sort( );
            JSONArray array =  new JSONArray();
            array.Add(new JSONData(pieces[0]));
            objData["pieces"]   = array;
        }
        objData["ts"]       = new JSONData( ts);
    }

    public override JSONClass ToJSON()
    {
        UnityEngine.Debug.Log(objData.ToString());
        return objData;
    }
}
