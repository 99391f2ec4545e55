/*
 * Builds a fixed autobattle purchase request that holds only the command name and a timestamp
 * taken at construction.
 */
using SimpleJSON;

public class AutoBattleBuyCommand : Command
{
    private JSONClass objData = new JSONClass();

    public AutoBattleBuyCommand()
    {
        ts   = Utils.GetTimestamp();

        objData = new JSONClass();
        objData["cmd"] = "autobattle_buy";
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
