/*
 * Declares a repair cost record with min and max titanium and uranium amounts and a time, and a
 * hangar building that saves only the base building data.
 */
using UnityEngine;

using SimpleJSON;

public class RepairCost {
    public int t_min;
    public int t_max;
    public int u_min;
    public int u_max;
    public int time;

    public RepairCost(int a_t_min, int a_t_max, int a_u_min, int a_u_max, int a_time) {
        this.t_min = a_t_min;
        this.t_max = a_t_max;
        this.u_min = a_u_min;
        this.u_max = a_u_max;
        this.time = a_time;
    }
}

public class HangarBuilding : PlayerBuilding 
{
	/// <summary>
	/// obj and fromEnemy are accepted but not read; only type and level reach the base.
	/// </summary>
	public HangarBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj, bool fromEnemy = false) 
		: base(aBuildingType, aCurrentLevel)
    {
    }

	public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        return obj;
    }
}
