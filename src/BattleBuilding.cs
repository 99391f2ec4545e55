/*
 * Battle building that keeps no state of its own and saves only the base building data.
 */
using UnityEngine;

using SimpleJSON;

public class BattleBuilding : PlayerBuilding 
{
    public BattleBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj)
        : base(aBuildingType, aCurrentLevel)
    {
    }

    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        return obj;
    }
}
