/*
 * Keeps the alliance war attack and defend counters and two timestamps for the alliances building,
 * loaded from and saved back to the same JSON keys.
 */
using UnityEngine;

using SimpleJSON;

public class AlliancesBuilding : PlayerBuilding
{
    public int allianceWarAttacks;
    public int allianceWarDefends;
    public int allianceWarActionsTS;
    public int itemMessageTS;

    public AlliancesBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj)
        : base(aBuildingType, aCurrentLevel)
    {
        // The JSON keys differ from the field names: "ts" holds the war actions time and "end"
        // holds the item message time.
        allianceWarAttacks = obj["attacks"].AsInt;
        allianceWarDefends = obj["defends"].AsInt;
        allianceWarActionsTS = obj["ts"].AsInt;
        itemMessageTS =  obj["end"].AsInt;
    }

    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        obj["attacks"] =  new JSONData(allianceWarAttacks);
        obj["defends"] =  new JSONData(allianceWarDefends);
        obj["ts"] =  new JSONData(allianceWarActionsTS);
        obj["end"] =  new JSONData(itemMessageTS);

        return obj;
    }
}
