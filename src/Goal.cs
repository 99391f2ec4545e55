/*
 * Defines the player's goals and checks their progress. Goal holds the id, category, raw JSON data
 * and a reward, and handles claiming. Each subclass constructor reads its JSON data and the daily
 * flag to choose specifcType. GetProgressText and readyToClaim then switch on specifcType. They
 * compare a live counter from the player, from goals.dailyData, goals.goalsData or a player query,
 * against the target parsed at construction. Claim records the goal, reports it and grants the
 * reward.
 */
using UnityEngine;
using System;
using System.Linq;
using SimpleJSON;
using Stores;

/// <summary>
/// The category is the key for the player's claimed-id lists. Its lowercased name also goes into
/// analytics events and the resource source tag.
/// </summary>
public enum GoalCategory {
	CIRCUIT_AND_ENERGY_CELLS,
	DAILY,
	ALL_TIME,
	SEASON,
	UPGRADE,
	BATTLE,
	TITANS
}

public class Goal
{
	public int id;
	public GoalCategory category;
	public bool claimed;
	public JSONClass data;
	public string typeGoal;
	/// <summary>
	/// Set only by subclass constructors, and it selects the branch used by GetProgressText and
	/// readyToClaim. A base Goal leaves it at the enum default.
	/// </summary>
	public GoalTypes specifcType;
	/// <summary>
	/// At most one of these three reward fields is non-zero. The constructor picks which one from
	/// the rewardType letter.
	/// </summary>
	public uint rewardT;
	public uint rewardU;
	public uint rewardC;


	/// <summary>
	/// rewardType "c", "t" or "u" sends rewardValue to rewardC, rewardT or rewardU. For example,
	/// ("t", 50) gives rewardT = 50. Any other letter leaves all three rewards at 0.
	/// </summary>
	public Goal(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int timeValue)
	{
		id = idValue;
		category = categoryValue;
		data = dataValue;
		typeGoal = typeValue;


		if(rewardType == "c")
			rewardC = rewardValue;
		else if(rewardType == "t")
			rewardT = rewardValue;
		else if(rewardType == "u")
			rewardU = rewardValue;
	
	}

	public bool active
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Reads the player's stored claimed ids for this category rather than the local claimed flag.
	/// The result therefore depends on what GoalsManager has recorded.
	/// </summary>
	public bool finished
	{
		get	
		{
			return PlayerManager.Instance.player.goals.claimed[category].Contains(id);
		}
	}

	/// <summary>
	/// The base returns false, so a goal kind without an override can never be claimed. Subclasses
	/// compare a counter against their parsed target.
	/// </summary>
	public virtual bool readyToClaim()
	{
		return false;
	}

	/// <summary>
	/// Does not check readyToClaim itself, so callers must. The order is: mark as claimed, log,
	/// register with GoalsManager, grant resources, then refresh the top bar so it shows the new
	/// totals.
	/// </summary>
	public void Claim()
	{
		this.claimed = true;
		
		
		AnalyticsManager.Instance.GoalCompleted(this.category.ToString().ToLower(), this.id);
		
		GoalsManager.instance.AddClaimedGoal(this, true);
		// The uint rewards are cast to int. The source tag joins category and id, so DAILY goal 5
		// gives "goal_daily_5".
		PlayerManager.Instance.player.AddResources((int)rewardT, (int)rewardU, (int)rewardC, false, "goal_" + this.category.ToString().ToLower() + "_" + id, "goal", false);
		MegaManager.Instance.UpdateTopBar();
	}

	public virtual string GetProgressText()
	{
		return "0/1";
	}
}


/// <summary>
/// Counts auto battles in the daily data against "amount". With amount 3 and 2 battles, the text is
/// "2/3" and the goal is not ready.
/// </summary>
public class GoalAutoBattle : Goal
{
	public string titanClass;
	public int rank;
	public string type;
	public int number;

	public GoalAutoBattle(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		specifcType = GoalTypes.AUTOBATTLE;
		number = dataValue["amount"].AsInt;
	}

	public override string GetProgressText()
	{
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.autobattle, number);
	}

	public override bool readyToClaim()
	{
		return PlayerManager.Instance.player.goals.dailyData.autobattle >= number;
	}
}


public class GoalBattle : Goal
{
	public int number;
	public string type;
	/// <summary>
	/// The daily flag picks the daily turret counter. Otherwise the goal counts turrets destroyed
	/// of the defense type named in the data.
	/// </summary>
	public GoalBattle(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		number = dataValue["amount"].AsInt;
		// Only the non-daily branch reads this type.
		type = dataValue["defense"].Value;
		if(daily)
		{
			specifcType = GoalTypes.DESTROY_TURRETS_DAILY;
		}
		else
		{
			specifcType = GoalTypes.DESTROY_TURRETS_OF_TYPE;
		}
		
	}

	public override string GetProgressText()
	{
		if(specifcType == GoalTypes.DESTROY_TURRETS_DAILY)
			return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.turrets, number);
		else
			return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumDestroyedTurrets(type), number);
	}

	public override bool readyToClaim()
	{
		if(specifcType == GoalTypes.DESTROY_TURRETS_DAILY)
			return PlayerManager.Instance.player.goals.dailyData.turrets >= number;
		else
			return PlayerManager.Instance.player.goals.goalsData.GetNumDestroyedTurrets(type) >= number;
	}
}


public class GoalBuilding : Goal
{
	public string building;
	public int level;
	/// <summary>
	/// A daily goal ignores its data and needs one building action today. Otherwise "building"
	/// names the target, and the presence of "level" picks level-up over plain build.
	/// </summary>
	public GoalBuilding(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		if(daily)
		{
			specifcType = GoalTypes.BUILDING_DAILY;
		}

		else
		{
			building = dataValue["building"].Value;
			if(dataValue.ContainsKey("level"))
			{
				specifcType = GoalTypes.BUILDING_LEVEL_UP;
				level = dataValue["level"].AsInt;
			}
			else
			{
				specifcType = GoalTypes.BUILDING_BUILD;
			}
		}
	}

	public override string GetProgressText()
	{
		switch(specifcType)
		{
			case GoalTypes.BUILDING_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.building, 1);

			case GoalTypes.BUILDING_BUILD:
				// The plain build goal shows the current level over 1, so a building at level 3
				// reads "3/1". Readiness only needs level 1 or higher.
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel, 1);

			case GoalTypes.BUILDING_LEVEL_UP:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel, level);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.BUILDING_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.building >= 1;

			case GoalTypes.BUILDING_BUILD:
				return PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel >= 1;

			case GoalTypes.BUILDING_LEVEL_UP:
				return PlayerManager.Instance.player.GetBuildingByBuildingType(building).currentLevel >= level;
		}
		return false;
	}
}

public class GoalMap : Goal
{
	public int level;
	public int number;

	/// <summary>
	/// A daily goal counts PvE map wins against "amount". Otherwise "level" is used as a sector
	/// number, and the presence of "amount" picks a fixed count over clearing the whole sector.
	/// </summary>
	public GoalMap(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		if(daily)
		{
			specifcType = GoalTypes.PVE_CONQUER_DAILY;
			number = dataValue["amount"].AsInt;
		}
		else
		{
			level = dataValue["level"].AsInt;

			if(dataValue.ContainsKey("amount"))
			{
				specifcType = GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS;
				number = dataValue["amount"].AsInt;
			}
			else
			{
				specifcType = GoalTypes.PVE_CONQUER_ALL_LEVELS;
			}
		}
	}

	public override string GetProgressText()
	{
		switch(specifcType)
		{
			case GoalTypes.PVE_CONQUER_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pveMap, number);

			case GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetCompletedLevelsForSector(level), number);

			case GoalTypes.PVE_CONQUER_ALL_LEVELS:
				// The target for clearing a sector is that sector's total level count from game
				// data. For example, 7 of 10 completed shows "7/10".
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetCompletedLevelsForSector(level), GameDataManager.Instance.GetNumLevelsForSector(level));
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.PVE_CONQUER_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.pveMap >= number;

			case GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS:
				return PlayerManager.Instance.player.GetCompletedLevelsForSector(level) >= number;

			case GoalTypes.PVE_CONQUER_ALL_LEVELS:
				return PlayerManager.Instance.player.GetCompletedLevelsForSector(level) >= GameDataManager.Instance.GetNumLevelsForSector(level);
		}
		return false;
	}
}
public class GoalPiece : Goal
{
	public TitanClass titanClass;
	public int rank;
	public TitanPartType partType;
	public int number;

	/// <summary>
	/// The branches are tested in order: the daily flag, then an empty data object, then "amount",
	/// then class and rank. A daily goal's target defaults to 1 unless "amount" is given.
	/// </summary>
	public GoalPiece(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		if(daily)
		{
			number = 1;
			
			if(dataValue.ContainsKey("amount"))
			{
				number = dataValue["amount"].AsInt;
			}

			// If "action" is missing or is neither "forge" nor "fuse", specifcType keeps its enum
			// default.
			if(dataValue.ContainsKey("action") && dataValue["action"].Value == "forge")
			{
				specifcType = GoalTypes.PIECE_DAILY;
			}
			else if(dataValue.ContainsKey("action") && dataValue["action"].Value == "fuse")
			{
				specifcType = GoalTypes.PIECE_FUSE_DAILY;
			}
		}
		else if(dataValue.ToString() == "{}")
		{
			// An empty JSON object, detected through its string form, marks the goal that only
			// needs the fuser to be used once.
			specifcType = GoalTypes.PIECE_USE_FUSER;
		}
		else if(dataValue.ContainsKey("amount"))
		{
			number = dataValue["amount"].AsInt;
			specifcType = GoalTypes.PIECE_FORGE;
			
		}
		else
		{
			titanClass = Utils.GetClassByString(dataValue["class"].Value);
			rank = dataValue["rank"].AsInt;


			if(dataValue.ContainsKey("type"))
			{
				// "type" narrows the rank goal to one body part. Without it, TitanPartType.COUNT
				// is passed to GetRank in place of a part.
				specifcType = GoalTypes.PIECE_RANK_UP_SPECIFIC;
				partType = Utils.GetBodyPartByString(dataValue["type"].Value);
			}
			else
			{
				specifcType = GoalTypes.PIECE_RANK_UP;
			}
		}
	}

	public override string GetProgressText()
	{
		// PIECE_FORGE has no case in this switch or in readyToClaim, so it falls through to the
		// base text and to false.
		switch(specifcType)
		{
			case GoalTypes.PIECE_FUSE_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.fused, number);

			case GoalTypes.PIECE_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.numForged, number);

			case GoalTypes.PIECE_RANK_UP_SPECIFIC:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetRank(titanClass, partType), rank);

			case GoalTypes.PIECE_RANK_UP:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetRank(titanClass, TitanPartType.COUNT), rank);

			case GoalTypes.PIECE_USE_FUSER:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.fuserUsed, 1);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.PIECE_FUSE_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.fused >= number;

			case GoalTypes.PIECE_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.numForged >= number;

			case GoalTypes.PIECE_RANK_UP_SPECIFIC:
				return PlayerManager.Instance.player.goals.goalsData.GetRank(titanClass, partType) >= rank;

			case GoalTypes.PIECE_RANK_UP:
				return PlayerManager.Instance.player.goals.goalsData.GetRank(titanClass, TitanPartType.COUNT) >= rank;

			case GoalTypes.PIECE_USE_FUSER:
				return PlayerManager.Instance.player.goals.goalsData.fuserUsed >= 1;
		}
		return false;
	}
}
public class GoalPilot : Goal
{
	public TitanClass titanClass;
	public int level;
	/// <summary>
	/// Checks run in order: daily, then "class" for hiring a pilot of that class, then "level" for
	/// a pilot level target. Data holding both keys becomes a hire goal.
	/// </summary>
	public GoalPilot(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		if(daily)
		{
			specifcType = GoalTypes.PILOT_DAILY;
		}
		else if(dataValue.ContainsKey("class"))
		{
			specifcType = GoalTypes.PILOT_HIRE;
			titanClass = Utils.GetClassByString(dataValue["class"].Value);
		}
		else if(dataValue.ContainsKey("level"))
		{
			specifcType = GoalTypes.PILOT_LEVEL_UP;
			level = dataValue["level"].AsInt;
		}
	}

	public override string GetProgressText()
	{
		switch(specifcType)
		{
			case GoalTypes.PILOT_DAILY:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pilot, 1);

			case GoalTypes.PILOT_HIRE:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetUnlockedPilots(titanClass), 1);

			case GoalTypes.PILOT_LEVEL_UP:
				// Compares the player's MaxPilotLevel against the target level, so a single pilot
				// at or above it is enough.
				return string.Format("{0}/{1}", PlayerManager.Instance.player.MaxPilotLevel(), level);

		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.PILOT_DAILY:
				return PlayerManager.Instance.player.goals.dailyData.pilot >= 1;

			case GoalTypes.PILOT_HIRE:
				return PlayerManager.Instance.player.goals.goalsData.GetUnlockedPilots(titanClass) >= 1;

			case GoalTypes.PILOT_LEVEL_UP:
				return PlayerManager.Instance.player.MaxPilotLevel() >= level;
		}
		return false;
	}
}

public class GoalPlayPVP : Goal
{
	public string titanClass;
	public int rank;
	public string type;
	public int number;

	/// <summary>
	/// Counts PvP attacks in the daily data against "amount".
	/// </summary>
	public GoalPlayPVP(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		specifcType = GoalTypes.PLAY_PVP;
		number = dataValue["amount"].AsInt;
	}

	public override string GetProgressText()
	{
		return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pvpAttack, number);
	}

	public override bool readyToClaim()
	{
		return PlayerManager.Instance.player.goals.dailyData.pvpAttack >= number;
	}
}

public class GoalSkill : Goal
{
	public TitanClass titanClass;
	public int level;

	/// <summary>
	/// Takes no daily flag, and "class" is always read. The presence of "level" picks a skill-level
	/// target, and its absence means unlocking any one skill for that class.
	/// </summary>
	public GoalSkill(int idValue, GoalCategory categoryValue, JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
	{
		titanClass = Utils.GetClassByString(dataValue["class"].Value);
		if(dataValue.ContainsKey("level"))
		{
			specifcType = GoalTypes.SKILL_LEVEL_UP;
			level = dataValue["level"].AsInt;
		}
		else
		{
			specifcType = GoalTypes.SKILL_UNLOCK;
		}
	}

	public override string GetProgressText()
	{
		switch(specifcType)
		{
			case GoalTypes.SKILL_UNLOCK:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumSkillsUnlocked(titanClass), 1);

			case GoalTypes.SKILL_LEVEL_UP:
				return string.Format("{0}/{1}", PlayerManager.Instance.player.GetMaxSkillLevel(titanClass), level);
		}
		return base.GetProgressText();
	}

	public override bool readyToClaim()
	{
		switch(specifcType)
		{
			case GoalTypes.SKILL_UNLOCK:
				return PlayerManager.Instance.player.goals.goalsData.GetNumSkillsUnlocked(titanClass) >= 1;

			case GoalTypes.SKILL_LEVEL_UP:
				return PlayerManager.Instance.player.GetMaxSkillLevel(titanClass) >= level;
		}
		return false;
	}
}
