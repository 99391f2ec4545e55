/*
 * Builds a complete "fuser_fuse" request once, in the constructor, from a base titan and the
 * material parts. ToJSON hands back that same object on every call.
 */
using SimpleJSON;
using System.Collections.Generic;

public class FusePieceCommand : Command
{
    JSONClass objData;

    public FusePieceCommand(Titan aBase, List<PlayerTitanPart> parts)
    {
        id      = "fuser_fuse";
        ts      = Utils.GetTimestamp();

        int baseId = int.Parse(aBase.uid);
        List<int> piecesIds = new List<int>();
        foreach (PlayerTitanPart ptp in parts)
        {
            piecesIds.Add( int.Parse(ptp.uid) );
        }
        // Sorting the numeric ids makes the material array order independent of the order of the
        // parts list.
        piecesIds.Sort();

        objData = new JSONClass();
        objData["cmd"] = id;
        JSONArray array = new JSONArray();
        foreach(int i in piecesIds)
        {
            array.Add( new JSONData(i) );
        }

        objData["material"] = array;

        // While a mini tutorial is active, the command name becomes "fuser_fuse_minitut" and the
        // current tutorial step is added under minitut.
        if(TutorialManager.instance.activeMiniTutorial != TutorialManager.MiniTutorialName.NONE)
        {
            objData["cmd"]    = id + "_minitut";
            objData["minitut"] = new JSONData(TutorialManager.instance.GetCurrentStep());
        }

        objData["titan"]    = new JSONData( int.Parse(aBase.uid) );
        objData["ts"]  = new JSONData( this.ts);
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
