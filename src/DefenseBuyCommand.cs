/*
 * Builds a fixed defense purchase request that holds only the command name and a timestamp taken
 * at construction.
 */
using SimpleJSON;

public class DefenseBuyCommand : Command
{
    private JSONClass objData = new JSONClass();

    public DefenseBuyCommand()
    {
        ts   = Utils.GetTimestamp();

        objData = new JSONClass();
        objData["cmd"] = "defense_buy";
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
