/*
 * Changes the parts of an already assembled titan. The part uids come from the edited titan t,
 * while the "titan" id comes from original, which marks the titan the request refers to. The
 * payload is built once in the constructor and follows the same mini-tutorial rename rule as
 * assemble start.
 */
using SimpleJSON;
using UnityEngine;

public class AssembleUpdateCommand : Command
{
    private int body;
    private int legs;
    private int arml;
    private int armr;

    private string titanClass;

    private int titan;

    private JSONClass objData;

    public AssembleUpdateCommand(Titan t, Titan original)
    {
        objData = new JSONClass();
        id = "assemble_update";
        ts = Utils.GetTimestamp();
        // The original uid and all four part uids must be numeric strings, or int.Parse throws
        // before any payload exists.
        titan = int.Parse(original.uid);
        body = int.Parse(t.body.uid);
        legs = int.Parse(t.legs.uid);
        arml = int.Parse(t.arm_left.uid);
        armr = int.Parse(t.arm_right.uid);
        objData["arml"] = new JSONData(arml);
        objData["armr"] = new JSONData(armr);
        objData["body"] = new JSONData(body);
        objData["cmd"] = id;
        objData["legs"] = new JSONData(legs);

        if (TutorialManager.instance.activeMiniTutorial != TutorialManager.MiniTutorialName.NONE)
        {
            objData["cmd"] = id + "_minitut";
            objData["minitut"] = new JSONData(TutorialManager.instance.GetCurrentStep());
        }

        objData["titan"] = new JSONData(titan);
        objData["ts"] = new JSONData(ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
