/*
 * Radar building that reads nothing from its JSON and saves only the base building data.
 */
using UnityEngine;

using SimpleJSON;

public class RadarBuilding : PlayerBuilding
{
    private JSONClass objSingleMap;
    private int pve_id;

    /// <summary>
    /// obj is not read; the private fields stay at their defaults.
    /// </summary>
    public RadarBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel)
    {
    }
    
    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();
        return obj;
    }
    
}
