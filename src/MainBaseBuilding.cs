/*
 * Main base building with no fields of its own; it saves only the base building data.
 */
using UnityEngine;

using SimpleJSON;

public class MainBaseBuilding : PlayerBuilding 
{
    public MainBaseBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) :
        base(aBuildingType, aCurrentLevel)
    {
    }

    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        return obj;
    }
}
