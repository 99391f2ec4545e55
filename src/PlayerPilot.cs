/*
 * Holds one pilot of the local player or of an enemy: its xp and the level derived from it,
 * medals, per-skill levels and assigned titan. A pilot is built from static PilotData when new, or
 * from saved JSON, where skills are sorted by PilotData.CompareSkillsOrder and renamed through
 * GameDataManager.GetNewName; CreateJSONData writes the same shape back. The titan is kept only as
 * a uid and looked up again on each read, unless a boss titan is set. Combat stats combine base,
 * per-level and per-medal growth with a multiplier for good or bad titan pairings.
 */
using System;using System.Collections;using System.Collections.Generic;using UnityEngine;using SimpleJSON;

public class PlayerPilot
{
	public PlayerPilot(PilotData aPilotData)
	{
		// pilotData must be set before xp below, because the xp setter derives level from it.
		this.pilotData = aPilotData;
		this.name = this.pilotData.name;
		this.level = 1;
		// The xp setter recomputes level through pilotData.GetLevelByXP, so the level assigned
		// just above is replaced by whatever level xp 1 maps to.
		this.xp = 1;
		this.titan = null;
		this.medals = 0;
		this.skills = new ObmelorDictionary<string, int>();
		// A new pilot starts with the skills listed under key 1 of its PilotData, each at skill
		// level 1.
		List<string> list = this.pilotData.skills[1];
		foreach (string key in list)
		{
			this.skills[key] = 1;
		}
	}

	public PlayerPilot()
	{
	}

	public PlayerPilot(string aName, JSONClass obj)
	{
		this.name = aName;
		if (GameDataManager.Instance.pilots.ContainsKey(this.name))
		{
			this.pilotData = GameDataManager.Instance.pilots[this.name];
		}
		else
		{
			// If the pilot is unknown, pilotData stays null, SetLevelByXP returns early and level
			// keeps its default of 0.
			Debug.Log("No se ha encontrado el piloto " + this.name);
		}
		if (obj.ContainsKey("titan") && obj["titan"].Value != null)
		{
			// The titan setter stores only the uid; the Titan itself is looked up again on every
			// read of titan.
			if (PlayerManager.Instance.player.titans.ContainsKey(obj["titan"].Value))
			{
				this.titan = PlayerManager.Instance.player.titans[obj["titan"].Value];
			}
			else
			{
				Debug.Log("No se ha encontrado el titan " + obj["titan"].Value);
			}
		}
		this.xp = obj["xp"].AsInt;
        // Medals read from the save are capped at GameDataManager.maxMedals; the other JSON
        // constructors take the value as stored.
        this.medals = Mathf.Min(obj["medals"].AsInt, GameDataManager.Instance.maxMedals);
		this.skills = new ObmelorDictionary<string, int>();
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
		foreach (KeyValuePair<string, JSONNode> keyValuePair in obj["skills"].AsObject)
		{
			list.Add(new KeyValuePair<string, int>(keyValuePair.Key, keyValuePair.Value.AsInt));
		}
		// Skills are inserted in CompareSkillsOrder order, not the order they appear in the JSON.
		list.Sort(new Comparison<KeyValuePair<string, int>>(PilotData.CompareSkillsOrder));
		foreach (KeyValuePair<string, int> keyValuePair2 in list)
		{
			this.skills.Add(keyValuePair2.Key, keyValuePair2.Value);
		}
		// Runs after pilotData is found, so the lookup above uses the name as saved, and then
		// renames the pilot and its skills.
		this.ConvertPilotAndSkills();
	}

	public PlayerPilot(string aName, JSONClass obj, HangarBuilding asm, ObmelorDictionary<string, Titan> titans)
	{
		this.name = aName;
		if (GameDataManager.Instance.pilots.ContainsKey(this.name))
		{
			this.pilotData = GameDataManager.Instance.pilots[this.name];
		}
		else
		{
			Debug.Log("No se ha encontrado el piloto " + this.name);
		}
		if (obj.ContainsKey("titan") && obj["titan"].Value != null)
		{
			if (PlayerManager.Instance.player.titans.ContainsKey(obj["titan"].Value))
			{
				this.titan = PlayerManager.Instance.player.titans[obj["titan"].Value];
			}
			else
			{
				Debug.Log("No se ha encontrado el titan " + obj["titan"].Value);
			}
		}
		this.xp = obj["xp"].AsInt;
		this.medals = obj["medals"].AsInt;
		this.skills = new ObmelorDictionary<string, int>();
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
		foreach (KeyValuePair<string, JSONNode> keyValuePair in obj["skills"].AsObject)
		{
			list.Add(new KeyValuePair<string, int>(keyValuePair.Key, keyValuePair.Value.AsInt));
		}
		list.Sort(new Comparison<KeyValuePair<string, int>>(PilotData.CompareSkillsOrder));
		foreach (KeyValuePair<string, int> keyValuePair2 in list)
		{
			this.skills.Add(keyValuePair2.Key, keyValuePair2.Value);
		}
		this.ConvertPilotAndSkills();
	}

	public PlayerPilot(string aName, JSONClass obj, HangarBuilding asm, ObmelorDictionary<string, Titan> titans, EnemyPlayer enemyPlayerObj)
	{
        this.name = aName;
        // Must be set before titan is read: the titan getter resolves titanId against this enemy's
        // titans instead of the local player's.
        this.enemyPlayer = enemyPlayerObj;
        if (GameDataManager.Instance.pilots.ContainsKey(this.name))
        {
            this.pilotData = GameDataManager.Instance.pilots[this.name];
        }
        else
        {
            Debug.Log("No se ha encontrado el piloto " + this.name);
        }
        if (obj.ContainsKey("titan") && obj["titan"].Value != null)
        {
            if (this.enemyPlayer.titans.ContainsKey(obj["titan"].Value))
            {
                this.titan = this.enemyPlayer.titans[obj["titan"].Value];
            }
            else
            {
                Debug.Log("No se ha encontrado el titan " + obj["titan"].Value);
            }
        }
        this.xp = obj["xp"].AsInt;
		this.medals = obj["medals"].AsInt;
        this.skills = new ObmelorDictionary<string, int>();
        List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
        foreach (KeyValuePair<string, JSONNode> keyValuePair in obj["skills"].AsObject)
        {
            list.Add(new KeyValuePair<string, int>(keyValuePair.Key, keyValuePair.Value.AsInt));
        }
        list.Sort(new System.Comparison<KeyValuePair<string, int>>(PilotData.CompareSkillsOrder));
        foreach (KeyValuePair<string, int> keyValuePair2 in list)
        {
            this.skills.Add(keyValuePair2.Key, keyValuePair2.Value);
        }
		this.ConvertPilotAndSkills();
	}

	public int xp
	{
		get
		{
			return this._xp;
		}
		set
		{
			this._xp = value;
			this.SetLevelByXP();
		}
	}

	public Titan titan
	{
		get
		{
            // A boss titan takes precedence over the stored titanId.
            if (this.bossTitan != null)
            {
                return this.bossTitan;
            }
			if (string.IsNullOrEmpty(this.titanId))
			{
				return null;
			}
            // Resolves the uid on every read, so the result follows whatever Titan object
            // currently has that uid in the chosen collection.
            return this.enemyPlayer != null ? 
                this.enemyPlayer.titans[this.titanId] : 
                PlayerManager.Instance.player.titans[this.titanId];
		}
		set
		{
			if (value == null)
			{
				this.titanId = null;
			}
			else
			{
				this.titanId = value.uid;
			}
		}
	}

	public PlayerPilot Clone()
	{
		PlayerPilot playerPilot = new PlayerPilot();
		playerPilot.pilotData = this.pilotData;
		// pilotData is assigned first so this recomputes level; the next lines then copy titan and
		// level as they are.
		playerPilot.xp = this.xp;
		// Only the uid is stored, and enemyPlayer and bossTitan are not copied, so the clone
		// resolves this titan against the local player's titans.
		playerPilot.titan = this.titan;
		playerPilot.level = this.level;
		playerPilot.name = this.name;
		playerPilot.skills = this.skills;
		// The clone and the original share this list, so unlocks recorded on one show up on the
		// other.
		playerPilot.justUnlockedSkills = this.justUnlockedSkills;
        playerPilot.medals = this.medals;
		return playerPilot;
	}

	public void SortSkills()
	{
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
		foreach (KeyValuePair<string, int> keyValuePair in this.skills)
		{
			list.Add(new KeyValuePair<string, int>(keyValuePair.Key, keyValuePair.Value));
		}
		// Rebuilds skills so that they are inserted in CompareSkillsOrder order.
		list.Sort(new Comparison<KeyValuePair<string, int>>(PilotData.CompareSkillsOrder));
		this.skills = new ObmelorDictionary<string, int>();
		foreach (KeyValuePair<string, int> keyValuePair2 in list)
		{
			this.skills.Add(keyValuePair2.Key, keyValuePair2.Value);
		}
	}

	public void ConvertPilotAndSkills()
	{
		this.name = GameDataManager.Instance.GetNewName(this.name);
		List<string> list = new List<string>();
		// Renamed keys are collected first so that skills is not changed while its Keys are being
		// enumerated.
		foreach (string text in this.skills.Keys)
		{
			string newName = GameDataManager.Instance.GetNewName(text);
			if (text != newName)
			{
				list.Add(text);
			}
		}
		foreach (string key in list)
		{
			string newName2 = GameDataManager.Instance.GetNewName(key);
			int value = this.skills[key];
			this.skills.Remove(key);
			// If the new name is already a key, its value is overwritten with the old skill's
			// level.
			this.skills[newName2] = value;
		}
	}

	public JSONClass CreateJSONData()
	{
		JSONClass jsonclass = new JSONClass();
		jsonclass["xp"] = new JSONData(this.xp);
		jsonclass["medals"] = new JSONData(this.medals);
		// usedTitans is shared by every pilot, so during one save pass only the first pilot
		// holding a given titan writes its uid and later ones write null. EmptyUsedTitans must run
		// before the pass, since the static list starts as null and is read whenever a pilot has a
		// titan.
		if (this.titan != null && PlayerPilot.usedTitans.Contains(this.titan))
		{
			jsonclass["titan"] = null;
		}
		else if (this.titan != null)
		{
			jsonclass["titan"] = this.titan.uid;
			PlayerPilot.usedTitans.Add(this.titan);
		}
		else
		{
			jsonclass["titan"] = null;
		}
		JSONClass jsonclass2 = new JSONClass();
		foreach (KeyValuePair<string, int> keyValuePair in this.skills)
		{
			jsonclass2[keyValuePair.Key] = new JSONData(keyValuePair.Value);
		}
		jsonclass["skills"] = jsonclass2;
		return jsonclass;
	}

	public void LevelUpSkill(string skillName)
	{
		// Adds one level to a skill the pilot already has; nothing here checks a maximum.
		this.skills[skillName]++;
	}

	public string CheckSkillsToLevelUp()
	{
        // Unlocks at most one skill per call: the first skill available at the current level that
        // the pilot lacks. It is added at level 1, goals are notified with the pilot's titan
        // class, and its name is returned. An empty string means nothing is left to unlock, so
        // callers can repeat the call until it returns empty.
        List<string> skillsForPilot = GameDataManager.Instance.GetSkillsForPilot(this.name, this.level);
		foreach (string text in skillsForPilot)
		{
			if (!this.skills.ContainsKey(text))
			{
				this.skills.Add(text, 1);
				this.justUnlockedSkills.Add(text);
				PlayerManager.Instance.player.goals.SkillUnlocked(this.pilotData.titanClass);
				GoalsManager.instance.RefreshGoals();
				GlobalVariables.UNLOCKED_SKILL = text;
				return text;
			}
		}
		return string.Empty;
	}

	public void UnlockAllSkills()
	{
		// Asks for skills at level 99 to get every skill of the pilot; unlike
		// CheckSkillsToLevelUp, this sends no goal notifications.
		List<string> skillsForPilot = GameDataManager.Instance.GetSkillsForPilot(this.name, 99);
		foreach (string text in skillsForPilot)
		{
			if (!this.skills.ContainsKey(text))
			{
				this.skills.Add(text, 1);
				this.justUnlockedSkills.Add(text);
			}
		}
	}

	public void AllSkillsToLevel(int l = 99)
	{
		List<string> skillsForPilot = GameDataManager.Instance.GetSkillsForPilot(this.name, 99);
		foreach (string key in skillsForPilot)
		{
			// Changes only skills the pilot already has and does not unlock missing ones.
			if (this.skills.ContainsKey(key))
			{
				this.skills[key] = l;
			}
		}
	}

	public static void EmptyUsedTitans()
	{
		PlayerPilot.usedTitans = new List<Titan>();
	}

	public int GetMaxLevel()
	{
		// Indexes by the medal count the player record keeps for this pilot's name, not by
		// this.medals.
		return GameDataManager.Instance.maxLevelPerMedal[PlayerManager.Instance.player.GetPilotMedals(this.name)];
	}

	public void SetLevelByXP()
	{
		if (this.pilotData == null)
		{
			return;
		}
		// With no pilotData, level keeps its previous value.
		this.level = this.pilotData.GetLevelByXP(this.xp);
	}

	public int GetDamageStat(Titan overrideTitan = null)
	{
		int val = Mathf.FloorToInt(this.GetStat(this.pilotData.statAttack, this.pilotData.statAttackLevelUp, this.pilotData.statAttackUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.strength2dmg);
		return val;
	}

	public int GetArmorStat(Titan overrideTitan = null)
	{
		return Mathf.FloorToInt(this.GetStat(this.pilotData.statDefense, this.pilotData.statDefenseLevelUp, this.pilotData.statDefenseUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.defense2armor);
	}

	public int GetSpeedStat(Titan overrideTitan = null)
	{
		float a = this.GetStat(this.pilotData.statAgility, this.pilotData.statAgilityLevelUp, this.pilotData.statAgilityUpgrade, overrideTitan);
		float b = GameDataManager.Instance.pilotModifierData.agility2speed;
		int result = Mathf.FloorToInt(a * b);
		return result;
	}

	public int GetResistance(Titan overrideTitan = null)
	{
		// Same pattern as the other stats: floor of GetStat times the matching pilotModifierData
		// factor.
		return Mathf.FloorToInt(this.GetStat((float)this.pilotData.statTactic, (float)this.pilotData.statTacticLevelUp, (float)this.pilotData.statTacticUpgrade, overrideTitan) * GameDataManager.Instance.pilotModifierData.tactic2res);
	}

	private float GetStat(float baseStat, float statLevelUp, float statUpgrade, Titan overrideTitan = null)
	{
		float num = baseStat;
		float num2 = statLevelUp;
		float num3 = statUpgrade;
		float num4 = (float)this.medals;
		// Each medal counts as two extra levels: level 3 with 1 medal gives 5.
		float num5 = (float)this.level + (float)this.medals * 2f;
		// Titan uids are parsed as integers to match the pilot's good and bad titan lists.
		bool flag = this.titan != null && this.pilotData.goodTitans.Contains(int.Parse(this.titan.uid));
		bool flag2 = this.titan != null && this.pilotData.badTitans.Contains(int.Parse(this.titan.uid));
		if (overrideTitan != null)
		{
			// The flags are recomputed from the override's uid, but only when the pilot has a
			// titan of its own; otherwise both stay false.
			flag = (this.titan != null && this.pilotData.goodTitans.Contains(int.Parse(overrideTitan.uid)));
			flag2 = (this.titan != null && this.pilotData.badTitans.Contains(int.Parse(overrideTitan.uid)));
		}
		// The bonus for a good titan grows with medals; a bad titan gets a fixed factor, and a
		// good match is checked first.
		float num6 = GameDataManager.Instance.pilotModifierData.collectionPos + num4 * GameDataManager.Instance.pilotModifierData.collectionPosLevelup;
		float num7 = GameDataManager.Instance.pilotModifierData.collectionNeg;
		float num8 = 1f;
		if (flag)
		{
			num8 = num6;
		}
		else if (flag2)
		{
			num8 = num7;
		}
		// Example: base 10, levelUp 2, upgrade 1, medals 1, level 3 give (10 + (2 + 1*1) * (5 -
		// 1)) * 1 = 22 with a neutral titan.
		return (num + (num2 + num4 * num3) * (num5 - 1f)) * num8;
	}

	public int level;

	public string name;

	public PilotData pilotData;

	public int medals;

	private int _xp;

	/// <summary>
	/// Stores the titan as a uid only; the titan property resolves it on each read.
	/// </summary>
	public string titanId;

    /// <summary>
    /// When set, the titan property returns this instead of looking up titanId.
    /// </summary>
    public Titan bossTitan;
	public ObmelorDictionary<string, int> skills;

	public List<string> justUnlockedSkills = new List<string>();

	public static List<Titan> usedTitans;

    public EnemyPlayer enemyPlayer;
}
