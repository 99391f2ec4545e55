/*
 * Starts a collection for one titan by uid. During a mini tutorial, the command becomes
 * "collection_start_minitut" and carries the current tutorial step.
 */
using SimpleJSON;

public class CollectionStartCommand : Command
{
    private JSONClass objData;

    public CollectionStartCommand(Titan t)
	{
        objData = new JSONClass();
        id = "collection_start";
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        // int.Parse throws here if the titan uid is not numeric.
        objData["id"] = new JSONData(int.Parse(t.uid));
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
