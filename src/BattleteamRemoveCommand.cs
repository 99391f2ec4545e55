/*
 * Removes a titan from the battle team by numeric id. Like the add command, it can be rebuilt from
 * received JSON, and ToJSON creates a new payload of ts, cmd and titan.
 */
using SimpleJSON;

public class BattleteamRemoveCommand : Command
{
    private int titanId;

    public BattleteamRemoveCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        titanId = objData["titan"].AsInt;
    }

    public BattleteamRemoveCommand(Titan titan)
    {
        id = "battle_team_remove";
        ts = Utils.GetTimestamp();
        titanId = int.Parse(titan.uid);
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["ts"] = new JSONData(ts);
        dataObj["cmd"] = id;
        dataObj["titan"] = new JSONData(titanId);

        return dataObj;
    }
}
