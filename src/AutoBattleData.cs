/*
 * Holds auto-battle settings and parses per-roll tuning from a SimpleJSON tree. NewAutoBattleData
 * reads scalar limits from the "const" object and builds an AutoBattleRollData for each entry of
 * the "rolls" object. Each roll takes its numeric key as diff and its fields as win, completed,
 * armor bounds and difficulty. AutoBattleData itself is a plain field holder with no parsing.
 */
using System.Collections.Generic;
using System.Globalization;

using SimpleJSON;

/// <summary>
/// Auto battle data.
/// </summary>
public class AutoBattleData
{
	public int maxPoints;
	public int timeToNextPoint;
	public int refillCost;
	public int autoBattleMaxArtifacts;

	public AutoBattleData()
	{
	}
}

/// <summary>
/// Auto battle roll data.
/// </summary>
public class AutoBattleRollData
{
	public float diff;
	public float win;
	public float completed;
	public float armorMin;
	public float armorMax;
	public int difficulty;

	public AutoBattleRollData (KeyValuePair <string, JSONNode> kp)
	{
		// The key is parsed with the invariant culture, so "0.5" reads as 0.5 on any device
		// locale. A non-numeric key makes float.Parse throw, which aborts construction of the
		// whole NewAutoBattleData.
		diff = float.Parse (kp.Key, CultureInfo.InvariantCulture);
		win = kp.Value.AsObject ["win"].AsFloat;
		completed = kp.Value.AsObject ["completed"].AsFloat;
		armorMin = kp.Value.AsObject ["armor_min"].AsFloat;
		armorMax = kp.Value.AsObject ["armor_max"].AsFloat;
		difficulty = kp.Value.AsObject ["difficulty"].AsInt;
	}
}

/// <summary>
/// New auto battle data.
/// </summary>
public class NewAutoBattleData
{
	public int power2difficulty;
	public int skillLevel2difficulty;
	public int numDifficulties;
	public List <AutoBattleRollData> rollData;

	public NewAutoBattleData(JSONClass obj)
	{
		var cconst = obj ["const"].AsObject;
		power2difficulty = cconst ["power2difficulty"].AsInt;
		skillLevel2difficulty = cconst ["skill_level2difficulty"].AsInt;
		numDifficulties = cconst ["num_difficulties"].AsInt;

		var rollJsonObj = obj ["rolls"].AsObject;

		rollData = new List<AutoBattleRollData> ();
		// Rolls are added in the object's enumeration order, one per key, and are not sorted by
		// diff.
		foreach (var kp in rollJsonObj) {
			rollData.Add (new AutoBattleRollData (kp));
		}
	}
}
