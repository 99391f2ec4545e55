/*
 * Reports the end of a wonder repair. It sends the given turrets text as a string value beside the
 * command name and timestamp, all fixed at construction.
 */
using SimpleJSON;

public class AlliancePVPWonderRepairEndCommand : Command
{
    private JSONClass objData;

    public AlliancePVPWonderRepairEndCommand(string turrets)
	{
        id = "pva_end_defense";
        ts = Utils.GetTimestamp();
        objData = new JSONClass();

        objData["cmd"] = id;
        objData["ts"] = new JSONData(ts);
        objData["turrets"] = turrets;
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
