/*
 * Adds a titan to the battle team at a given order slot. The command is made from a Titan or
 * rebuilt from received JSON, and ToJSON writes ts, cmd, titan and order anew on each call.
 */
using SimpleJSON;

public class BattleTeamAddCommand : Command
{
    private int titanId;
    private int order;

    public BattleTeamAddCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        titanId = objData["titan"].AsInt;
        order = objData["order"].AsInt;
    }

    public BattleTeamAddCommand(Titan titan, int aOrder)
    {
        id = "battle_team_add";
        ts = Utils.GetTimestamp();
        titanId = int.Parse(titan.uid);
        order = aOrder;
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["ts"] = new JSONData(ts);
        dataObj["cmd"] = id;
        dataObj["titan"] = new JSONData(titanId);
        dataObj["order"] = new JSONData(order);

        return dataObj;
    }
}
