/*
 * Builds the player-reset request, either fresh with the current timestamp or rebuilt from
 * received JSON. ToJSON sends only cmd and ts, and CommandSent returns to the menu.
 */
using SimpleJSON;

public class AdminResetPlayerCommand : Command
{
    string uid;

    public AdminResetPlayerCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
    }

    public AdminResetPlayerCommand(string aUid)
    {
        id = "player_reset";
        uid = aUid;
        ts = Utils.GetTimestamp();
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["cmd"] = id;
        dataObj["ts"] = new JSONData(ts);

        return dataObj;
    }

    public override void CommandSent()
    {
        ConnectionManager.Instance.BackToMenu();
    }
}
