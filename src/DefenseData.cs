/*
 * Holds defense and turret stat records, and turns min, max and last values into per-level stats.
 * DefenseStats.getValue fits a curve through three points: min at level 1, max plus a quadratic
 * term, and last at max_level. The overloads without a level use MegaManagerBattle.LEVEL, and the
 * PVE overloads scale DPS and armor by the level generator's multipliers for the given level type.
 */
using UnityEngine;
using SimpleJSON;

public class DefenseStatsBoss
{
	public float armor;
	public float energyRange;
	public float energyDPS;
	public float cadency;
}

public class DefenseData
{
	public int levelMax;
	public float armorMin;
	public float armorMax;
	public float armorLast;
	public float dpsMin;
	public float dpsMax;
	public float dpsLast;
	public float bonusMin;
	public float bonusMax;
	public float bonusLast;
	public float range;
	public float cadency;
	public string defenseType;
	public string prefab;
	public int scale;
}

public class DefenseDataSpecific
{
	public float armor;
	public float dps;
	public float bonus;
}

public class DefenseEvoData
{
	public int evo;
	public int pointsMax;
	public float armor;
	public float dps;
	public float bonus;
	public float range;
	public string title;
	public string description;
	public string turret;
}

/// <summary>
/// Per-level settings for the defense building, including point budget, slots and turret limits.
/// </summary>
public class DefenseBuildingData {
    public int points;
    public int[] slots;
    public int slot_turrets;
    public int max_turrets;
    public int doorArmor;
    public ObmelorDictionary<string, int> turrets;
    public int maxTitans;
    public int repairCostT;
}

public class DefenseStats
{
    public float areaDamageOfAirBomb = 1f;

    public DefenseStats() {}

    public float shield;
    public float armor_min;
    public float armor_max;
    public float armor_last;
    public float energyRange;
    public float energyDPS_min;
    public float energyDPS_max;
    public float energyDPS_last;
    public float cadency;
    public bool canAttackThroughObstacles;
    public bool canAttackWithAirBomb;
    public float bonus_min;
    public float bonus_max;
    public float bonus_last;
    public int max_level;

    /// <summary>
    /// Uses the global battle level instead of a level passed in.
    /// </summary>
    public float GetDPS()
    {
        return getValue(MegaManagerBattle.LEVEL, max_level, energyDPS_min, energyDPS_max, energyDPS_last);
    }

    public float GetArmor()
    {
        return getValue(MegaManagerBattle.LEVEL, max_level, armor_min, armor_max, armor_last);
    }

    public float GetBonus()
    {
        return getValue(MegaManagerBattle.LEVEL, max_level, bonus_min, bonus_max, bonus_last);
    }

    public float GetDPS(int level, int levelType)
    {
        // The PVE multiplier comes from levelGeneratorData for PVE_MODE and the given levelType;
        // bonus gets no multiplier.
        return getValue(level, max_level, energyDPS_min, energyDPS_max, energyDPS_last) * GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][levelType].dpsMultiplier;
    }

    public float GetArmor(int level, int levelType)
    {
        return getValue(level, max_level, armor_min, armor_max, armor_last) * GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][levelType].armorMultiplier;
    }

    public float GetBonus(int level, int levelType)
    {
        return getValue(level, max_level, bonus_min, bonus_max, bonus_last);
    }

    /// <summary>
    /// Worked example with min 10, max 20, last 40 and max level 11: level 1 gives 10, level 6
    /// gives 10 + 5 + 5 = 20, and level 11 gives 10 + 10 + 20 = 40. The linear part reaches max at
    /// the top level and the squared part adds last minus max.
    /// </summary>
    public static float getValue(int level, int max_levelValue, float min, float max, float last)
    {
        if (level < 2) {
            return min;
        }

        return min + (max - min) / (max_levelValue - 1) * (level - 1) + (last - max) / Mathf.Pow((max_levelValue - 1), 2) * Mathf.Pow(level - 1, 2);
    }
}
