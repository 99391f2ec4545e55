/*
 * Keeps lifetime goal totals: two plain counters; per-titan-class tallies of pilots, skills and
 * assembled titans; the best power reached per class; destroyed turrets per type; and a rank table
 * per class and part. The constructor fills the dictionaries from nested JSON objects, converting
 * class and part keys through Utils. CreateJSONData writes them back as lowercased enum names. The
 * getters treat a missing entry as zero progress, except max power, which falls back to the
 * player's current value.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SimpleJSON;

public class GoalsData
{
	public int fuserUsed;

	public int numForged;

	public ObmelorDictionary<TitanClass, int> pilotClasses = new ObmelorDictionary<TitanClass, int>();

	public ObmelorDictionary<TitanClass, int> skillClasses = new ObmelorDictionary<TitanClass, int>();

	public ObmelorDictionary<TitanClass, int> assembled = new ObmelorDictionary<TitanClass, int>();

	public ObmelorDictionary<TitanClass, int> maxPower = new ObmelorDictionary<TitanClass, int>();

	/// <summary>
	/// Keyed by raw turret type strings, unlike the class-keyed tables, so these keys pass through
	/// serialization unchanged.
	/// </summary>
	public ObmelorDictionary<string, int> battle = new ObmelorDictionary<string, int>();

	/// <summary>
	/// Two levels: titan class, then part type, mapping to an int rank. Each class present owns its
	/// own inner dictionary.
	/// </summary>
	public ObmelorDictionary<TitanClass, ObmelorDictionary<TitanPartType, int>> rank = new ObmelorDictionary<TitanClass, ObmelorDictionary<TitanPartType, int>>();

	public GoalsData(JSONClass obj)
	{
		fuserUsed = obj["fuser_used"].AsInt;
		numForged = obj["num_forged"].AsInt;

		// Each key is converted with Utils.ClassTextToClass, and CreateJSONData writes lowercased
		// enum names, so saving and reloading depends on that method accepting those names.
		foreach (KeyValuePair<string, JSONNode> item in obj["pilot_classes"].AsObject)
		{
			TitanClass titanClass = Utils.ClassTextToClass(item.Key);
			pilotClasses[titanClass] = item.Value.AsInt;
		}

		foreach (KeyValuePair<string, JSONNode> item2 in obj["skill_classes"].AsObject)
		{
			TitanClass titanClass2 = Utils.ClassTextToClass(item2.Key);
			skillClasses[titanClass2] = item2.Value.AsInt;
		}

		foreach (KeyValuePair<string, JSONNode> item3 in obj["assembled"].AsObject)
		{
			TitanClass titanClass3 = Utils.ClassTextToClass(item3.Key);
			assembled[titanClass3] = item3.Value.AsInt;
		}

		foreach (KeyValuePair<string, JSONNode> item4 in obj["power"].AsObject)
		{
			TitanClass titanClass4 = Utils.ClassTextToClass(item4.Key);
			maxPower[titanClass4] = item4.Value.AsInt;
		}

		foreach (KeyValuePair<string, JSONNode> item5 in obj["battle"].AsObject)
		{
			battle[item5.Key] = item5.Value.AsInt;
		}

		foreach (KeyValuePair<string, JSONNode> item6 in obj["rank"].AsObject)
		{
			TitanClass titanClass5 = Utils.ClassTextToClass(item6.Key);
			// A fresh inner dictionary for each class entry, so part ranks of different classes
			// never share storage.
			rank[titanClass5] = new ObmelorDictionary<TitanPartType, int>();

			foreach (KeyValuePair<string, JSONNode> item7 in item6.Value.AsObject)
			{
				TitanPartType bodyPartByString = Utils.GetBodyPartByString(item7.Key);
				rank[titanClass5][bodyPartByString] = item7.Value.AsInt;
			}
		}
	}

	public JSONClass CreateJSONData()
	{
		JSONClass jSONClass = new JSONClass();
		jSONClass["fuser_used"] = new JSONData(fuserUsed);
		jSONClass["num_forged"] = new JSONData(numForged);
		JSONClass jSONClass2 = new JSONClass();
		foreach (KeyValuePair<TitanClass, int> pilotClass in pilotClasses)
		{
			jSONClass2[pilotClass.Key.ToString().ToLower()] = new JSONData(pilotClass.Value);
		}
		jSONClass["pilot_classes"] = jSONClass2;
		JSONClass jSONClass3 = new JSONClass();
		foreach (KeyValuePair<TitanClass, int> skillClass in skillClasses)
		{
			jSONClass3[skillClass.Key.ToString().ToLower()] = new JSONData(skillClass.Value);
		}
		jSONClass["skill_classes"] = jSONClass3;
		JSONClass jSONClass4 = new JSONClass();
		foreach (KeyValuePair<TitanClass, int> item in assembled)
		{
			jSONClass4[item.Key.ToString().ToLower()] = new JSONData(item.Value);
		}
		jSONClass["assembled"] = jSONClass4;
		JSONClass jSONClass5 = new JSONClass();
		foreach (KeyValuePair<TitanClass, int> item2 in maxPower)
		{
			jSONClass5[item2.Key.ToString().ToLower()] = new JSONData(item2.Value);
		}
		jSONClass["power"] = jSONClass5;
		JSONClass jSONClass6 = new JSONClass();
		foreach (KeyValuePair<string, int> item3 in battle)
		{
			jSONClass6[item3.Key] = new JSONData(item3.Value);
		}
		jSONClass["battle"] = jSONClass6;
		JSONClass jSONClass7 = new JSONClass();
		// Nested the same way the constructor reads it: one object per class, holding an object
		// that maps part names to ranks.
		foreach (KeyValuePair<TitanClass, ObmelorDictionary<TitanPartType, int>> item4 in rank)
		{
			JSONClass jSONClass8 = new JSONClass();
			foreach (KeyValuePair<TitanPartType, int> item5 in item4.Value)
			{
				jSONClass8[item5.Key.ToString().ToLower()] = new JSONData(item5.Value);
			}
			jSONClass7[item4.Key.ToString().ToLower()] = jSONClass8;
		}
		jSONClass["rank"] = jSONClass7;
		return jSONClass;
	}

	public int GetRank(TitanClass titanClass, TitanPartType partType)
	{
		if (!rank.ContainsKey(titanClass))
		{
			return 0;
		}
		if (!rank[titanClass].ContainsKey(partType))
		{
			return 0;
		}
		return rank[titanClass][partType];
	}

	public int GetUnlockedPilots(TitanClass titanClass)
	{
		if (!pilotClasses.ContainsKey(titanClass))
		{
			return 0;
		}
		return pilotClasses[titanClass];
	}

	public int GetNumSkillsUnlocked(TitanClass titanClass)
	{
		if (!skillClasses.ContainsKey(titanClass))
		{
			return 0;
		}
		return skillClasses[titanClass];
	}

	/// <summary>
	/// Unlike the other getters, a class with no recorded power does not read as 0 but as the
	/// player's current maximum for that class from PlayerManager, so this goal starts from what
	/// the player already has.
	/// </summary>
	public int GetTitanMaxPower(TitanClass titanClass)
	{
		if (!maxPower.ContainsKey(titanClass))
		{
			return PlayerManager.Instance.player.GetMaxTitanPower(titanClass);
		}
		return maxPower[titanClass];
	}

	/// <summary>
	/// Reads the totals that PlayerGoals.TurretsDestroyed accumulates; a type never destroyed
	/// returns 0.
	/// </summary>
	public int GetNumDestroyedTurrets(string type)
	{
		if (!battle.ContainsKey(type))
		{
			return 0;
		}
		return battle[type];
	}

	public int GetNumTitansAssembled(TitanClass titanClass)
	{
		if (!assembled.ContainsKey(titanClass))
		{
			return 0;
		}
		return assembled[titanClass];
	}
}
