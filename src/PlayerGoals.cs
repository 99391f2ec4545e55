/*
 * Tracks a player's goal progress: claimed goal ids per category, the lifetime GoalsData totals,
 * the per-day GoalsDailyData counters and the daily start timestamp. The constructor reads all of
 * these from one JSON object, and CreateJSONData writes them back under the same keys. The event
 * methods update the daily counters, the lifetime totals, or both.
 */
using SimpleJSON;
using System.Collections.Generic;

public class PlayerGoals
{
	public GoalsData goalsData;

	public GoalsDailyData dailyData;

	public ObmelorDictionary<GoalCategory, List<int>> claimed;

	public int goalsLastDeletedTs;

	public PlayerGoals(JSONClass obj)
	{
		// Exactly four categories get lists here, and CreateJSONData reads those same four, so it
		// relies on this constructor having run. Ids are appended as read, duplicates included.
		claimed = new ObmelorDictionary<GoalCategory, List<int>>();
		claimed[GoalCategory.BATTLE] = new List<int>();
		foreach (JSONNode item in obj["battles"].AsArray)
		{
			claimed[GoalCategory.BATTLE].Add(item.AsInt);
		}
		claimed[GoalCategory.DAILY] = new List<int>();
		foreach (JSONNode item2 in obj["daily"].AsArray)
		{
			claimed[GoalCategory.DAILY].Add(item2.AsInt);
		}
		claimed[GoalCategory.UPGRADE] = new List<int>();
		foreach (JSONNode item3 in obj["upgrades"].AsArray)
		{
			claimed[GoalCategory.UPGRADE].Add(item3.AsInt);
		}
		claimed[GoalCategory.TITANS] = new List<int>();
		foreach (JSONNode item4 in obj["titans"].AsArray)
		{
			claimed[GoalCategory.TITANS].Add(item4.AsInt);
		}
		goalsData = new GoalsData(obj["total_params"].AsObject);
		dailyData = new GoalsDailyData(obj["daily_params"].AsObject);
		// The daily_start value is held in goalsLastDeletedTs and written back under daily_start.
		goalsLastDeletedTs = obj["daily_start"].AsInt;
	}

	public JSONClass CreateJSONData()
	{
		JSONClass jSONClass = new JSONClass();
		JSONArray jSONArray = new JSONArray();
		foreach (int item in claimed[GoalCategory.DAILY])
		{
			jSONArray.Add(new JSONData(item));
		}
		jSONClass["daily"] = jSONArray;
		JSONArray jSONArray2 = new JSONArray();
		foreach (int item2 in claimed[GoalCategory.UPGRADE])
		{
			jSONArray2.Add(new JSONData(item2));
		}
		jSONClass["upgrades"] = jSONArray2;
		JSONArray jSONArray3 = new JSONArray();
		foreach (int item3 in claimed[GoalCategory.TITANS])
		{
			jSONArray3.Add(new JSONData(item3));
		}
		jSONClass["titans"] = jSONArray3;
		JSONArray jSONArray4 = new JSONArray();
		foreach (int item4 in claimed[GoalCategory.BATTLE])
		{
			jSONArray4.Add(new JSONData(item4));
		}
		jSONClass["battles"] = jSONArray4;
		jSONClass["daily_start"] = new JSONData(goalsLastDeletedTs);
		jSONClass["daily_params"] = dailyData.CreateJSONData();
		jSONClass["total_params"] = goalsData.CreateJSONData();
		return jSONClass;
	}

	/// <summary>
	/// Counts the fuse in both the totals and the daily data, and only ever raises the class's best
	/// power. Power is truncated to int, so 150.7 over a stored 120 records 150.
	/// </summary>
	public void PieceFused(Titan titan)
	{
		goalsData.fuserUsed++;
		dailyData.fused++;
		if (!goalsData.maxPower.ContainsKey(titan.titanClass))
		{
			goalsData.maxPower[titan.titanClass] = 0;
		}
		if (goalsData.maxPower[titan.titanClass] < titan.power)
		{
			goalsData.maxPower[titan.titanClass] = (int)titan.power;
		}
	}

    public void PieceRanked(Titan titan)
    {
        goalsData.fuserUsed++;
        dailyData.fused++;
        if (!goalsData.maxPower.ContainsKey(titan.titanClass))
        {
            goalsData.maxPower[titan.titanClass] = 0;
        }
        if (goalsData.maxPower[titan.titanClass] < titan.power)
        {
            goalsData.maxPower[titan.titanClass] = (int)titan.power;
        }
        // Only creates an empty part table for the class; no part rank is written here.
        if (!goalsData.rank.ContainsKey(titan.titanClass))
        {
            goalsData.rank[titan.titanClass] = new ObmelorDictionary<TitanPartType, int>();
        }
    }

	public void ForgeUsed()
	{
		goalsData.numForged++;
		dailyData.numForged++;
	}

	/// <summary>
	/// Pilot unlocks go to the lifetime totals only, while level-ups in PilotLevelUp go to the
	/// daily counter only.
	/// </summary>
	public void PilotUnlocked(TitanClass tc)
	{
		if (!goalsData.pilotClasses.ContainsKey(tc))
		{
			goalsData.pilotClasses[tc] = 0;
		}
		goalsData.pilotClasses[tc]++;
	}

	public void PilotLevelUp(string pilot)
	{
		dailyData.pilot++;
	}

	public void SkillUnlocked(TitanClass tc)
	{
		if (!goalsData.skillClasses.ContainsKey(tc))
		{
			goalsData.skillClasses[tc] = 0;
		}
		goalsData.skillClasses[tc]++;
	}

	public void TurretsDestroyed(ObmelorDictionary<string, int> destroyed)
	{
		// Every type's count adds to one daily sum and to its own lifetime total: {a: 2, b: 3}
		// raises daily turrets by 5, a by 2 and b by 3.
		foreach (KeyValuePair<string, int> item in destroyed)
		{
			dailyData.turrets += item.Value;
			if (!goalsData.battle.ContainsKey(item.Key))
			{
				goalsData.battle[item.Key] = item.Value;
			}
			else
			{
				goalsData.battle[item.Key] += item.Value;
			}
		}
	}

	/// <summary>
	/// Besides the assembly counts, updates best power the same way as PieceFused.
	/// </summary>
	public void TitanAssembled(Titan t)
	{
		dailyData.assembled++;
		if (!goalsData.maxPower.ContainsKey(t.titanClass))
		{
			goalsData.maxPower[t.titanClass] = 0;
		}
		if (goalsData.maxPower[t.titanClass] < t.power)
		{
			goalsData.maxPower[t.titanClass] = (int)t.power;
		}
		if (!goalsData.assembled.ContainsKey(t.titanClass))
		{
			goalsData.assembled[t.titanClass] = 0;
		}
		goalsData.assembled[t.titanClass]++;
	}

	public void BuildingUpgraded()
	{
		dailyData.building++;
	}

	public void AutoBattleUsed()
	{
		dailyData.autobattle++;
	}

	public void PVE_Completed()
	{
		dailyData.pveMap++;
	}

	public void PVP_Attack()
	{
		dailyData.pvpAttack++;
	}

	public void PVP_WIN()
	{
		dailyData.pvpWin++;
	}
}
