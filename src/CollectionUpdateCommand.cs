/*
 * Updates a titan's collection entry with its id and four part uids, all fixed at construction. It
 * uses the same mini-tutorial rename as the other collection commands.
 */
using SimpleJSON;
using UnityEngine;

public class CollectionUpdateCommand : Command
{
    private JSONClass objData;

    public CollectionUpdateCommand(Titan t)
	{
        objData = new JSONClass();
        id = "collection_update";
        ts = Utils.GetTimestamp();

        var titanClass = t.titanClass.ToString().ToLower();
        // Every part uid must be a numeric string, or int.Parse throws.
        int body = int.Parse(t.body.uid);
        int legs = int.Parse(t.legs.uid);
        int arml = int.Parse(t.arm_left.uid);
        int armr = int.Parse(t.arm_right.uid);

        // Keys go in alphabetical order: arml, armr, body, cmd, id and legs, then minitut when
        // present, then ts.
        objData["arml"] = new JSONData(arml);
        objData["armr"] = new JSONData(armr);
        objData["body"] = new JSONData(body);
        objData["cmd"] = id;
        objData["id"] = new JSONData(int.Parse(t.uid));
        objData["legs"] = new JSONData(legs);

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
