/*
 * Claims a message gift by its hash and a list of piece ids. The JSON constructor keeps the
 * received pieces array as given, while the other constructor parses and sorts the pieces.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ClaimAllianceGiftCommand : Command
{
    private JSONArray pis;
    private string hash;

    public ClaimAllianceGiftCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        pis = objData["pieces"].AsArray;
        hash = objData["hash"].Value;
    }

    public ClaimAllianceGiftCommand(string aHash, List<string> pieces)
    {
        id = "message_claim";
        ts = Utils.GetTimestamp();
        hash = aHash;

        List<int> ints = new List<int>();

        foreach (string piece in pieces)
        {
            ints.Add(int.Parse(piece));
        }

        // Pieces sort as ints, so ["12","3"] becomes [3, 12], whereas string order would put 12
        // first. A non-numeric piece makes int.Parse throw.
        ints.Sort();

        JSONArray arr = new JSONArray();
        foreach (int uid in ints)
        {
            arr.Add(new JSONData(uid));
        }

        pis = arr;
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["cmd"] = id;
        dataObj["hash"] = new JSONData(hash, true);
        dataObj["pieces"] = pis;
        dataObj["ts"] = new JSONData(ts);

        return dataObj;
    }
}
