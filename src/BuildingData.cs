/*
 * Loads one building type's level table from JSON. It reads costs, build times and evo values for
 * levels 1 through level_max, plus the building levels each level requires. Lists start at index
 * 0, so level n is read at n - 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;


public class BuildingData
{
	public BuildingType type;
	public string name;
	public string menuTitle;
	public int maxLevel = 9;

	public ObmelorDictionary<int, ObmelorDictionary<BuildingType, int>> requirements;

	public string id;

	private List<int[]> unlockPrices = new List<int[]>();
	private List<int> unlockTimes = new List<int>();

	public List<int> evo = new List<int>();

	public BuildingData(JSONClass objGeneral, JSONClass buildingData, BuildingType aType)
	{
		id = aType.ToString().ToLower();
		name = LocalizationManager.Instance.GetText("tid_building_" + id);
		menuTitle = LocalizationManager.Instance.GetText("tid_building_" + id + "_menu");
		maxLevel = objGeneral["level_max"].AsInt;
		type = aType;

		// Reads keys 1 to maxLevel as strings, storing each level's t, u and c, in that order, as
		// one three-element cost array.
		for(int i = 1; i <= maxLevel; i++)
		{
			int[] resources = new int[3];

			JSONClass dataLevel = buildingData[i.ToString()].AsObject;

			resources[0] = dataLevel["t"].AsInt;
			resources[1] = dataLevel["u"].AsInt;
			resources[2] = dataLevel["c"].AsInt;
			unlockPrices.Add(resources);
			unlockTimes.Add(dataLevel["time"].AsInt);

			evo.Add(dataLevel["evo"].AsInt);
		}
		requirements = new ObmelorDictionary<int, ObmelorDictionary<BuildingType, int>>();
		// Every key of buildingData, not only 1 to maxLevel, must parse as an int. Each level's
		// required map turns building names into BuildingType and stores the level required.
		foreach(var buildingLevel in buildingData.AsObject)
		{
			JSONClass level = buildingLevel.Value.AsObject;
			var currentLevelRequirements = new ObmelorDictionary<BuildingType, int>();
			foreach(var levelP in level["required"].AsObject)
			{
				BuildingType bType = Utils.GetBuildingTypeByName(levelP.Key);
				currentLevelRequirements[bType] = levelP.Value.AsInt;
			}

			requirements[int.Parse(buildingLevel.Key)] = currentLevelRequirements;
		}
	}

	public int GetSpeedupCost(int remainingSeconds)
	{
		return GameDataManager.Instance.GetSpeedupCost(remainingSeconds);
    }

	public int[] GetUpgradeCost(int level)
	{
		// Level 3 returns unlockPrices[2]; level 0 or a level above maxLevel throws
		// ArgumentOutOfRangeException.
		return unlockPrices[level - 1];
	}

	public int GetUpgradeTime(int level)
	{
		return unlockTimes[level - 1];
	}
}
