/*
 * Builds a resources-set request whose payload is fixed at construction. ToJSON hands back that
 * same JSONClass instance on every call, and CommandSent returns to the menu.
 */
using SimpleJSON;

public class AdminResourcesSetCommand : Command
{
    private JSONClass objData;

    public AdminResourcesSetCommand(int aT, int aU, int aC)
    {
        objData = new JSONClass();
        ts = Utils.GetTimestamp();
        id = "resources_set";

        // Keys are added in alphabetical order: c, cmd, t, ts, u.
        objData["c"] = new JSONData(aC);
        objData["cmd"] = id;
        objData["t"] = new JSONData(aT);
        objData["ts"] = new JSONData(ts);
        objData["u"] = new JSONData(aU);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }

    public override void CommandSent()
    {
        ConnectionManager.Instance.BackToMenu();
    }
}
