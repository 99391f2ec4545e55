/*
 * Claims a finished collection for one titan. It sends that titan's uid, parsed as an int, under
 * "id" along with the command name and timestamp.
 */
using SimpleJSON;

public class CollectionClaimCommand : Command
{
    private JSONClass objData;

    public CollectionClaimCommand(Titan t)
	{
        objData = new JSONClass();
        id = "collection_claim";
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        objData["id"] = new JSONData(int.Parse(t.uid));
        objData["ts"] = new JSONData(ts);
	}

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
