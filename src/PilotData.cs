/*
 * Describes one pilot's static configuration read from JSON: class, level cap, XP curve
 * parameters, skill unlock levels, medal card thresholds, two titan lists, and base, per-level and
 * upgrade stats. The XP curve is quadratic in level. getXP and GetPiloMaxXP evaluate the curve,
 * and GetLevelByXP inverts it. The medal methods scan the card thresholds from the highest down.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using System;

public class PilotData
{
	public string name;

	public TitanClass titanClass;

	public int levelMax;

	public int xpMax;

	public int xpMin;

	public int xpLast;

	public List<int> cardsToUnlock;

	public float statAttack;

	public float statDefense;

	public float statAgility;

	public float statTactic;

	public List<int> goodTitans;

	public List<int> badTitans;

	public float statAttackLevelUp;

	public float statDefenseLevelUp;

	public float statAgilityLevelUp;

	public float statTacticLevelUp;

	public float statAttackUpgrade;

	public float statDefenseUpgrade;

	public float statAgilityUpgrade;

	public float statTacticUpgrade;

	public ObmelorDictionary<int, List<string>> skills;

	public PilotData(string aName, JSONClass obj)
	{
		name = aName;
		// COUNT stays as the value when the class text matches none of the first four enum names,
		// compared case-insensitively.
		titanClass = TitanClass.COUNT;
		levelMax = obj["level_max"].AsInt;
		for (int i = 0; i < 4; i++)
		{
			if (obj["class"].Value.ToLower() == ((TitanClass)i).ToString().ToLower())
			{
				titanClass = (TitanClass)i;
				break;
			}
		}
		skills = new ObmelorDictionary<int, List<string>>();
		xpMin = obj["xp_min"].AsInt;
		xpMax = obj["xp_max"].AsInt;
		xpLast = obj["xp_last"].AsInt;
		foreach (KeyValuePair<string, JSONNode> item in obj["skills_unlock"].AsObject)
		{
			JSONArray asArray = item.Value.AsArray;
			List<string> list = new List<string>();
			foreach (JSONNode item2 in asArray)
			{
				list.Add(item2.Value);
			}
			// Keys must be integer level strings; otherwise int.Parse throws FormatException.
			skills[int.Parse(item.Key)] = list;
		}
		int num = 1;
		cardsToUnlock = new List<int>();
		// Reads medal_1, medal_2 and so on, stopping at the first missing number, so a gap drops
		// every later threshold.
		while (obj.ContainsKey("medal_" + num))
		{
			cardsToUnlock.Add(obj["medal_" + num].AsInt);
			num++;
		}
		goodTitans = new List<int>();
		foreach (JSONNode item3 in obj["collection_pos"].AsArray)
		{
			goodTitans.Add(item3.AsInt);
		}
		badTitans = new List<int>();
		foreach (JSONNode item4 in obj["collection_neg"].AsArray)
		{
			badTitans.Add(item4.AsInt);
		}
		statAttack = obj["strength"].AsFloat;
		statDefense = obj["defense"].AsFloat;
		statAgility = obj["agility"].AsFloat;
		statTactic = obj["tactic"].AsFloat;
		statAttackLevelUp = obj["strength_levelup"].AsFloat;
		statDefenseLevelUp = obj["defense_levelup"].AsFloat;
		statAgilityLevelUp = obj["agility_levelup"].AsFloat;
		statTacticLevelUp = obj["tactic_levelup"].AsFloat;
		statAttackUpgrade = obj["strength_upgrade"].AsFloat;
		statDefenseUpgrade = obj["defense_upgrade"].AsFloat;
		statAgilityUpgrade = obj["agility_upgrade"].AsFloat;
		statTacticUpgrade = obj["tactic_upgrade"].AsFloat;
	}

	public int GetStat(PilotStat statType)
	{
		return 1;
	}

	public Color GetPilotLevelColor()
	{
		return Color.white;
	}

	/// <summary>
	/// Skills whose type_effect is 4 sort before all others, and within each group the order is by
	/// unlock level. List.Sort is not stable, so skills with the same level may come out in any
	/// order.
	/// </summary>
	public static int CompareSkillsOrder(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		SkillsParams skillsParams = GameDataManager.Instance.skills[a.Key];
		SkillsParams skillsParams2 = GameDataManager.Instance.skills[b.Key];
		if (skillsParams.type_effect == 4 && skillsParams2.type_effect != 4)
		{
			return -1;
		}
		if (skillsParams.type_effect != 4 && skillsParams2.type_effect == 4)
		{
			return 1;
		}
		return a.Value.CompareTo(b.Value);
	}

	public List<string> GetSkillsForPilot(string pilot, int level)
	{
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
		foreach (KeyValuePair<int, List<string>> skill in skills)
		{
			if (level >= skill.Key)
			{
				foreach (string item in skill.Value)
				{
					list.Add(new KeyValuePair<string, int>(item, skill.Key));
				}
			}
		}
		list.Sort(CompareSkillsOrder);
		List<string> list2 = new List<string>();
		foreach (KeyValuePair<string, int> item2 in list)
		{
			list2.Add(item2.Key);
		}
		return list2;
	}

	public int GetLevelUnlock(string skill)
	{
		foreach (KeyValuePair<int, List<string>> skill2 in skills)
		{
			foreach (string item in skill2.Value)
			{
				if (item == skill)
				{
					return skill2.Key;
				}
			}
		}
		return -1;
	}

	public int getXP(int level)
	{
		if (level < 2)
		{
			return xpMin;
		}
		int result;
		try
		{
			// xp(L) = xpMin + (xpMax-xpMin)/(levelMax-1)*(L-1) +
			// (xpLast-xpMax)/(levelMax-1)^2*(L-1)^2, so level 1 gives xpMin and levelMax gives
			// xpLast. Example: with xpMin 100, xpMax 1000, xpLast 1900 and levelMax 10, level 4
			// gives 100 + 100*3 + (900/81)*9 = 500.
			result = Mathf.RoundToInt((float)xpMin + (float)(xpMax - xpMin) / (float)(levelMax - 1) * (float)(level - 1) + (float)(xpLast - xpMax) / Mathf.Pow(levelMax - 1, 2f) * Mathf.Pow(level - 1, 2f));
		}
		catch (DivideByZeroException ex)
		{
			Debug.LogException(ex);
			result = xpMin;
		}
		return result;
	}

	public int GetMedals(int numCards)
	{
		// Scans from the highest threshold down and returns how many thresholds are reached: with
		// [10, 30, 60] and 35 cards, index 1 matches, giving 2. A 0 met before any reached
		// threshold ends the scan with 0.
		for (int num = cardsToUnlock.Count - 1; num >= 0; num--)
		{
			if (cardsToUnlock[num] == 0)
			{
				return 0;
			}
			if (cardsToUnlock[num] <= numCards)
			{
				return Mathf.Min(num + 1, cardsToUnlock.Count);
			}
		}
		return 0;
	}

	public void GetCardsForNextMedal(int numCards, out int prev, out int next)
	{
		prev = 0;
		next = 0;
		for (int num = cardsToUnlock.Count - 1; num >= 0; num--)
		{
			if (cardsToUnlock[num] == 0)
			{
				next = GameDataManager.Instance.GetCardsToUnlock(name);
				return;
			}
			if (cardsToUnlock[num] <= numCards)
			{
				prev = cardsToUnlock[num];
				// The last threshold has no successor, so next repeats prev. With [10, 30, 60] and
				// 35 cards, prev is 30 and next is 60.
				next = ((num != cardsToUnlock.Count - 1) ? cardsToUnlock[num + 1] : prev);
				return;
			}
		}
		next = GameDataManager.Instance.GetCardsToUnlock(name);
	}

	public int GetLevelByXP(int xp)
	{
		int num = levelMax;
		int num2 = xpMin;
		int num3 = xpMax;
		int num4 = xpLast;
		float num5 = num;
		if (xp < num2)
		{
			return 1;
		}
		float num6 = (float)(num4 - num3) / Mathf.Pow(num - 1, 2f);
		float num7 = (float)(num3 - num2) / (num5 - 1f);
		float num8 = (float)num2 - (float)xp;
		// Solves a*t^2 + b*t + (xpMin - xp) = 0 for t = level - 1, taking the positive root of the
		// quadratic formula as the inverse of GetPiloMaxXP. With the getXP example numbers and xp
		// 500, t is 3 and the result is 4.
		float num9 = (0f - num7 + Mathf.Sqrt(num7 * num7 - 4f * num6 * num8)) / (2f * num6);
		int num10 = Mathf.RoundToInt(num9 + 1f);
		// Rounding can land one level low; if xp still exceeds that level's curve value, the level
		// is raised by one.
		if ((float)xp > (float)GetPiloMaxXP(num10))
		{
			num10++;
		}
		return num10;
	}

	public int GetPiloMaxXP(int level)
	{
		int num = levelMax;
		int num2 = xpMin;
		int num3 = xpMax;
		int num4 = xpLast;
		float num5 = num;
		float num6 = (float)(num4 - num3) / Mathf.Pow(num - 1, 2f) * Mathf.Pow(level - 1, 2f);
		float num7 = (float)(num3 - num2) / (num5 - 1f) * (float)(level - 1);
		float num8 = (float)num2;
		return Mathf.RoundToInt(num6 + num7 + num8);
	}
}
