/*
 * Builds a read-only snapshot of another player from one JSON object: resources, trophies, titan
 * parts, titans, buildings, artifacts, defenses and pilots are all parsed once in the constructor.
 * Parsing order matters because later objects are given earlier ones: parts are linked after
 * titans exist, and pilots receive the hangar and titan dictionary. The query methods then filter
 * these collections or combine per-level defense tables from GameDataManager with the player's
 * evolution levels. The random piece and artifact picks are cached on first call.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// Enemy users (are not allowed to modify their Titans, free/pick titans boosts or change PvE squads, but can check them)
public class EnemyPlayer
{
	public string UID = string.Empty;
	private int titanium;
	private int uranium;
	private int credits;
	public int trophies;
	public int totalTitanPower;

	public ObmelorDictionary<string, PlayerTitanPart> titanParts = new ObmelorDictionary<string, PlayerTitanPart>();
	public ObmelorDictionary<string, Titan> titans = new ObmelorDictionary<string, Titan>();
	public ObmelorDictionary<string, int> artifacts = new ObmelorDictionary<string, int>();
	public ObmelorDictionary<string, PlayerPilot> pilots = new ObmelorDictionary<string, PlayerPilot>();
	public ObmelorDictionary<string, PlayerDefenseInfo> defenses = new ObmelorDictionary<string, PlayerDefenseInfo>();
	public List<int> modifiedCollections = new List<int>();
	private HangarBuilding hangar;
	private DefenseBuilding defense;
	private MainBaseBuilding mainBase;
	private AlliancesBuilding alliances;
	public string pvpName;

	/// <summary>
	/// All state comes from this single parse; no fields are filled later by other shown code.
	/// </summary>
	public EnemyPlayer(JSONClass obj)
	{
		ParseUserData(obj);
	}

	public int GetTitanium()
	{
		return titanium;
	}

	public int GetUranium()
	{
		return uranium;
	}

	public int GetCredits()
	{
		return credits;
	}

	/// <summary>
	/// Expects the object to hold buildings, resources, pieces, titans, artifacts, pilots,
	/// defenses, userData, locked and player sections; resources use the keys t, u and c for
	/// titanium, uranium and credits.
	/// </summary>
	private void ParseUserData(JSONClass obj)
	{
		Debug.Log(obj);
		JSONClass buildings = obj["buildings"].AsObject;
		JSONClass resources = obj["resources"].AsObject;
		JSONClass parts = obj["pieces"].AsObject;
		JSONClass titansObj = obj["titans"].AsObject;
		JSONClass artArr = obj["artifacts"].AsObject;
		JSONClass pilotsArr = obj["pilots"].AsObject;
		JSONClass defenses = obj["defenses"].AsObject;
		JSONClass userData = obj["userData"].AsObject;
		// Uids of titans the player has locked into defense, applied at the very end once all
		// titans exist.
		JSONArray lockedTs = obj["locked"].AsObject["titans_defense"].AsArray;
		JSONClass jsonPlayer = obj["player"].AsObject;

		titanium = resources["t"].AsInt;
		uranium = resources["u"].AsInt;
		credits = resources["c"].AsInt;
		totalTitanPower = jsonPlayer["power"].AsInt;
		trophies = jsonPlayer["trophies"].AsInt;

		titanParts = new ObmelorDictionary<string, PlayerTitanPart>();
		if (parts != null)
		{
			foreach (KeyValuePair<string, JSONNode> entry in parts)
			{
				JSONClass container = entry.Value.AsObject;
				PlayerTitanPart ptp = new PlayerTitanPart(entry.Key, container);
				titanParts.Add(ptp.uid, ptp);
			}
		}

		titans = new ObmelorDictionary<string, Titan>();
		if (titansObj != null)
		{
			foreach (KeyValuePair<string, JSONNode> entry in titansObj)
			{
				Titan t = new Titan(entry.Key, entry.Value.AsObject, true, this);
				titans.Add(t.uid, t);
			}
		}

		// Runs only after every titan has been built, so each part gets this player when its
		// titans dictionary is already complete.
		foreach (PlayerTitanPart ptp in titanParts.Values)
		{
			ptp.SetTitan(this);
		}

		hangar = new HangarBuilding(BuildingType.HANGAR, buildings["hangar"].AsObject["level"].AsInt, buildings["hangar"].AsObject, true);
		JSONClass pvpData = obj["pvp"].AsObject;

		// A missing alliance building gets level 0, while missing defense or main base buildings
		// fall back to level 1 below.
		if (buildings.ContainsKey("alliance"))
		{
			alliances = new AlliancesBuilding(BuildingType.ALLIANCE, buildings["alliance"].AsObject["level"].AsInt, buildings["alliance"].AsObject);
		}
		else
		{
			alliances = new AlliancesBuilding(BuildingType.ALLIANCE, 0, null);
		}

		if (buildings["defense"] != null)
		{
			// The defense building also takes the pvp start value; without a defense entry it gets
			// start 0.
			defense = new DefenseBuilding(BuildingType.DEFENSE, buildings["defense"].AsObject["level"].AsInt, buildings["defense"].AsObject, pvpData["start"].AsInt);
		}
		else
		{
			defense = new DefenseBuilding(BuildingType.DEFENSE, 1, null, 0);
		}

		if (buildings["main_base"] != null)
		{
			mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, buildings["main_base"].AsObject["level"].AsInt, buildings["main_base"].AsObject);
		}
		else
		{
			mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, 1, null);
		}

		pvpName = userData["pvp_name"].Value;

		artifacts = new ObmelorDictionary<string, int>();
		// Each artifact key maps to an owned count, used later by GetNumberOfRandomArtifacts.
		foreach (KeyValuePair<string, JSONNode> entry in artArr)
		{
			if (!artifacts.ContainsKey(entry.Key))
			{
				artifacts[entry.Key] = 0;
			}

			artifacts[entry.Key] = entry.Value.AsInt;
		}

		this.defenses = new ObmelorDictionary<string, PlayerDefenseInfo>();
		foreach (KeyValuePair<string, JSONNode> entry in defenses)
		{
			PlayerDefenseInfo pdi = new PlayerDefenseInfo(entry.Value.AsArray);
			this.defenses[entry.Key] = pdi;
		}

		// Pilots are parsed last among the collections because they take the hangar and the titans
		// dictionary; they are keyed by GameDataManager's new name for the JSON key, not by the
		// raw key.
		foreach (KeyValuePair<string, JSONNode> entry in pilotsArr)
		{
			PlayerPilot p = new PlayerPilot(entry.Key, entry.Value.AsObject, hangar, titans, this);
			this.pilots.Add(GameDataManager.Instance.GetNewName(entry.Key), p);
		}

		// Each locked uid marks that titan as both enemy and defender.
		foreach (JSONNode t in lockedTs)
		{
			titans[t.Value].enemy = true;
			titans[t.Value].defender = true;
		}
	}

	public ObmelorDictionary<string, PlayerTitanPart> GetTitanParts()
	{
		return titanParts;
	}

	/// <summary>
	/// Only hangar, defense, alliance and main base resolve to a building; any other type gets null
	/// from the lookup before currentLevel is read.
	/// </summary>
	public int GetBuildingLevelByBuildingType(BuildingType buildingType)
	{
		PlayerBuilding pb = GetBuildingByBuildingType(buildingType);
		return pb.currentLevel;
	}

	public PlayerBuilding GetBuildingByBuildingType(BuildingType buildingType)
	{
		switch (buildingType)
		{
			case BuildingType.HANGAR:
				return hangar;
			case BuildingType.DEFENSE:
				return defense;
			case BuildingType.ALLIANCE:
				return alliances;
			case BuildingType.MAIN_BASE:
				return mainBase;
			default:
				return null;
		}
	}

	/// <summary>
	/// The accepted strings match the building keys used in the JSON buildings section.
	/// </summary>
	public PlayerBuilding GetBuildingByBuildingType(string buildingType)
	{
		switch (buildingType)
		{
			case "hangar":
				return hangar;
			case "defense":
				return defense;
			case "main_base":
				return mainBase;
			case "alliance":
				return alliances;
			default:
				return null;
		}
	}

	/// <summary>
	/// Passing TitanPartType.COUNT acts as a wildcard, returning every part of the class whatever
	/// its type.
	/// </summary>
	public List<PlayerTitanPart> GetParts(TitanClass tc, TitanPartType partType)
	{
		List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart ptp in titanParts.Values)
		{
			if (ptp.titanPart.titanClass == tc &&
				(partType == TitanPartType.COUNT || ptp.titanPart.partType == partType))
			{
				parts.Add(ptp);
			}
		}

		return parts;
	}

	/// <summary>
	/// Seeds Unity's shared random generator with the current timestamp and returns it; the random
	/// picks below draw from that generator.
	/// </summary>
	public int InitRandomSeed()
	{
		int timestamp = Utils.GetTimestamp();
		UnityEngine.Random.seed = timestamp;
		return timestamp;
	}

	List<PlayerTitanPart> _rParts;
	/// <summary>
	/// Only parts not attached to a titan qualify. The first call caches its list, so later calls
	/// return that same list whatever n they pass.
	/// </summary>
	public List<PlayerTitanPart> GetNumberOfRandomPieces(int n)
	{
		if (_rParts != null)
			return _rParts;

		_rParts = new List<PlayerTitanPart>();

		foreach (PlayerTitanPart p in titanParts.Values)
		{
			if (p.titan == null)
				_rParts.Add(p);
		}

		// Random entries are removed until n remain; with 5 free parts and n = 3, two random
		// removals leave 3. With n at or above the count, nothing is removed.
		while (_rParts.Count > n)
			_rParts.RemoveAt(UnityEngine.Random.Range(0, _rParts.Count));

		return _rParts;
	}

	List<Artifact> _rArtifacts;
	/// <summary>
	/// Each artifact is repeated by its owned count, so {a: 2, b: 1} gives [a, a, b] before random
	/// trimming to n. Like the parts pick, the first result is cached and reused.
	/// </summary>
	public List<Artifact> GetNumberOfRandomArtifacts(int n)
	{
		if (_rArtifacts != null)
			return _rArtifacts;

		_rArtifacts = new List<Artifact>();

		foreach (string k in artifacts.Keys)
		{
			for (int i = 0; i < artifacts[k]; i++)
				_rArtifacts.Add(Artifact.GetArtifactBasedOnString(k));
		}

		while (_rArtifacts.Count > n)
			_rArtifacts.RemoveAt(UnityEngine.Random.Range(0, _rArtifacts.Count));

		return _rArtifacts;
	}

	/// <summary>
	/// Unlike the two-argument overload, all three of class, part type and attack type must match
	/// exactly.
	/// </summary>
	public List<PlayerTitanPart> GetParts(TitanClass tc, TitanPartType partType, AttackType attackType)
	{
		List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart ptp in titanParts.Values)
		{
			if (ptp.titanPart.titanClass == tc &&
				ptp.titanPart.partType == partType &&
				ptp.titanPart.attackType == attackType)
			{
				parts.Add(ptp);
			}
		}

		return parts;
	}

	public List<Titan> GetTitans(TitanClass tc)
	{
		List<Titan> titans = new List<Titan>();
		foreach (Titan t in this.titans.Values)
		{
			if (t.titanClass == tc)
			{
				titans.Add(t);
			}
		}

		return titans;
	}

	/// <summary>
	/// Free means the part has no titan assigned.
	/// </summary>
	public List<PlayerTitanPart> GetFreeParts(TitanClass tc, TitanPartType partType)
	{
		List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart ptp in titanParts.Values)
		{
			if (ptp.titanPart.titanClass == tc && ptp.titanPart.partType == partType && ptp.titan == null)
			{
				parts.Add(ptp);
			}
		}

		return parts;
	}

	/// <summary>
	/// Base armor comes from the defense table at the player's defense level, then rises by the
	/// summed percentage of each evo's armor times its level. Example: base 100, evos [2, 1], evo
	/// armors 5 and 10 give 5*2 + 10*1 = 20 percent, so 120.
	/// </summary>
	public float GetDefenseArmor(string name)
	{
		// A defense building level of 0 is read as level 1 for the table lookup.
		DefenseDataSpecific specificData =
			GameDataManager.Instance.specificDefensesData[name][
				GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ?
					GetBuildingLevelByBuildingType(BuildingType.DEFENSE) :
					1];

		float baseP = specificData.armor;
		if (defenses.ContainsKey(name))
		{
			PlayerDefenseInfo pdi = defenses[name];
			float percentage = 0;

			for (int i = 1; i <= pdi.evos.Count; i++)
			{
				// Evo levels beyond the configured number of evos are ignored.
				if (i > GameDataManager.Instance.numEvos)
					break;
				DefenseEvoData defenseEvoData = GameDataManager.Instance.defensesEvos[i][name];
				percentage += defenseEvoData.armor * pdi.evos[i - 1];
			}

			baseP *= 1.0f + percentage / 100.0f;
		}

		return baseP;
	}

	/// <summary>
	/// Same scheme as GetDefenseArmor, using the dps values of the table and of each evo.
	/// </summary>
	public float GetDefenseDamage(string name)
	{
		DefenseDataSpecific specificData =
			GameDataManager.Instance.specificDefensesData[name][
				GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ?
					GetBuildingLevelByBuildingType(BuildingType.DEFENSE) :
					1];

		float baseP = specificData.dps;
		if (defenses.ContainsKey(name))
		{
			PlayerDefenseInfo pdi = defenses[name];
			float percentage = 0;

			for (int i = 1; i <= pdi.evos.Count; i++)
			{
				if (i > GameDataManager.Instance.numEvos)
					break;
				DefenseEvoData defenseEvoData = GameDataManager.Instance.defensesEvos[i][name];
				percentage += defenseEvoData.dps * pdi.evos[i - 1];
			}

			baseP *= 1.0f + percentage / 100.0f;
		}

		return baseP;
	}

	/// <summary>
	/// Same scheme as GetDefenseArmor, using the bonus values.
	/// </summary>
	public float GetDefenseBonus(string name)
	{
		DefenseDataSpecific specificData =
			GameDataManager.Instance.specificDefensesData[name][
				GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ?
					GetBuildingLevelByBuildingType(BuildingType.DEFENSE) :
					1];

		float baseP = specificData.bonus;
		if (defenses.ContainsKey(name))
		{
			PlayerDefenseInfo pdi = defenses[name];
			float percentage = 0;

			for (int i = 1; i <= pdi.evos.Count; i++)
			{
				if (i > GameDataManager.Instance.numEvos)
					break;
				DefenseEvoData defenseEvoData = GameDataManager.Instance.defensesEvos[i][name];
				percentage += defenseEvoData.bonus * pdi.evos[i - 1];
			}

			baseP *= 1.0f + percentage / 100.0f;
		}

		return baseP;
	}

	/// <summary>
	/// Range comes from the level-independent defense data, and each evo adds its range times the
	/// evo level directly to the base range.
	/// </summary>
	public float GetDefenseRange(string name)
	{
		DefenseData specificData =
			GameDataManager.Instance.defensesData[name];

		float baseP = specificData.range;
		if (defenses.ContainsKey(name))
		{
			PlayerDefenseInfo pdi = defenses[name];
			float percentage = 0;

			for (int i = 1; i <= pdi.evos.Count; i++)
			{
				if (i > GameDataManager.Instance.numEvos)
					break;
				DefenseEvoData defenseEvoData = GameDataManager.Instance.defensesEvos[i][name];
				baseP += defenseEvoData.range * pdi.evos[i - 1];
			}

			baseP *= 1.0f + percentage / 100.0f;
		}

		return baseP;
	}

	/// <summary>
	/// Returns the model suffix for the llaser and cannon
	/// </summary>
	/// <returns>The model suffix.</returns>
	/// <param name="defense">Defense.</param>
	public string GetModelSuffix(string defense)
	{
		// The turret model entry names which stat (armor, dmg or bonus) picks the model; any other
		// reference leaves val at 0.
		string reference = GameDataManager.Instance.turretModels[defense].reference;
		List<int> values = GameDataManager.Instance.turretModels[defense].values;

		int val = 0;
		if (reference == "armor")
			val = Mathf.RoundToInt(GetDefenseArmor(defense));
		else if (reference == "dmg")
			val = Mathf.RoundToInt(GetDefenseDamage(defense));
		else if (reference == "bonus")
			val = Mathf.RoundToInt(GetDefenseBonus(defense));

		int modelSuffix = 0;
		// Counts the leading thresholds the rounded stat reaches. With values [100, 200, 300] and
		// val 250, two thresholds pass before 300 stops the loop, so modelSuffix is 2.
		foreach (int v in values)
		{
			if (val < v)
				break;
			modelSuffix++;
		}

		// Zero or one threshold reached means the base model with no suffix; otherwise a count of
		// 2 gives "_Ev1", 3 gives "_Ev2".
		if (modelSuffix < 2)
			return string.Empty;

		return "_Ev" + (modelSuffix - 1).ToString();
	}

	/// <summary>
	/// Linear search by reference over the pilots; null when no pilot holds this titan.
	/// </summary>
	public PlayerPilot GetPilot(Titan t)
	{
		foreach (PlayerPilot p in this.pilots.Values)
		{
			if (p.titan == t)
				return p;
		}

		return null;
	}
}
