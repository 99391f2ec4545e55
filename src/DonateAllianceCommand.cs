/*
 * Sends a fund donation of two amounts, t and u, taken either from received JSON or from the
 * caller.
 */
using SimpleJSON;

public class DonateAllianceCommand : Command
{
    private int t;
    private int u;

    public DonateAllianceCommand(JSONClass objData)
    {
        id = objData["cmd"].Value;
        ts = objData["ts"].AsInt;
        t = objData["t"].AsInt;
        u = objData["u"].AsInt;
    }

    public DonateAllianceCommand(int at, int au)
    {
        id = "fund_send";
        ts = Utils.GetTimestamp();
        t = at;
        u = au;
    }

    public override JSONClass ToJSON()
    {
        var dataObj = new JSONClass();
        dataObj["cmd"] = id;
        // Each amount is written only when it is above zero, so a donation of (0, 50) sends just
        // u. In key order, ts sits between the two amounts.
        if (t > 0)
        {
            dataObj["t"] = new JSONData(t);
        }
        dataObj["ts"] = new JSONData(ts);
        if (u > 0)
        {
            dataObj["u"] = new JSONData(u);
        }

        return dataObj;
    }
}
