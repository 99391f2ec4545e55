/*
 * Carries an alliance-edit request that holds only a command name and a timestamp, taken from
 * received JSON or set fresh. ToJSON builds a new object on each call.
 */
using SimpleJSON;

public class AllianceEditCommand : Command
{
    public AllianceEditCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
    }

    public AllianceEditCommand()
    {
        id = "alliance_edit";
        ts = Utils.GetTimestamp();
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["cmd"] = id;
        dataObj["ts"] = new JSONData(ts);

        return dataObj;
    }
}
