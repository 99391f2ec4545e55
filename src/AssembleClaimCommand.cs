/*
 * Claims an assembled titan by its numeric id. The request is either rebuilt from received JSON or
 * made from a Titan, and ToJSON builds the payload fresh from the stored fields.
 */
using SimpleJSON;

public class AssembleClaimCommand : Command
{
    private int titanUid;

    public AssembleClaimCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        titanUid = objData["id"].AsInt;
    }

    public AssembleClaimCommand(Titan aTitan)
    {
        id = "assemble_claim";
        ts = Utils.GetTimestamp();
        titanUid = int.Parse(aTitan.uid);
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["cmd"] = id;
        dataObj["id"] = new JSONData(titanUid);
        dataObj["ts"] = new JSONData(ts);

        return dataObj;
    }
}
