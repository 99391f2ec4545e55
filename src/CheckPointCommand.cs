/*
 * Records reaching a numbered funnel checkpoint. It sends the checkpoint number under "id"
 * together with the command name and the construction timestamp.
 */
using SimpleJSON;

public class CheckPointCommand : Command
{
    private JSONClass objData;

    public CheckPointCommand(int checkPoint)
    {
        objData = new JSONClass();
        id = "funnel_checkpoint";
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        objData["id"] = new JSONData(checkPoint);
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
