/*
 * Keeps the player's placed defenses and the scout-point timer for the defense building. The
 * constructor parses each defense from JSON and adds up the points they use. ScoutUsed and
 * RefillScoutPoints move the same startTs that CreateJSONData saves under "start".
 */
using UnityEngine;

using SimpleJSON;

public class DefenseBuilding : PlayerBuilding
{
    public ObmelorDictionary<string, PlayerDefenseInfo> defenses = new ObmelorDictionary<string, PlayerDefenseInfo>();

    /// <summary>
    /// Sum of pointsUsed over the loaded defenses; only the constructor sets it.
    /// </summary>
    public int usedPoints;
    public int startTs;

    /// <summary>
    /// startTs comes from a separate argument and not from obj, even though it is saved to obj
    /// under "start".
    /// </summary>
    public DefenseBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj, int aStartTs) : base(aBuildingType, aCurrentLevel)
    {
        startTs = aStartTs;
        this.defenses = new ObmelorDictionary<string, PlayerDefenseInfo>();
        foreach (var defense in obj["defenses"].AsObject)
        {
            var playerDefense = new PlayerDefenseInfo(defense.Value.AsArray);

            this.defenses[defense.Key] = playerDefense;
            this.usedPoints += playerDefense.pointsUsed;
        }
    }
    
    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();
        
        obj["start"] =  new JSONData(this.startTs);
        
        JSONClass jsonDefenses = new JSONClass();
        foreach (var defense in this.defenses) {
            jsonDefenses[defense.Key] = defense.Value.ToJSON();
        }
        obj["defenses"] = jsonDefenses;

        return obj;
    }

	public void ScoutUsed()
	{
		ScoutsPointData scoutsPointData = GameDataManager.Instance.scoutsPointData;
		int currentTs = Utils.GetTimestamp();
		if (startTs == 0)
		{
			// Same timer as the academy skill points: with maxPoints 3 and time2point 300,
			// starting from full puts startTs 600 seconds back, leaving 2 points.
			startTs = currentTs - (scoutsPointData.maxPoints - 1) * scoutsPointData.time2point;
		}
		else
		{
			int addPoints = Mathf.FloorToInt((float)(currentTs - startTs) / (float)scoutsPointData.time2point);
			addPoints = Mathf.Min(addPoints, scoutsPointData.maxPoints);

			if (addPoints < scoutsPointData.maxPoints)
			{
				startTs += scoutsPointData.time2point;
			}
			else
			{
				startTs = currentTs - (scoutsPointData.maxPoints - 1) * scoutsPointData.time2point;
			}
		}
	}
	
	public void RefillScoutPoints()
	{
		// Zero is read by ScoutUsed as "points full".
		startTs = 0;
	}
}
