/*
 * Speeds up a titan's collection and reports which speed-up items were used. Those items are read
 * from the static PopupSpeedUpItems.SPEED_UPS_USED map at construction time.
 */
using SimpleJSON;
using System.Collections.Generic;

public class CollectionSpeedupCommand : Command
{
    private JSONClass objData;

    public CollectionSpeedupCommand(Titan t)
	{
        objData = new JSONClass();
        id = "collection_speedup";
        ts = Utils.GetTimestamp();

        objData["cmd"] = id;
        objData["id"] = new JSONData(int.Parse(t.uid));
        // This uses the same mini-tutorial rename as the other commands, giving
        // "collection_speedup_minitut".
        if (TutorialManager.instance.activeMiniTutorial != TutorialManager.MiniTutorialName.NONE)
        {
            objData["cmd"] = id + "_minitut";
            objData["minitut"] = new JSONData(TutorialManager.instance.GetCurrentStep());
        }

        JSONClass speedupsJson = new JSONClass();

        // Only item ids with a positive count are sent, each keyed by its id as a string, so {5:2,
        // 7:0} yields {"5":2}. If no item remains, the "speedups" key is omitted.
        if (PopupSpeedUpItems.SPEED_UPS_USED != null)
        {
            foreach (KeyValuePair<int, int> pair in PopupSpeedUpItems.SPEED_UPS_USED)
            {
                if (pair.Value > 0)
                {
                    speedupsJson[pair.Key.ToString()] = new JSONData(pair.Value);
                }
            }
        }

        if (speedupsJson.Count > 0)
            objData["speedups"] = speedupsJson;
        
        objData["ts"] = new JSONData(ts);
	}

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
