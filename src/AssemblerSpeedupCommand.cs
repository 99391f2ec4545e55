/*
 * Requests an assembly speedup with no target id. Only the command name, an optional mini-tutorial
 * step and the timestamp are sent.
 */
using SimpleJSON;

public class AssemblerSpeedupCommand : Command
{
    private JSONClass objData;

    public AssemblerSpeedupCommand()
    {
        objData = new JSONClass();
        id = "assemble_speedup";
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        // During a mini tutorial, cmd becomes "assemble_speedup_minitut".
        if (TutorialManager.instance.activeMiniTutorial != TutorialManager.MiniTutorialName.NONE)
        {
            objData["cmd"] = id + "_minitut";
            objData["minitut"] = new JSONData(TutorialManager.instance.GetCurrentStep());
        }

        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
