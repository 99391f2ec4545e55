/*
 * Wraps a caller-built JSON object under "titans" beside the command name and timestamp, all set
 * when the command is constructed.
 */
using SimpleJSON;

public class AllianceWarSendTitanEditMapCommand : Command
{
    private JSONClass objData;

    public AllianceWarSendTitanEditMapCommand(JSONClass json)
    {
        id = "titan_send";
        ts = Utils.GetTimestamp();
        objData = new JSONClass();

        objData["cmd"] = id;
        objData["titans"] = json;
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
