/*
 * Loads the game's static configuration from JSON files under Application.persistentDataPath into
 * one shared instance and exposes it through public fields and lookup methods. Init calls
 * ParseConfig, which runs the loaders in a fixed order; each loader reads one or more named files
 * with a StreamReader, parses them with SimpleJSON and turns sections into ObmelorDictionary
 * tables keyed by level, id, class or name. Some steps rely on earlier ones: goal rewards read the
 * globals table, and tutorial loading hands checkpoints to TutorialManager. The query methods near
 * the end (speed-up pricing, trophies, turret unlocks, level searches, time boxes) only read
 * tables that the loaders filled, so they give meaningful results only after Init has finished.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Class that reads game data from game_data files and makes it available to all the game
/// </summary>
public class GameDataManager {
	/// <summary>
	/// Backing field for Instance. It stays null until the first read of Instance creates the
	/// object, which loads nothing by itself.
	/// </summary>
	private static GameDataManager _instance;
	#region all game data
	/// <summary>
	/// Map reward tables filled by LoadMapRewards from pve.json. The outer key is the reward kind
	/// (FIRST_TIME, FOR_100_PERCENT, ANY_OTHER). The inner key is the JSON entry key parsed as int.
	/// </summary>
	public ObmelorDictionary<MapRewardsType, ObmelorDictionary<int, MapRewards>> mapRewardsData;
	/// <summary>
	/// The offers. one dictionary for each extraction condition, the id is a name
	/// </summary>
	public ObmelorDictionary<OfferTypes, ObmelorDictionary<string, JSONClass>> offers;
	/// <summary>
	/// All basic building data, data for each one will be put in a different property
	/// </summary>
	private JSONClass config;
	/// <summary>
	/// Data for the seven building types, built in LoadBuildings from the general section plus the
	/// building's own section. These fields are read only through GetBuildingByType.
	/// </summary>
	private BuildingData _hangar;
	private BuildingData _defense;
	private BuildingData _extractorTitianum;
	private BuildingData _extractorUranium;
	private BuildingData _academy;
	private BuildingData _mainBase;
	private BuildingData _alliances;
	/// <summary>
	/// Forge packages keyed by their numeric id. Each carries its cost, its reward caps and a roll
	/// list sorted ascending by key.
	/// </summary>
	public ObmelorDictionary<int, ForgeBoxData> forgeBoxes;
	/// <summary>
	/// Maps each unlock name to its numeric key, the reverse of the JSON layout, where the key is
	/// the number and the value is the name.
	/// </summary>
	public ObmelorDictionary<string, int> unlocksBitValues;
	public ObmelorDictionary<int, SpeedUp> speedUps;
	/// <summary>
	/// Player level table keyed by level number, from player.json's level2xp section. playerXpMax
	/// holds the level_max constant from the same file.
	/// </summary>
	public ObmelorDictionary<int, PlayerLevel> playerXp;
	public int playerXpMax;
	/// <summary>
	/// PvP environment values for keys 1 to 9, read one key at a time in LoadPVPData.
	/// </summary>
	public ObmelorDictionary<int, int> pvpEnviro;
	/// <summary>
	/// Alliance settings assembled in LoadAlliance from two files: alliances.json for costs, ranks
	/// and sending limits, and alliance_wars.json for war phases, rewards, defenses and join costs.
	/// </summary>
	public AllianceData allianceData;

	//NEW FOR TRAINING
	public ObmelorDictionary<int,int> sectorAmbience;
	#region pvp settings no backend
	/// <summary>
	/// War piece definitions keyed by piece id. Each is rebuilt as a small JSONClass that has only
	/// the keys class, ref, resb, rese, armor, dmg and xp.
	/// </summary>
	public ObmelorDictionary<int, JSONClass> warPiecesDefinition;
	public ObmelorDictionary<int, KeyValuePair<string,int>> warPilotsDefinition;
	public Hashtable titanParts;
	#endregion
	#region forge data in config file
	public JSONClass chances;
	#region titanium and uranium spenses
	public ObmelorDictionary<TitanCategory, List<PieceColorData>> piecesColors;
	#endregion
	/// <summary>
	/// Every titan part combination listed in forge.json's const section, keyed by TitanPart.Id()
	/// of each generated part.
	/// </summary>
	public ObmelorDictionary<string, TitanPart> partInfo;
	/// <summary>
	/// The forge chance tables share one scheme. The outer key is the JSON key minus one, so "1"
	/// becomes 0. The inner key is an outcome name. Each value is the JSON fraction times 10000,
	/// rounded to int, so 0.35 becomes 3500.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> forgeResultChances;
	/// <summary>
	/// Unlike the other chance tables, the outer key here is the forge index taken from forge_N
	/// keys minus one, and the inner key is the collection name.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> collectionChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> titanPartTypeChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> rarityChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> artifactChances;
	public ObmelorDictionary<int, ObmelorDictionary<string, int>> cardChances;
	#endregion
	#region all titan part properties values
	// This is a readonly properties set, once the game starts internet connection, it is completed
	public ObmelorDictionary<TitanClass,ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>> pieceStats;
	/// <summary>
	/// Forge cost per level. The key is the JSON key minus one, matching the chance tables.
	/// </summary>
	public ObmelorDictionary<int, ForgeCost> piecesCosts;
	public ObmelorDictionary<int, int> forgeWaitingTime;
	public ObmelorDictionary<int, int> forgeWaitingCost;
	/// <summary>
	/// contains the maximum power for each assembler level
	/// </summary>
	public ObmelorDictionary<int, int> assemblerLimits;
	/// <summary>
	/// Named multipliers from the hangar file's modifiers section, kept as floats under their JSON
	/// keys.
	/// </summary>
	public ObmelorDictionary<string, float> assemblerPowerModifiers;
	/// <summary>
	/// Contains the costs of building an assembler in an array, the level, the amt of titanium, uranium and time to build
	/// </summary>
	public List<int[]> assemblerCosts;
	/// <summary>
	/// Titan bonuses per class, keyed by each bonus's combo value. When two entries share a combo,
	/// the later one replaces the earlier.
	/// </summary>
	public ObmelorDictionary<TitanClass,ObmelorDictionary<uint, TitanBonus>> bonuses;
	/// <summary>
	/// PvE defense stats from pve.json, one per defense name. Fields absent from the JSON keep the
	/// DefenseStats defaults, except shield, which is set to -1 when absent.
	/// </summary>
	public ObmelorDictionary<string, DefenseStats> defensesStats;
	/// <summary>
	/// Hangar slot count per hangar level, from the slots value of each level entry.
	/// </summary>
	public ObmelorDictionary<int, int> hangarTeamLimits;
	/// <summary>
	/// Base stats per titan class, built from the hangar file's base section for tank, ranged,
	/// support and healer.
	/// </summary>
	public ObmelorDictionary<TitanClass, StatsByClass> statsByClass;
	#endregion

	#region Extractors
	/// <summary>
	/// data for the extractors <production rate, max, min>, first key is type of extractor
	/// </summary>
	public ObmelorDictionary<string,ObmelorDictionary<int, ExtractorBuildingData>> extractorsBuildingsData;
	/// <summary>
	/// int[2] with [0] being the extractor level and [1] its start time, keys are "t" and "u"
	/// </summary>
	public ObmelorDictionary<string, int[]> extractorsBuildingsBackEndResponseData;
	#endregion

	#region Main Base data
	/// <summary>
	/// Storage caps per main base level: "t" holds t_max and "u" holds u_max, both keyed by the
	/// same level numbers.
	/// </summary>
	public ObmelorDictionary<string, ObmelorDictionary<int, int>> maximumStorages;
	#endregion
	#region Academy
	/// <summary>
	/// max skills and pilots
	/// </summary>
	public ObmelorDictionary<string, SkillsParams> skills;
	#endregion
	#region PvE
	/// <summary>
	/// Display data for each PvE defense. Name and description are built as text ids from the
	/// defense name, and the other strings are copied from the *_des fields.
	/// </summary>
	public ObmelorDictionary<string, DefensesDescriptionClass> defensesDescritpionData;
	/// <summary>
	/// Contain LevelGeneratorData data for the normal and elite levels, the first key is the PVEMode, the inner key is the level number
	/// </summary>
	public ObmelorDictionary<PVEMode,ObmelorDictionary<int, LevelGeneratorData>> levelGeneratorData;
	/// <summary>
	/// Contains data related to artifacts drop per levels, is a dictionary where the key is the level id and value a dictionary for rank artifacts, artifacts and chance % in int values
	/// </summary>
	public ObmelorDictionary<PVEMode,ObmelorDictionary<int, JSONClass>> levelArtifacts;
	#endregion
	#region Academy
	/// <summary>
	/// Academy table keyed by academy level, holding the pilot level cap and the points for that
	/// level.
	/// </summary>
	public ObmelorDictionary<int, AcademyData> academyData;
	/// <summary>
	/// Skill point settings built from academy.json's skillpoints section.
	/// </summary>
	public SkillPointsData skillPointsData;
	#endregion
	#region cookies unit times
	/// <summary>
	/// Speed-up price tiers as (hour mark, price per hour) pairs. They are sorted ascending by hour
	/// mark because GetSpeedupCost walks them in that order.
	/// </summary>
	public List<KeyValuePair<int, int>> speedupCost;
	#endregion
	#region Tutorial Steps
	/// <summary>
	/// Main tutorial steps keyed by step number, each holding step_type, params and command_step.
	/// </summary>
	public ObmelorDictionary<int, TutorialStepData> tutorialSteps;
	/// <summary>
	/// Mini tutorials 1 to 5, filled from the sections minitut_01 to minitut_05; the outer key is
	/// the section's number.
	/// </summary>
	public ObmelorDictionary<int,ObmelorDictionary<int, TutorialStepData>> minitutorialSteps;
	/// <summary>
	/// Battle tutorials 1 to 5, filled from the sections battle_01 to battle_05; the outer key is
	/// the section's number.
	/// </summary>
	public ObmelorDictionary<int,ObmelorDictionary<int, TutorialStepData>> battletutorialSteps;
	/// <summary>
	/// Context tutorials keyed by ContextTutorials values, each mapped from one fixed section name
	/// of tutorial.json.
	/// </summary>
	public ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStepData>> contextTutorialSteps;
	/// <summary>
	/// The const section of tutorial.json, kept as raw JSON.
	/// </summary>
	public JSONClass tutorialConsts;
	/// <summary>
	/// Normal PvE map id mapped to its minitut value. Only maps that have a minitut entry appear;
	/// elite maps are never added.
	/// </summary>
	public ObmelorDictionary<int,int> minitutorialsLevels;
	/// <summary>
	/// Mini tutorial slide params keyed by each slide's name field.
	/// </summary>
	public ObmelorDictionary<string, JSONNode> minitutorialSlides;
	#endregion
	#region Goals
	/// <summary>
	/// Goals for the four categories, keyed by goal id. All four inner tables exist even when a
	/// section is empty.
	/// </summary>
	public ObmelorDictionary<GoalCategory, ObmelorDictionary<int, Goal>> goals;
	public GoalsConst goalsConst;
	#endregion
	#region Hangar
	/// <summary>
	/// Hangar repair cost per key of the repair_cost section.
	/// </summary>
	public ObmelorDictionary<int, RepairCost> repairCost;
	#endregion
	#region Pilot Foundry
	public ObmelorDictionary<int,int> pilotLevelMax;
	public ObmelorDictionary<int,int> unlockPoints;
	/// <summary>
	/// Pilot data keyed by pilot name, built in LoadAcademyData. GetSkillsForPilot,
	/// GetSkillUnlockLevel and GetCardsToUnlock index it directly.
	/// </summary>
	public ObmelorDictionary<string,PilotData> pilots;
	#endregion
	#region turret models
	/// <summary>
	/// Turret model data keyed by model name. GetPVEModelSuffix reads reference and values from it.
	/// </summary>
	public ObmelorDictionary<string,TurretModelData> turretModels;
	#endregion
	#region store packages
	/// <summary>
	/// Android store entries keyed by id parsed as int. storeIds holds the same objects keyed by
	/// the id string.
	/// </summary>
	public ObmelorDictionary<int, JSONClass> storeGeneralData;
	/// <summary>
	/// Store packages keyed by the package id parsed as int.
	/// </summary>
	public ObmelorDictionary<int,StoreElementData> storePackages;
	#endregion
	#region defense building
	/// <summary>
	/// General stats per defense name from defense.json.
	/// </summary>
	public ObmelorDictionary<string,DefenseData> defensesData;
	/// <summary>
	/// Per-level stats for each defense, read from the root section named after the defense.
	/// </summary>
	public ObmelorDictionary<string,ObmelorDictionary<int,DefenseDataSpecific>> specificDefensesData;
	public int defensesPointsToUnlock;
	/// <summary>
	/// Number of evo_N sections that LoadDefensesesBuilding reads, from const evos_num.
	/// </summary>
	public int numEvos;
	public int resetPointsCredits;
	/// <summary>
	/// Evolution data keyed by evo number, 1 to numEvos, then by turret name.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<string,DefenseEvoData>> defensesEvos;
	/// <summary>
	/// Defense building levels. Each entry holds the same ten turret keys, which GetNewTurrets and
	/// GetTurretUnlockLevel rely on when indexing them.
	/// </summary>
	public ObmelorDictionary<int,DefenseBuildingData> defenseBuildingData;
	#endregion
	#region PvP
	/// <summary>
	/// Scout settings built from pvp.json's globals section.
	/// </summary>
	public ScoutsPointData scoutsPointData;
	public ObmelorDictionary<int, PVPStartData> pvpStartData;
	public ObmelorDictionary<int, PVPEndData> pvpEndData;
	public ObmelorDictionary<int, TrophiesData> pvpTrophies;
	/// <summary>
	/// Titan collections keyed by collection id. titanTypesPlain holds the same objects as a list
	/// in JSON order.
	/// </summary>
	public ObmelorDictionary<int, TitanCollectionData> titanTypes;
	public List<TitanCollectionData> titanTypesPlain;

	/// <summary>
	/// The sectors section of pve.json. Levels look up their sector name and ambience here, using
	/// the sector value as a string key.
	/// </summary>
	public JSONClass objSectors;
	/// <summary>
	/// Clone settings stored by position: [0] damage multiplier (float), [1] armor multiplier
	/// (float), [2] pilot level (int). Readers must cast each element by its index.
	/// </summary>
	public object[] damageAndArmorAndPilotLevelTitanCloneMultipiers;
	/// <summary>
	/// Ranking win and lose bounds, copied from pvp.json globals.
	/// </summary>
	public int rankingWinMax;
	public int rankingWinMin;
	public int rankingLoseMax;
	public int rankingLoseMin;
	public ObmelorDictionary<string, CollectionData> collections;
	/// <summary>
	/// PvP reward sections keyed by their full section name (any root key starting with "rewards"),
	/// then by entry key.
	/// </summary>
	public ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>> pvpRewards;
	/// <summary>
	/// Alliance reward sections keyed by root keys starting with "alliance_rewards". Such keys
	/// never start with "rewards", so the two tables do not overlap.
	/// </summary>
	public ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>> pvpRewardsAlliances;
	#endregion
	#region Notifications
	/// <summary>
	/// Reminder notification values keyed by notification id.
	/// </summary>
	public ObmelorDictionary<int, int> reminderNotifications;
	#endregion
	#region PvE Fuser
	/// <summary>
	/// Whole root of fuser.json, kept unparsed for later lookups such as GetFusionRankTable.
	/// </summary>
	public JSONClass objFuse;
	#endregion
	#region Globals
	/// <summary>
	/// The globals object from globals.json. GetGlobal wraps access and reports missing keys.
	/// </summary>
	public JSONClass globals;
	#endregion
	#region PvE
	/// <summary>
	/// Raw maps and maps_elite sections of pve.json, stored under NORMAL and ELITE.
	/// </summary>
	public ObmelorDictionary<PVEMode, JSONClass> singleMap;
	#endregion
	#region AutoBattle
	/// <summary>
	/// Auto battle limits read from pve.json's const section.
	/// </summary>
	public AutoBattleData autoBattleData;
	/// <summary>
	/// Auto battle roll settings built from autobattle.json. GetRollData searches its rollData
	/// list.
	/// </summary>
	public NewAutoBattleData newAutoBattleData;
	#region petition cards
	/// <summary>
	/// Card interval value from pve.json const cards_interval_per_day.
	/// </summary>
	public int cardsIntervalPerDay;
	#endregion
	#endregion
	#region stars
	public List<int> starsValue;
	/// <summary>
	/// Both multipliers stay at 1 until LoadDefenseBuildingDataNewOrder overwrites them with
	/// second_battle and second_battle_player_xp.
	/// </summary>
	public float CompletedColoniesResourcesMultiplier = 1f;
	public float CompletedColoniesPlayerXPMultiplier = 1f;
	/// <summary>
	/// Boss entries and defending titan entries from pve.json, keyed by their ids and kept as raw
	/// JSON.
	/// </summary>
	public ObmelorDictionary<int, JSONClass> bossesData;
	public ObmelorDictionary<int, JSONClass> titansDefending;
	#endregion
	#region black market
	/// <summary>
	/// Market shops keyed by type. The loader adds only the shop named "rookie".
	/// </summary>
	public ObmelorDictionary<MarketShopType, MarketShop> marketData;
	/// <summary>
	/// Market offers from black_market.json, one raw JSON object per key for resources, pieces,
	/// pilot cards and artifacts.
	/// </summary>
	public ObmelorDictionary<string, JSONClass> marketResources;
	public ObmelorDictionary<string, JSONClass> marketPieces;
	public ObmelorDictionary<string, JSONClass> marketPilotCards;
	public ObmelorDictionary<string, JSONClass> marketArtifacts;
	#endregion
	#region achievements
	/// <summary>
	/// Max level per medal, keyed by medal number.
	/// </summary>
	public ObmelorDictionary<int,int> maxLevelPerMedal;
	#endregion
	public ObmelorDictionary<string, JSONClass> storeIds;
	/// <summary>
	/// Tutorial checkpoints section, also handed to TutorialManager's CheckPointsManager.
	/// </summary>
	public JSONClass checkPoints;
	public PilotModifierData pilotModifierData;
	/// <summary>
	/// Medal cap from academy.json's const medal_max.
	/// </summary>
	public int maxMedals;
	#region Time boxes
	/// <summary>
	/// Time-limited boxes keyed by box id. GetCurrentTimeBox scans them.
	/// </summary>
	public ObmelorDictionary<int, TimeBoxData> timeBoxes;
	#endregion
	#endregion
	#region class methods
	#region basic logic
	/// <summary>
	/// Lazy singleton. The first access creates an empty manager, and the tables fill only once
	/// Init runs.
	/// </summary>
	public static GameDataManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameDataManager();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Reports a config read attempt, parses every file, then tells ConnectionManager and analytics
	/// that config is ready.
	/// </summary>
	public void Init() {
		// The register flag chooses whether the event goes to the registration flow or the login
		// flow. The same choice repeats after parsing.
		if(ConnectionManager.Instance.register) {
			AnalyticsManager.Instance.Register(REGISTER_EVENT.TRY_READ_CONFIG);
		} else {
			AnalyticsManager.Instance.Login(LOGIN_EVENT.TRY_READ_CONFIG);
		}
		// ParseConfig returns true whenever it gets through all loaders. If any loader throws, the
		// exception leaves Init before GlobalsParsed and the CONFIG_READ event.
		if (ParseConfig()) {
			ConnectionManager.Instance.GlobalsParsed();
			if(ConnectionManager.Instance.register) {
				AnalyticsManager.Instance.Register(REGISTER_EVENT.CONFIG_READ);
			} else {
				AnalyticsManager.Instance.Login(LOGIN_EVENT.CONFIG_READ);
			}
		}
	}
	
	/// <summary>
	/// Runs every loader in sequence. LoadGlobals must precede LoadGoals, because goal rewards read
	/// GetGlobal(REWARD_ORDER), and LoadTutorialSteps needs TutorialManager.instance to exist.
	/// </summary>
	private bool ParseConfig() {
		LoadTexts();
		LoadGlobals();
		LoadBuildings();
		LoadChances();
		// Besides hangar levels and repair costs, this call also fills the assembler tables, class
		// stats and bonuses from the same file.
		LoadHangarBuildingData();
		// Reads pve.json and fills map rewards, bosses, defending titans, auto battle limits,
		// defense stats and all PvE level data.
		LoadDefenseBuildingDataNewOrder();
		LoadDefensesesBuilding();
		LoadAcademyData();
		LoadExtractorsBuildingData();
		LoadMainBase();
		LoadFussionData();
		LoadTutorialSteps();
		LoadStoreElements();
		LoadGoals();
		LoadCollections();
		LoadPVPData();
		LoadNotifications();
		LoadTurretsModels();
		LoadMarketData();
		// Writes the bundled titan images to disk in the middle of parsing; files that already
		// exist are left untouched.
		CopyInitialTitansPhotos();
		LoadAlliance();
		LoadAutoBattleData();
		LoadPlayerXp();
		LoadItems();
		LoadTimeBoxes();
		return true;
	}

	private void LoadItems() {
		// Like every loader here, it builds the path as persistentDataPath/<name>.json. A missing
		// file makes the StreamReader constructor throw FileNotFoundException.
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "items"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the roota gain here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		JSONClass speedupsFromItems = rootNode["speedups"].AsObject;
		speedUps = new ObmelorDictionary<int, SpeedUp>();
		// Each speedups entry becomes a SpeedUp keyed by its id. int.Parse throws FormatException
		// if a key is not numeric.
		foreach(KeyValuePair<string, JSONNode> pair in speedupsFromItems) {
			SpeedUp su = new SpeedUp();
			su.c = pair.Value.AsObject["c"].AsInt;
			su.time = pair.Value.AsObject["time"].AsInt;
			su.active = pair.Value.AsObject["active"].AsBool;
			su.order = pair.Value.AsObject["order"].AsInt;
			speedUps.Add(int.Parse(pair.Key), su);
		}

	}

	private void LoadPlayerXp() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "player"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the roota gain here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		JSONClass constPlayerXp = rootNode["const"].AsObject;
		JSONClass playerxpFromConfig = rootNode["level2xp"].AsObject;
		JSONClass unlocks = rootNode["unlock"].AsObject;
		playerXp = new ObmelorDictionary<int, PlayerLevel>();
		// Each level2xp entry keeps its reward sections (artifacts, pilot_cards, buildings,
		// resources, speedups, forge) as raw JSON and reads xp and unlock as ints.
		foreach(KeyValuePair<string, JSONNode> pair in playerxpFromConfig) {
			PlayerLevel data = new PlayerLevel();
			data.xp = pair.Value.AsObject["xp"].AsInt;
			data.artifacts = pair.Value.AsObject["artifacts"].AsObject;
			data.pilots = pair.Value.AsObject["pilot_cards"].AsObject;
			data.buildings = pair.Value.AsObject["buildings"].AsObject;
			data.resources = pair.Value.AsObject["resources"].AsObject;
			data.speedUps = pair.Value.AsObject["speedups"].AsObject;
			data.forge = pair.Value.AsObject["forge"].AsObject;
			data.unlock = pair.Value.AsObject["unlock"].AsInt;
			playerXp.Add(int.Parse(pair.Key), data);
		}
		unlocksBitValues = new ObmelorDictionary<string, int>();
		// Inverts the unlock section. For example, {"4": "forge"} gives unlocksBitValues["forge"]
		// = 4.
		foreach (KeyValuePair<string, JSONNode> pair in unlocks) {
			unlocksBitValues.Add(pair.Value.Value, int.Parse(pair.Key));
		}
		playerXpMax = constPlayerXp["level_max"].AsInt;


	}

	private void LoadAlliance() {
		#region general data
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "alliances"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the roota gain here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		JSONClass global = rootNode["global"].AsObject;
		allianceData = new AllianceData();
		#endregion

		#region edit alliance cost
		JSONClass cost = rootNode["cost_edit"].AsObject;
		// Edit cost is stored as a three-element array in the order titanium, uranium, credits (t,
		// u, c).
		allianceData.editAllianceCost = new int[]{ cost["t"].AsInt, cost["u"].AsInt, cost["c"].AsInt };
		#endregion

		#region wars enabled
		allianceData.warsEnabled =  global["war"].AsBool;
		#endregion

		#region level up requierments
		JSONClass levelUpRequirments = rootNode["cost"].AsObject;
		allianceData.levelUpRequirments = new ObmelorDictionary<int, AllianceLevelUpRequirments>();
		// Level-up requirements keyed by alliance level, each with power, t and u.
		foreach(KeyValuePair<string, JSONNode> cost_pair in levelUpRequirments) {
			AllianceLevelUpRequirments alu = new AllianceLevelUpRequirments();
			alu.power = cost_pair.Value.AsObject["power"].AsInt;
			alu.t = cost_pair.Value.AsObject["t"].AsInt;
			alu.u = cost_pair.Value.AsObject["u"].AsInt;
			allianceData.levelUpRequirments.Add(int.Parse(cost_pair.Key), alu);

		}
		#endregion

		#region send resources
		JSONClass sendResources = rootNode["send"].AsObject;
		allianceData.sendResources = new ObmelorDictionary<int, AllianceSendResources>();
		// Sending limits keyed by the JSON key, holding item caps, resource caps, time and the
		// highest piece category, piece rarity and artifact rarity allowed.
		foreach(KeyValuePair<string, JSONNode> t in sendResources) {
			AllianceSendResources asr = new AllianceSendResources();
			asr.pieces = t.Value.AsObject["pieces_max"].AsInt;
			asr.artifacts = t.Value.AsObject["artifacts_max"].AsInt;
			asr.t = t.Value.AsObject["t_max"].AsInt;
			asr.u = t.Value.AsObject["u_max"].AsInt;
			asr.time = t.Value.AsObject["time"].AsInt;
			// The JSON names are upper-cased before Enum.Parse, so "rare" matches RARE. A name
			// with no enum member makes Enum.Parse throw ArgumentException.
			asr.maxQuality = (TitanCategory) (int) Enum.Parse(typeof(TitanCategory), t.Value.AsObject["piece_cat_max"].Value.ToUpper());
			asr.maxRarity = (TitanSubCategory)(int)Enum.Parse(typeof(TitanSubCategory), t.Value.AsObject["piece_rarity_max"].Value.ToUpper());
			asr.maxArtifactRarity = (ArtifactRarity)(int)Enum.Parse(typeof(ArtifactRarity), t.Value.AsObject["artifact_rarity_max"].Value.ToUpper());
			allianceData.sendResources.Add(int.Parse(t.Key), asr);
		}
		#endregion
		#region ranks
		JSONClass ranks = rootNode["rank"].AsObject;
		allianceData.ranks = new ObmelorDictionary<int, AllianceRanksData>();
		// Each rank's permission flags are read as booleans. maxPlayers is the only numeric field.
		foreach(KeyValuePair<string, JSONNode> rank_pair in ranks) {
			AllianceRanksData ard = new AllianceRanksData();
			ard.maxPlayers = rank_pair.Value.AsObject["players_max"].AsInt;
			ard.name = rank_pair.Value.AsObject["name"].AsBool;
			ard.alliance = rank_pair.Value.AsObject["alliance"].AsBool;
			ard.ranks = rank_pair.Value.AsObject["ranks"].AsBool;
			ard.accept = rank_pair.Value.AsObject["accept"].AsBool;
			ard.level_up = rank_pair.Value.AsObject["level_up"].AsBool;
			ard.defenses = rank_pair.Value.AsObject["defenses"].AsBool;
			ard.deploy = rank_pair.Value.AsObject["deploy"].AsBool;
			ard.join_war = rank_pair.Value.AsObject["join_war"].AsBool;
			allianceData.ranks.Add(int.Parse(rank_pair.Key), ard);
		}
		#endregion
		#region wars

		// The war settings come from a second file, alliance_wars.json, parsed into its own root
		// node.
		inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "alliance_wars"));
		jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the roota gain here is what we have done
		JSONClass rootNodeWars = JSON.Parse(jsonString).AsObject;
		JSONClass wars = rootNodeWars["wars"].AsObject;
		allianceData.warsSteps = new ObmelorDictionary<int, AllianceWarsSteps>();
		foreach(KeyValuePair<string, JSONNode> war_pair in wars) {
			AllianceWarsSteps aws = new AllianceWarsSteps();
			// The three phase values peace, pvp and war map in that order to step01, step02 and
			// step03.
			aws.step01 = war_pair.Value.AsObject["peace"].AsInt;
			aws.step02 = war_pair.Value.AsObject["pvp"].AsInt;
			aws.step03 = war_pair.Value.AsObject["war"].AsInt;
			allianceData.warsSteps.Add(int.Parse(war_pair.Key), aws);
		}
		#region wars reward data
		allianceData.warRewards = new ObmelorDictionary<int, ObmelorDictionary<int, AllianceWarsRewardsData>>();
		// Reward tiers are read from the fixed sections reward_1 to reward_3 and stored under keys
		// 1 to 3. Each tier maps an entry key to credits plus piece and pilot arrays.
		for(int reward = 1; reward <= 3; reward++) {
			JSONClass warRewards = rootNodeWars["reward_" + reward.ToString()].AsObject;
			ObmelorDictionary<int, AllianceWarsRewardsData> dictRewards = new ObmelorDictionary<int, AllianceWarsRewardsData>();
			foreach(KeyValuePair<string, JSONNode> war_pair in warRewards) {
				AllianceWarsRewardsData reward_war = new AllianceWarsRewardsData();
				reward_war.c = war_pair.Value.AsObject["c"].AsInt;
				reward_war.pieces = war_pair.Value.AsObject["pieces"].AsArray;
				reward_war.pilots = war_pair.Value.AsObject["pilots"].AsArray;
				dictRewards.Add(int.Parse(war_pair.Key), reward_war);
			}
			allianceData.warRewards.Add(reward, dictRewards);
		}
		#endregion

		#region wars pieces definitions
		JSONClass piecesWarJSON = rootNodeWars["pieces"].AsObject;
		warPiecesDefinition = new ObmelorDictionary<int, JSONClass>();
		foreach(KeyValuePair<string, JSONNode> piece_pair in piecesWarJSON) {
			// The fields are concatenated into an object literal and parsed back, so each
			// definition becomes a JSONClass with exactly these seven keys. The numeric fields
			// pass through AsInt first.
			string piecesJSON = "{class:" + piece_pair.Value.AsObject["class"].Value + 
				", ref:" + piece_pair.Value.AsObject["ref"].Value + 
				", resb:" + piece_pair.Value.AsObject["resb"].AsInt.ToString() +
				", rese:" + piece_pair.Value.AsObject["rese"].AsInt.ToString() +
				", armor:" + piece_pair.Value.AsObject["armor"].AsInt.ToString() +
				", dmg:" + piece_pair.Value.AsObject["dmg"].AsInt.ToString() +
				", xp:" + piece_pair.Value.AsObject["xp"].AsInt.ToString() +
				"}";

				JSONClass pieceWar = JSON.Parse(piecesJSON).AsObject;
				warPiecesDefinition.Add(int.Parse(piece_pair.Key), pieceWar);
		}
		#endregion
		#region attacks and defens

		JSONClass attDef = rootNodeWars["rank_1"].AsObject;
		allianceData.attacksDefends = new ObmelorDictionary<int, ObmelorDictionary<int, AllianceAttacksDefends>>();
		// The sections rank_1 to rank_4 are stored under keys 1 to 4, each mapping an entry key to
		// attack and defend counts.
		for(int attack = 1; attack <= 4; attack++) {
			ObmelorDictionary<int, AllianceAttacksDefends> attack_defends = new ObmelorDictionary<int, AllianceAttacksDefends>();
			JSONClass att_def_nested = rootNodeWars["rank_" + attack.ToString()].AsObject;
			foreach(KeyValuePair<string, JSONNode> att_def_pair in att_def_nested) {
				AllianceAttacksDefends att_def = new AllianceAttacksDefends();
				att_def.attacks = att_def_pair.Value.AsObject["attacks"].AsInt;
				att_def.defends = att_def_pair.Value.AsObject["defends"].AsInt;
				attack_defends.Add(int.Parse(att_def_pair.Key), att_def);
			}
			allianceData.attacksDefends.Add(attack, attack_defends);
		}

		#endregion
		#region const
		// War timing constants are copied as ints from wars const.
		JSONClass constWars = rootNodeWars["const"].AsObject;
		allianceData.attacksReloadTime = constWars["wait_time_attack"].AsInt;
		allianceData.warsMarginTime = constWars["margin_time"].AsInt;
		allianceData.updateTime = constWars["map_update_time"].AsInt;
		allianceData.attackingTime = constWars["vortex_time"].AsInt;
		allianceData.editingTime = constWars["edit_time"].AsInt;
		#endregion
		#region flags
		JSONClass flags = rootNodeWars["flags"].AsObject;
		allianceData.flagsPerMinute = flags["flags_per_minute"].AsInt;

		#endregion
		#region defenses
		// Alliance defense levels have the same layout as LoadDefensesesBuilding's level entries,
		// plus a repair cost in titanium from cost_t.
		JSONClass defensesAlliance = rootNodeWars["defenses"].AsObject;
		allianceData.defenseBuildingData = new ObmelorDictionary<int, DefenseBuildingData>();
		foreach(KeyValuePair<string, JSONNode> defence_alliance_pair in defensesAlliance) {
			JSONClass actualDefense = defence_alliance_pair.Value.AsObject;
			DefenseBuildingData dNew = new DefenseBuildingData();
			dNew.points = actualDefense["points"].AsInt;
			JSONArray slotsJson = actualDefense["slots"].AsArray;
			dNew.slots = new int[slotsJson.Count];
			for(int i = 0; i < slotsJson.Count; i++) {
				dNew.slots[i] = slotsJson[i].AsInt;
			}
			dNew.slot_turrets = actualDefense["slot_turrets"].AsInt;
			dNew.doorArmor = actualDefense["door"].AsInt;
			dNew.max_turrets = actualDefense["max_turrets"].AsInt;
			dNew.maxTitans = actualDefense["titans"].AsInt;
			dNew.repairCostT = actualDefense["cost_t"].AsInt;
			ObmelorDictionary<string, int> turretInfo = new ObmelorDictionary<string, int>();
			turretInfo["canon"] = actualDefense["canon"].AsInt;
			turretInfo["dps"] = actualDefense["dps"].AsInt;
			turretInfo["ghost"] = actualDefense["ghost"].AsInt;
			turretInfo["laser"] = actualDefense["laser"].AsInt;
			turretInfo["mine"] = actualDefense["mine"].AsInt;
			turretInfo["missile"] = actualDefense["missile"].AsInt;
			turretInfo["mortar"] = actualDefense["mortar"].AsInt;
			turretInfo["shield"] = actualDefense["shield"].AsInt;
			turretInfo["tesla"] = actualDefense["tesla"].AsInt;
			turretInfo["wall"] = actualDefense["wall"].AsInt;

			dNew.turrets = turretInfo;
			// Assigns by index rather than Add, so a repeated level key would overwrite the
			// earlier entry.
			allianceData.defenseBuildingData[int.Parse(defence_alliance_pair.Key)] = dNew;
		}

		#endregion
		#region join war costs
		// Cost to join a war, keyed by the JSON key, with titanium and uranium amounts.
		JSONClass joinCosts = rootNodeWars["cost"].AsObject;
		allianceData.joinWarCosts = new ObmelorDictionary<int, ForgeResources>();
		foreach(KeyValuePair<string, JSONNode> joinCost in joinCosts) {
			ForgeResources jcost = new ForgeResources();
			jcost.t = joinCost.Value.AsObject["t"].AsInt;
			jcost.u = joinCost.Value.AsObject["u"].AsInt;
			allianceData.joinWarCosts.Add(int.Parse(joinCost.Key), jcost);
		}

		#endregion


		#endregion
	}

	/// <summary>
	/// Walks the REWARD_ORDER global list and returns the first reward_&lt;name&gt; field that is
	/// non-zero. With order ["c","t"], reward_c 0 and reward_t 50, the result is type "t" and value
	/// 50. With no non-zero field, the result is an empty string and 0.
	/// </summary>
	private void GetGoalReward(JSONClass obj, out string type, out uint value) {
		type = string.Empty;
		value = 0;
		foreach(JSONNode node in GetGlobal(GLOBAL.REWARD_ORDER).AsArray) {
			if(obj["reward_" + node.Value].asUInt != 0) {
				type = node.Value;
				value = obj["reward_" + node.Value].asUInt;
				return;
			}
		}
	}

	/// <summary>
	/// Reads goals.json and builds a Goal for every entry of the four category sections through
	/// CreateSpecifcGoal. It then builds the shared constants from const.
	/// </summary>
	private void LoadGoals() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "goals"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		JSONClass upgrade = rootNode["upgrades"].AsObject;
		JSONClass battle = rootNode["battles"].AsObject;
		JSONClass titan = rootNode["titans"].AsObject;
		JSONClass daily = rootNode["daily"].AsObject;
		goals = new ObmelorDictionary<GoalCategory, ObmelorDictionary<int, Goal>>();
		// All four category tables are created first, so lookups by category work even when a
		// section is empty.
		goals[GoalCategory.UPGRADE] = new ObmelorDictionary<int, Goal>();
		goals[GoalCategory.BATTLE] = new ObmelorDictionary<int, Goal>();
		goals[GoalCategory.TITANS] = new ObmelorDictionary<int, Goal>();
		goals[GoalCategory.DAILY] = new ObmelorDictionary<int, Goal>();
		foreach(KeyValuePair<string, JSONNode> pair in upgrade.AsObject) {
			int id = int.Parse(pair.Key);
			string type = pair.Value["type"].Value;
			GoalCategory cat = GoalCategory.UPGRADE;
			string rewardType = string.Empty;
			uint rewardValue = 0;
			GetGoalReward(pair.Value.AsObject, out rewardType, out rewardValue);
			Goal goal = CreateSpecifcGoal(id, cat, pair.Value["params"].AsObject, type, rewardType, rewardValue);
			goals[cat].Add(id, goal);


		}
		foreach(KeyValuePair<string, JSONNode> pair in battle.AsObject) {
			int id = int.Parse(pair.Key);
			string type = pair.Value["type"].Value;
			GoalCategory cat = GoalCategory.BATTLE;
			string rewardType = string.Empty;
			uint rewardValue = 0;
			GetGoalReward(pair.Value.AsObject, out rewardType, out rewardValue);
			Goal goal = CreateSpecifcGoal(id, cat, pair.Value["params"].AsObject, type, rewardType, rewardValue);
			goals[cat].Add(id, goal);
		}
		// Titan and daily goals pass their time value. Upgrade and battle goals fall back to the
		// default time of 0.
		foreach(KeyValuePair<string, JSONNode> pair in titan.AsObject) {
			int id = int.Parse(pair.Key);
			string type = pair.Value["type"].Value;
			GoalCategory cat = GoalCategory.TITANS;
			int time = pair.Value["time"].AsInt;
			string rewardType = string.Empty;
			uint rewardValue = 0;
			GetGoalReward(pair.Value.AsObject, out rewardType, out rewardValue);
			Goal goal = CreateSpecifcGoal(id, cat, pair.Value["params"].AsObject, type, rewardType, rewardValue, time);
			goals[cat].Add(id, goal);
		}
		foreach(KeyValuePair<string, JSONNode> pair in daily.AsObject) {
			int id = int.Parse(pair.Key);
			string type = pair.Value["type"].Value;
			GoalCategory cat = GoalCategory.DAILY;
			int time = pair.Value["time"].AsInt;
			string rewardType = string.Empty;
			uint rewardValue = 0;
			GetGoalReward(pair.Value.AsObject, out rewardType, out rewardValue);
			Goal goal = CreateSpecifcGoal(id, cat, pair.Value["params"].AsObject, type, rewardType, rewardValue, time);
			goals[cat].Add(id, goal);
		}
		goalsConst = new GoalsConst(rootNode["const"].AsObject);
	}

	/// <summary>
	/// Chooses the Goal subclass from the type string. The "_daily" variants build the same
	/// subclass with its final flag set to true.
	/// </summary>
	private Goal CreateSpecifcGoal(int id, GoalCategory cat, JSONClass data, string type, string rewardType, uint rewardValue, int time = 0) {
		Goal itemToReturn = null;
		switch(type) {
			case "map":
				itemToReturn = new GoalMap(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "map_daily":
				itemToReturn = new GoalMap(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "battle":
				itemToReturn = new GoalBattle(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "destroy_turrets_daily":
				itemToReturn = new GoalBattle(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "building":
				itemToReturn = new GoalBuilding(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "building_daily":
				itemToReturn = new GoalBuilding(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "titan":
				itemToReturn = new GoalTitan(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "titan_daily":
				itemToReturn = new GoalTitan(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "pilot":
				itemToReturn = new GoalPilot(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "pilot_daily":
				itemToReturn = new GoalPilot(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "skill":
				// Skill goals use a constructor without the daily flag.
				itemToReturn = new GoalSkill(id, cat, data, type, rewardType, rewardValue, time);
				break;
			case "piece":
				itemToReturn = new GoalPiece(id, cat, data, type, rewardType, rewardValue, time, false);
				break;
			case "piece_daily":
				itemToReturn = new GoalPiece(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "autobattle_daily":
				itemToReturn = new GoalAutoBattle(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "play_pvp_daily":
				itemToReturn = new GoalPlayPVP(id, cat, data, type, rewardType, rewardValue, time, true);
				break;
			case "win_pvp_daily":
				itemToReturn = new GoalWinPVP(id, cat, data, type, rewardType, rewardValue, time, true);
				break;



			// An unknown type is logged and null is returned, and LoadGoals then stores that null
			// under the goal's id.
			default:
				Debug.LogError("Type of goal " + type+"not found..");
				break;

		}
		return itemToReturn;
	}

	private void LoadTutorialSteps() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "tutorial"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
			// The checkpoints section is kept here and also passed to a new CheckPointsManager on
			// TutorialManager.instance, which must already exist.
			checkPoints = rootNode["checkpoints"].AsObject;
			TutorialManager.instance.checkPointsManager = new CheckPointsManager(checkPoints);
		JSONClass steps=rootNode["tutorial_steps"].AsObject;
		tutorialSteps=new ObmelorDictionary<int, TutorialStepData>();
		// Every step-table section in this file has this shape: entry key as step number,
		// step_type as name, params as raw JSON and command_step as int.
		foreach(KeyValuePair<string, JSONNode> pair in steps.AsObject) {
			TutorialStepData sd = new TutorialStepData();
			sd.name = pair.Value["step_type"].Value;
			sd.values = pair.Value["params"].AsObject;
			sd.commandStep = pair.Value["command_step"].AsInt;
			tutorialSteps.Add(int.Parse(pair.Key), sd);
		}

		{
			minitutorialSlides = new ObmelorDictionary<string, JSONNode>();
			JSONClass slides = rootNode["minitut_01_slides"].AsObject;
			foreach(KeyValuePair<string, JSONNode> pair in slides.AsObject) {
				minitutorialSlides.Add(pair.Value.AsObject["name"].Value, pair.Value.AsObject["params"]);
			}
			// The five mini tutorial sections are read one after another into tables keyed 1 to 5.
			// Adding a sixth needs another copy of this block.
			minitutorialSteps = new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStepData>>();
			JSONClass data = rootNode["minitut_01"].AsObject;
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name=pair.Value["step_type"].Value;
					sd.values=pair.Value["params"].AsObject;
					sd.commandStep=pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				minitutorialSteps.Add(1, dataDict);
			data = rootNode["minitut_02"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			minitutorialSteps.Add(2, dataDict);
			data = rootNode["minitut_03"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			minitutorialSteps.Add(3, dataDict);
			data = rootNode["minitut_04"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			minitutorialSteps.Add(4, dataDict);
			data = rootNode["minitut_05"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			minitutorialSteps.Add(5, dataDict);
		}
		{
			// Battle tutorials follow the same pattern, sections battle_01 to battle_05 under keys
			// 1 to 5.
			battletutorialSteps=new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStepData>>();
			JSONClass data = rootNode["battle_01"].AsObject;
			ObmelorDictionary<int, TutorialStepData>dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			battletutorialSteps.Add(1, dataDict);
			data = rootNode["battle_02"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			battletutorialSteps.Add(2, dataDict);
			data = rootNode["battle_03"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			battletutorialSteps.Add(3, dataDict);
			data = rootNode["battle_04"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			battletutorialSteps.Add(4, dataDict);
			data = rootNode["battle_05"].AsObject;
			dataDict = new ObmelorDictionary<int, TutorialStepData>();
			foreach(KeyValuePair<string,JSONNode> pair in data.AsObject) {
				TutorialStepData sd = new TutorialStepData();
				sd.name=pair.Value["step_type"].Value;
				sd.values=pair.Value["params"].AsObject;
				sd.commandStep=pair.Value["command_step"].AsInt;
				dataDict.Add(int.Parse(pair.Key), sd);
			}
			battletutorialSteps.Add(5, dataDict);
		}
		{
			// Each context tutorial section is matched by its fixed JSON name to one
			// ContextTutorials value.
			contextTutorialSteps = new ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStepData>>();
			JSONClass data = rootNode["titan_deployment"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.TITAN_DEPLOYMENT, dataDict);
			}
			data = rootNode["speedups"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.SPEEDUPS, dataDict);
			}
			data = rootNode["rankup"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.RANKUP, dataDict);
			}
			data = rootNode["pilot_upgrade"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.PILOT_UPGRADE, dataDict);
			}
			data = rootNode["currency"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.CURRENCY, dataDict);
			}
			data = rootNode["defense"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.DEFENSE, dataDict);
			}
			data = rootNode["alliances"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.ALLIANCES, dataDict);
			}
			data = rootNode["pvp"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.PVP, dataDict);
			}
			data = rootNode["alliances_main"].AsObject;
			{
				ObmelorDictionary<int, TutorialStepData> dataDict = new ObmelorDictionary<int, TutorialStepData>();
				foreach(KeyValuePair<string, JSONNode> pair in data.AsObject) {
					TutorialStepData sd = new TutorialStepData();
					sd.name = pair.Value["step_type"].Value;
					sd.values = pair.Value["params"].AsObject;
					sd.commandStep = pair.Value["command_step"].AsInt;
					dataDict.Add(int.Parse(pair.Key), sd);
				}
				contextTutorialSteps.Add(ContextTutorials.ALLIANCES_MAIN, dataDict);
			}
		}
		tutorialConsts=rootNode["const"].AsObject;
	}
	/// <summary>
	/// Cache for OldStorePackageBuilder, filled on its first call and reused afterwards.
	/// </summary>
	ObmelorDictionary<string, StoreElementData> toReturn;

	/// <summary>
	/// Builds a map from one field of each "packages" store entry to the matching StoreElementData,
	/// using the same int key in storeGeneralData and storePackages. It needs LoadStoreElements to
	/// have run.
	/// </summary>
	public ObmelorDictionary<string, StoreElementData> OldStorePackageBuilder(string sname) {
		// Once built, the cached map is returned as is, so a later call with a different sname
		// gets the keys from the first call.
		if(toReturn != null) {
			return toReturn;
		}
		toReturn = new ObmelorDictionary<string, StoreElementData>();

		foreach(KeyValuePair<int,JSONClass> store in storeGeneralData) {
			Debug.Log(store.Key+" | "+store.Value.ToString());
			// Only entries whose type is "packages" are included, and each must have a
			// storePackages entry under the same id.
			if(store.Value ["type"].Value == "packages") {      
				StoreElementData p = storePackages [store.Key];
				Debug.Log(store.Value[sname].Value);
				toReturn.Add (store.Value [sname].Value, p);
			}         
		}     
		return toReturn;
	}
	private void LoadStoreElements() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "store"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		// Only the android section of store.json is read. Both tables below hold the same JSON
		// objects under int and string keys.
		JSONClass androidNode =rootNode["android"].AsObject;
			storeGeneralData=new ObmelorDictionary<int, JSONClass>();
			foreach(KeyValuePair<string, JSONNode> pair in androidNode) {
				storeGeneralData[int.Parse(pair.Key)]=pair.Value.AsObject;
			}
			storeIds = new ObmelorDictionary<string, JSONClass>();
			foreach(KeyValuePair<string, JSONNode> pair in androidNode) {
				storeIds.Add(pair.Key, pair.Value.AsObject);
			}
		JSONClass storeNode=rootNode["packages"].AsObject;
		storePackages=new ObmelorDictionary<int, StoreElementData>();
		foreach(KeyValuePair<string, JSONNode> pair in storeNode.AsObject) {
			storePackages[int.Parse(pair.Key)]=new StoreElementData(pair.Key, pair.Value.AsObject);
		}
		// Offers need the store root as well, because two offer types come from store.json and not
		// from offers.json.
		LoadOffers(rootNode);
	}

	/// <summary>
	/// Fills four offer groups keyed by offer name. LAST_PART and TITAN_COMPLETED come from
	/// offers.json, while PLAYER_LEVEL_UP and DOLLARS_SPENT come from the store root passed in.
	/// </summary>
	void LoadOffers(JSONClass storeData) {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "offers"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		offers = new ObmelorDictionary<OfferTypes, ObmelorDictionary<string, JSONClass>>();
		offers[OfferTypes.LAST_PART] = new ObmelorDictionary<string, JSONClass>();
		offers[OfferTypes.TITAN_COMPLETED] = new ObmelorDictionary<string, JSONClass>();
		foreach(KeyValuePair<string, JSONNode> offertitanparts in rootNode["titan_last_part"].AsObject) {
			offers[OfferTypes.LAST_PART].Add(offertitanparts.Key, offertitanparts.Value.AsObject);
		}
		foreach(KeyValuePair<string, JSONNode> offercompletedtitan in rootNode["titan_completed"].AsObject) {
			offers[OfferTypes.TITAN_COMPLETED].Add(offercompletedtitan.Key, offercompletedtitan.Value.AsObject);
		}
		offers[OfferTypes.PLAYER_LEVEL_UP] = new ObmelorDictionary<string, JSONClass>();
		offers[OfferTypes.DOLLARS_SPENT] = new ObmelorDictionary<string, JSONClass>();
		foreach(KeyValuePair<string, JSONNode> playerlevelup in storeData["player_levelup"].AsObject) {
			offers[OfferTypes.PLAYER_LEVEL_UP].Add(playerlevelup.Key, playerlevelup.Value.AsObject);
		}
		foreach(KeyValuePair<string, JSONNode> playerspentcurrency in storeData["dollars_spent"].AsObject) {
			offers[OfferTypes.DOLLARS_SPENT].Add(playerspentcurrency.Key, playerspentcurrency.Value.AsObject);
		}
	}


	/// <summary>
	/// fills the auto battle data fields
	/// </summary>
	private void LoadAutoBattleData() {
		// The whole autobattle.json root is handed to NewAutoBattleData, which reads its own
		// fields.
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "autobattle"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		newAutoBattleData = new NewAutoBattleData(rootNode);
	}

	/// <summary>
	/// Takes a backend response and records each extractor's level and start time as [level, start]
	/// under "t" and "u". Each call replaces the previous table.
	/// </summary>
	public void LoadExtractorsResponseData(JSONClass obj) {
		JSONClass extractor_t = obj["data"].AsObject["player_state"].AsObject["buildings"].AsObject["extractor_t"].AsObject;
		JSONClass extractor_u = obj["data"].AsObject["player_state"].AsObject["buildings"].AsObject["extractor_u"].AsObject;
		int t_start = extractor_t["start"].AsInt;
		int u_start = extractor_u["start"].AsInt;
		int tLevel = extractor_t["level"].AsInt;
		int uLevel = extractor_u["level"].AsInt;
		extractorsBuildingsBackEndResponseData = new ObmelorDictionary<string, int[]>();
		int[] extractor_t_values = new int[] { tLevel, t_start };
		int[] extractor_u_values = new int[] { uLevel, u_start };
		extractorsBuildingsBackEndResponseData.Add("t", extractor_t_values); 
		extractorsBuildingsBackEndResponseData.Add("u", extractor_u_values); 
	}

	/// <summary>
	/// Reads texts.json and passes its root to LocalizationManager.Init.
	/// </summary>
	private void LoadTexts() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "texts"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		LocalizationManager.Instance.Init(rootNode);
	}

	/// <summary>
	/// Orders pairs ascending by key. LoadSpeedupCost uses it so the price tiers are walked from
	/// the lowest hour mark upward.
	/// </summary>
	public static int CompareIntKeys(KeyValuePair<int, int> a, KeyValuePair<int, int> b) {
		return a.Key.CompareTo(b.Key);
	}

	/// <summary>
	/// Builds the seven BuildingData objects, each from its entry in the general section plus its
	/// own root section, then loads the speed-up price tiers from time2c.
	/// </summary>
	private void LoadBuildings() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "buildings"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass generalNode = rootNode["general"].AsObject;
		_hangar = new BuildingData(generalNode["hangar"].AsObject, rootNode["hangar"].AsObject, BuildingType.HANGAR);
		_defense = new BuildingData(generalNode["defense"].AsObject, rootNode["defense"].AsObject, BuildingType.DEFENSE);
		_extractorTitianum = new BuildingData(generalNode["extractor_t"].AsObject, rootNode["extractor_t"].AsObject, BuildingType.EXTRACTOR_T);
		_extractorUranium = new BuildingData(generalNode["extractor_u"].AsObject, rootNode["extractor_u"].AsObject, BuildingType.EXTRACTOR_U);
		_academy = new BuildingData(generalNode["academy"].AsObject, rootNode["academy"].AsObject, BuildingType.ACADEMY);
		_mainBase = new BuildingData(generalNode["main_base"].AsObject, rootNode["main_base"].AsObject, BuildingType.MAIN_BASE);
		_alliances = new BuildingData(generalNode["alliance"].AsObject, rootNode["alliance"].AsObject, BuildingType.ALLIANCE);
		LoadSpeedupCost(rootNode["time2c"].AsObject);
	}

	private void LoadSpeedupCost(JSONClass asObject) {
		speedupCost = new List<KeyValuePair<int, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in asObject) {
			speedupCost.Add(new KeyValuePair<int, int>(int.Parse(pair.Key),pair.Value.AsInt));			
		}
		// Sorting is required because GetSpeedupCost assumes each tier's hour mark is larger than
		// the one before it.
		speedupCost.Sort(GameDataManager.CompareIntKeys);
	}

	/// <summary>
	/// Loads form the provided json node the rarity rolls
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ParseRarityChances(JSONClass obj) {
		// Builds one rarity table per JSON entry, reading the six rarity names as lower-case enum
		// names. For example, "1": {"rare": 0.05, ...} gives rarityChances[0]["rare"] = 500.
		rarityChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass rarityJSON=pair.Value.AsObject;
			ObmelorDictionary<string, int> rarityData = new ObmelorDictionary<string, int>();
			rarityData[TitanSubCategory.POOR.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.POOR.ToString().ToLower()].AsFloat*10000);
			rarityData[TitanSubCategory.COMMON.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.COMMON.ToString().ToLower()].AsFloat*10000);
			rarityData[TitanSubCategory.UNCOMMON.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.UNCOMMON.ToString().ToLower()].AsFloat*10000);
			rarityData[TitanSubCategory.RARE.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.RARE.ToString().ToLower()].AsFloat*10000);
			rarityData[TitanSubCategory.EPIC.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.EPIC.ToString().ToLower()].AsFloat*10000);
			rarityData[TitanSubCategory.LEGENDARY.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[TitanSubCategory.LEGENDARY.ToString().ToLower()].AsFloat*10000);
			rarityChances[int.Parse(pair.Key)-1]=rarityData;
		}
	}

	/// <summary>
	/// Same scheme for forge result types: piece, artifact, pilot_card and nothing, keyed by the
	/// JSON key minus one.
	/// </summary>
	private void ParseForgeResultChances(JSONClass obj) {
		forgeResultChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass rarityJSON=pair.Value.AsObject;
			ObmelorDictionary<string, int> rarityData = new ObmelorDictionary<string, int>();
			rarityData[ForgeResult.PIECE.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ForgeResult.PIECE.ToString().ToLower()].AsFloat*10000);
			rarityData[ForgeResult.ARTIFACT.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ForgeResult.ARTIFACT.ToString().ToLower()].AsFloat*10000);
			rarityData[ForgeResult.PILOT_CARD.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ForgeResult.PILOT_CARD.ToString().ToLower()].AsFloat*10000);
			rarityData[ForgeResult.NOTHING.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ForgeResult.NOTHING.ToString().ToLower()].AsFloat*10000);
			forgeResultChances[int.Parse(pair.Key)-1]=rarityData;
		}
	}

	/// <summary>
	/// Artifact rarity chances, with the same six lower-case names and the same times-10000
	/// scaling.
	/// </summary>
	private void ParseArtifactChances(JSONClass obj) {
		artifactChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass rarityJSON=pair.Value.AsObject;
			ObmelorDictionary<string, int> rarityData = new ObmelorDictionary<string, int>();
			rarityData[ArtifactRarity.POOR.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.POOR.ToString().ToLower()].AsFloat*10000);
			rarityData[ArtifactRarity.COMMON.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.COMMON.ToString().ToLower()].AsFloat*10000);
			rarityData[ArtifactRarity.UNCOMMON.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.UNCOMMON.ToString().ToLower()].AsFloat*10000);
			rarityData[ArtifactRarity.RARE.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.RARE.ToString().ToLower()].AsFloat*10000);
			rarityData[ArtifactRarity.EPIC.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.EPIC.ToString().ToLower()].AsFloat*10000);
			rarityData[ArtifactRarity.LEGENDARY.ToString().ToLower()]=Mathf.RoundToInt(rarityJSON[ArtifactRarity.LEGENDARY.ToString().ToLower()].AsFloat*10000);
			artifactChances[int.Parse(pair.Key)-1]=rarityData;
		}
	}

	/// <summary>
	/// Turns collection -&gt; forge_N -&gt; chance into forge index -&gt; collection -&gt; chance.
	/// For example, {"c1": {"forge_1": 0.5, "forge_2": 0.2}} gives collectionChances[0]["c1"] =
	/// 5000 and collectionChances[1]["c1"] = 2000.
	/// </summary>
	private void ParseCollectionChances(JSONClass obj) {
		collectionChances=new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass collectionJSON=pair.Value.AsObject;
			// For each collection the count stops at the first missing forge_N, so a gap hides
			// every later forge key.
			for(int i=1;collectionJSON.ContainsKey("forge_"+i);i++) {
				if(!collectionChances.ContainsKey(i-1)) {
					collectionChances[i-1]=new ObmelorDictionary<string, int>();
				}
				collectionChances[i-1][pair.Key]=Mathf.RoundToInt(collectionJSON["forge_"+i].AsFloat*10000);
			}
		}
	}

	/// <summary>
	/// Loads form the provided json node the part rolls
	/// </summary>
	/// <param name="obj">Object.</param>
	private void ParsePartChances(JSONClass obj) {
		titanPartTypeChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass partJSON=pair.Value.AsObject;
			ObmelorDictionary<string, int> partData = new ObmelorDictionary<string, int>();
			// The JSON key is "arms", but the value is stored under the lower-case enum name of
			// ARM. Body and legs use their enum names for both.
			partData[TitanPartType.ARM.ToString().ToLower()]=Mathf.RoundToInt(partJSON["arms"].AsFloat*10000);
			partData[TitanPartType.BODY.ToString().ToLower()]=Mathf.RoundToInt(partJSON[TitanPartType.BODY.ToString().ToLower()].AsFloat*10000);
			partData[TitanPartType.LEGS.ToString().ToLower()]=Mathf.RoundToInt(partJSON[TitanPartType.LEGS.ToString().ToLower()].AsFloat*10000);
			titanPartTypeChances[int.Parse(pair.Key)-1]=partData;
		}
	}

	/// <summary>
	/// Pilot card chances copy every key of each entry, so the inner keys are whatever names the
	/// JSON lists.
	/// </summary>
	private void ParsePilotsChances(JSONClass obj) {
		cardChances = new ObmelorDictionary<int, ObmelorDictionary<string, int>>();
		foreach(KeyValuePair<string,JSONNode> pair in obj) {
			JSONClass cardJSON = pair.Value.AsObject;
			ObmelorDictionary<string, int> cardData = new ObmelorDictionary<string, int>();
			foreach(KeyValuePair<string, JSONNode> p in cardJSON) {
				cardData[p.Key] = Mathf.RoundToInt(p.Value.AsFloat * 10000);
			}
			cardChances[int.Parse(pair.Key)-1]=cardData;
		}

	}

		/// <summary>
		/// Ascending comparison by key, used to sort forge rolls and reward package lists.
		/// </summary>
		private int SortRolls(KeyValuePair<int, int> a, KeyValuePair<int, int> b) {
		if(a.Key < b.Key) {
			return -1;
		} else if(a.Key > b.Key) {
			return 1;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Reads forge.json: forge packages, the four chance tables, per-class piece stats, artifact
	/// and pilot chances, forge costs, and the full set of part combinations.
	/// </summary>
	private void LoadChances() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "forge"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass packagesNode= rootNode["packages"].AsObject;
		forgeBoxes = new ObmelorDictionary<int, ForgeBoxData>();
		foreach(KeyValuePair<string, JSONNode> pair in packagesNode) {
			ForgeBoxData fbd = new ForgeBoxData();
			fbd.c = pair.Value["c"].AsInt;
			fbd.t = pair.Value["t"].AsInt;
			fbd.u = pair.Value["u"].AsInt;
			fbd.parent = pair.Value["parent"].AsInt;
			fbd.rolls = new List<KeyValuePair<int, int>>();
			fbd.id = int.Parse(pair.Key);
			fbd.background = pair.Value["background"].AsInt;
			fbd.image = pair.Value["image"].AsInt;
			JSONClass rolls = pair.Value["rolls"].AsObject;
			foreach(KeyValuePair<string, JSONNode> pair2 in rolls) {
				fbd.rolls.Add(new KeyValuePair<int, int>(int.Parse(pair2.Key), pair2.Value.AsInt));
			}
			// Rolls are sorted ascending by their numeric key, whatever order the JSON lists them
			// in.
			fbd.rolls.Sort(SortRolls);
			// ForgeCost receives the whole package object and picks its own fields from it.
			fbd.forgeCost = new ForgeCost(pair.Value.AsObject);
			fbd.piecesMaxReward = pair.Value["rewards"].AsObject["pieces"].AsArray;
			fbd.artifactsMaxReward = pair.Value["rewards"].AsObject["artifacts"].AsArray;
			fbd.pilotsMaxReward = pair.Value["rewards"].AsObject["pilots"].AsArray;
			fbd.free_only = pair.Value["free_only"].AsBool;
			fbd.start = pair.Value["start"].AsInt;
			fbd.duration = pair.Value["duration"].AsInt;
			forgeBoxes.Add(fbd.id, fbd);
		}

		ParseCollectionChances(rootNode["collections"].AsObject);
		ParsePartChances(rootNode["part"].AsObject);
		ParseForgeResultChances(rootNode["types"].AsObject);
		ParseRarityChances(rootNode["rarity"].AsObject);
		// Piece stats are grouped by titan class, then by piece key, with x, y and z stored as
		// uint under TitanPartModification X, Y and Z.
		pieceStats = new ObmelorDictionary<TitanClass, ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>>();
		JSONClass jsonRanged = rootNode["ranged"].AsObject;
		{
			ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> piecesRanged = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
			foreach(KeyValuePair<string,JSONNode> pair in jsonRanged) {
				ObmelorDictionary<TitanPartModification, uint> stats = new ObmelorDictionary<TitanPartModification, uint>();
				stats[TitanPartModification.X] = pair.Value.AsObject["x"].asUInt;
				stats[TitanPartModification.Y] = pair.Value.AsObject["y"].asUInt;
				stats[TitanPartModification.Z] = pair.Value.AsObject["z"].asUInt;
				piecesRanged[pair.Key] = stats;
			}
			pieceStats[TitanClass.RANGED] = piecesRanged;
			// jsonRanged is reused: after the ranged block it points to the tank section, then to
			// support, then to healer, which feed the following blocks.
			jsonRanged = rootNode["tank"].AsObject;
		}
		{
			ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> pieces = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
			foreach(KeyValuePair<string,JSONNode> pair in jsonRanged) {
				ObmelorDictionary<TitanPartModification, uint> stats = new ObmelorDictionary<TitanPartModification, uint>();
				stats[TitanPartModification.X] = pair.Value.AsObject["x"].asUInt;
				stats[TitanPartModification.Y] = pair.Value.AsObject["y"].asUInt;
				stats[TitanPartModification.Z] = pair.Value.AsObject["z"].asUInt;
				pieces[pair.Key] = stats;
			}
			pieceStats[TitanClass.TANK] = pieces;
			jsonRanged = rootNode["support"].AsObject;
		}
		{
			ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> pieces = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
			foreach(KeyValuePair<string,JSONNode> pair in jsonRanged) {
				ObmelorDictionary<TitanPartModification, uint> stats = new ObmelorDictionary<TitanPartModification, uint>();
				stats[TitanPartModification.X] = pair.Value.AsObject["x"].asUInt;
				stats[TitanPartModification.Y] = pair.Value.AsObject["y"].asUInt;
				stats[TitanPartModification.Z] = pair.Value.AsObject["z"].asUInt;
				pieces[pair.Key] = stats;
			}
			pieceStats[TitanClass.SUPPORT] = pieces;
			jsonRanged = rootNode["healer"].AsObject;
		}
		{
			ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>> pieces = new ObmelorDictionary<string, ObmelorDictionary<TitanPartModification, uint>>();
			foreach(KeyValuePair<string,JSONNode> pair in jsonRanged) {
				ObmelorDictionary<TitanPartModification, uint> stats = new ObmelorDictionary<TitanPartModification, uint>();
				stats[TitanPartModification.X] = pair.Value.AsObject["x"].asUInt;
				stats[TitanPartModification.Y] = pair.Value.AsObject["y"].asUInt;
				stats[TitanPartModification.Z] = pair.Value.AsObject["z"].asUInt;
				pieces[pair.Key] = stats;
			}
			pieceStats[TitanClass.HEALER] = pieces;
		}
		//artifacts data
		JSONClass artifactsData = rootNode["artifacts"].AsObject;
		ParseArtifactChances(artifactsData);
		ParsePilotsChances(rootNode["pilot_cards"].AsObject);
		// cost get
		JSONClass costNode = rootNode["cost"].AsObject;
		piecesCosts = new ObmelorDictionary<int, ForgeCost>();
		foreach(KeyValuePair<string,JSONNode> pair in costNode) {
			piecesCosts[int.Parse(pair.Key)-1]=new ForgeCost(pair.Value.AsObject);
		}
		// The const section lists classes, the body parts for each class, categories and
		// modifications, and these are combined below.
		JSONClass naming=rootNode["const"].AsObject;
		JSONArray typesArray=naming["class"].AsArray;
		JSONArray tankArray=naming["part_tank"].AsArray;
		JSONArray supportArray = naming["part_support"].AsArray;
		JSONArray rangedArray = naming["part_ranged"].AsArray;
		JSONArray healerArray = naming["part_healer"].AsArray;
		JSONArray categoryArray = naming["cat"].AsArray;
		JSONArray qualityArray = naming["mod"].AsArray;
		partInfo = new ObmelorDictionary<string, TitanPart>();
		string key;
		JSONArray bodyKind;
		TitanPart partT;
		// Generates one TitanPart for every class × body part × category × modification. Two body
		// parts, three categories and three modifications give 18 parts for that class.
		foreach(JSONNode titanType in typesArray) {
			key = titanType.Value;
			bodyKind = null;
			// Each class name must be one of these four; any other leaves bodyKind null, and the
			// foreach over it then throws.
			if(key == "tank") {
				bodyKind = tankArray;
			} else if(key == "ranged") {
				bodyKind = rangedArray;
			} else if(key == "support") {
				bodyKind = supportArray;
			} else if(key == "healer") {
				bodyKind = healerArray;
			}
			foreach(JSONNode bodyType in bodyKind) {
				string bodyKey = bodyType.Value;
				foreach(JSONNode category in categoryArray) {
					string categoryKey = category.Value;
					foreach(JSONNode modification in qualityArray) {
						string modificationKey = modification.Value;
						// The full key joins the three names with underscores, for example
						// "<body>_<cat>_<mod>". Parts whose Id() match overwrite one another.
						string fullKey = string.Format("{0}_{1}_{2}", bodyKey, categoryKey, modificationKey);
						partT = new TitanPart(key, fullKey);
						partInfo[partT.Id()] = partT;
					}
				}
			}
		}

	}

	/// <summary>
	/// Reads main_base.json limits into two level tables, t_max and u_max, that share the same
	/// level keys.
	/// </summary>
	private void LoadMainBase() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "main_base"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		ObmelorDictionary<int, int> titaniumMax = new ObmelorDictionary<int, int>();
		ObmelorDictionary<int, int> uraniumMax = new ObmelorDictionary<int, int>();
		foreach(KeyValuePair<string, JSONNode> pair in rootNode["limits"].AsObject) {
			titaniumMax.Add(int.Parse(pair.Key), pair.Value["t_max"].AsInt);
			uraniumMax.Add(int.Parse(pair.Key), pair.Value["u_max"].AsInt);
		}
		maximumStorages = new ObmelorDictionary<string, ObmelorDictionary<int, int>>();
		maximumStorages.Add("t", titaniumMax);
		maximumStorages.Add("u", uraniumMax);
	}

	/// <summary>
	/// Reads the assembler part of hangar.json: power cap per level, base stats per class, named
	/// modifiers, cost rows and per-class bonuses.
	/// </summary>
	private void LoadAssemblerData(JSONClass objAssembler) {
		JSONClass levelSection = objAssembler["level"].AsObject;
		assemblerLimits = new ObmelorDictionary<int, int>();
		foreach(KeyValuePair<string, JSONNode> pair in levelSection) {
			assemblerLimits[int.Parse(pair.Key)] = pair.Value.AsObject["power_max"].AsInt;
		}
		JSONClass baseSection = objAssembler["base"].AsObject;
		statsByClass= new ObmelorDictionary<TitanClass, StatsByClass>();
		{
			StatsByClass data = new StatsByClass(baseSection["tank"].AsObject);
			statsByClass.Add(TitanClass.TANK,data);
			data=new StatsByClass(baseSection["ranged"].AsObject);
			statsByClass.Add(TitanClass.RANGED,data);
			data=new StatsByClass(baseSection["support"].AsObject);
			statsByClass.Add(TitanClass.SUPPORT,data);
			data=new StatsByClass(baseSection["healer"].AsObject);
			statsByClass.Add(TitanClass.HEALER,data);
			assemblerPowerModifiers = new ObmelorDictionary<string, float>();
			JSONClass assemblerModifiers = objAssembler["modifiers"].AsObject;
			foreach(KeyValuePair<string, JSONNode> pair in assemblerModifiers) {
				assemblerPowerModifiers.Add(pair.Key, pair.Value.AsFloat);
			}
			JSONClass assemblerCostJson = objAssembler ["assembler_cost"].AsObject;
			assemblerCosts =new List<int[]>();
			foreach(KeyValuePair<string,JSONNode> pair in assemblerCostJson) {
				// Each row is [level, titanium, uranium, time] and rows keep JSON order; the list
				// is not sorted by level.
				int[] cost = new int[]{int.Parse(pair.Key),pair.Value.AsObject ["t"].AsInt,pair.Value.AsObject ["u"].AsInt,pair.Value.AsObject["time"].AsInt};
				assemblerCosts.Add(cost);
			}
			bonuses=new ObmelorDictionary<TitanClass,ObmelorDictionary<uint, TitanBonus>>();
			{
				ObmelorDictionary<uint, TitanBonus> data2=new ObmelorDictionary<uint, TitanBonus>();
				JSONClass bonusObj=objAssembler["ranged"].AsObject;
				foreach(KeyValuePair<string,JSONNode> pair in bonusObj) {
					TitanBonus bonus=new TitanBonus(pair.Value.AsObject);
					// Bonuses are keyed by combo value rather than JSON key, so a later bonus with
					// the same combo replaces an earlier one.
					data2[bonus.combo]=bonus;
				}
				bonuses[TitanClass.RANGED]=data2;
				JSONClass bonusObj2=objAssembler["tank"].AsObject;
				{
					ObmelorDictionary<uint, TitanBonus> data3=new ObmelorDictionary<uint, TitanBonus>();
					foreach(KeyValuePair<string,JSONNode> pair in bonusObj2) {
						TitanBonus bonus=new TitanBonus(pair.Value.AsObject);
						data3[bonus.combo]=bonus;
					}
					bonuses[TitanClass.TANK]=data3;
					JSONClass bonusObj3=objAssembler["support"].AsObject;
					{
						ObmelorDictionary<uint, TitanBonus> data4=new ObmelorDictionary<uint, TitanBonus>();
						foreach(KeyValuePair<string,JSONNode> pair in bonusObj3) {
							TitanBonus bonus=new TitanBonus(pair.Value.AsObject);
							data4[bonus.combo]=bonus;
						}
						bonuses[TitanClass.SUPPORT]=data4;
						JSONClass bonusObj4=objAssembler["healer"].AsObject;
						{
							ObmelorDictionary<uint, TitanBonus> data5=new ObmelorDictionary<uint, TitanBonus>();
							foreach(KeyValuePair<string,JSONNode> pair in bonusObj4) {
								TitanBonus bonus=new TitanBonus(pair.Value.AsObject);
								data5[bonus.combo]=bonus;
							}
							bonuses[TitanClass.HEALER]=data5;
						}		
					}
				}
			}
		}
	}


	/// <summary>
	/// Reads hangar.json into slot limits and repair costs. The same root then feeds
	/// LoadAssemblerData.
	/// </summary>
	public void LoadHangarBuildingData() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "hangar"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass levelSection = rootNode["level"].AsObject;
		hangarTeamLimits = new ObmelorDictionary<int, int>();
		foreach(KeyValuePair<string, JSONNode> pair in levelSection) {
			int v = pair.Value["slots"].AsInt;
			hangarTeamLimits[int.Parse(pair.Key)] = v;
		}
		repairCost=new ObmelorDictionary<int, RepairCost>();
		JSONClass tcostNode=rootNode["repair_cost"].AsObject;
		foreach(KeyValuePair<string, JSONNode> pair in tcostNode.AsObject) {
			// RepairCost receives its values in the order t_min, t_max, u_min, u_max, time.
			RepairCost cost = new RepairCost(pair.Value.AsObject["t_min"].AsInt, pair.Value.AsObject["t_max"].AsInt, pair.Value.AsObject["u_min"].AsInt, pair.Value.AsObject["u_max"].AsInt, pair.Value.AsObject["time"].AsInt);
			repairCost.Add(int.Parse(pair.Key), cost);
		}
		LoadAssemblerData(rootNode);
	}

	/// <summary>
	/// Reads extractors.json into production, max and min per level for the "t" and "u" extractors.
	/// </summary>
	public void LoadExtractorsBuildingData() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "extractors"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass titaniumBuilding = rootNode["t"].AsObject;
		JSONClass uraniumBuilding = rootNode["u"].AsObject;
		// now we fill the titanium and uranium building data

		extractorsBuildingsData = new ObmelorDictionary<string, ObmelorDictionary<int, ExtractorBuildingData>>();
		ObmelorDictionary<int, ExtractorBuildingData> tBuildForLevels = new ObmelorDictionary<int, ExtractorBuildingData>();
		foreach(KeyValuePair<string,JSONNode> pair in titaniumBuilding) {
			ExtractorBuildingData ex = new ExtractorBuildingData();
			ex.production = pair.Value["production"].AsInt;
			ex.max = pair.Value["max"].AsInt;
			ex.min = pair.Value["min"].AsInt;
			tBuildForLevels.Add(int.Parse(pair.Key), ex);
		}
		extractorsBuildingsData.Add("t", tBuildForLevels); 
		{
			ObmelorDictionary<int, ExtractorBuildingData> uBuildForLevels = new ObmelorDictionary<int, ExtractorBuildingData>();
			foreach(KeyValuePair<string,JSONNode> pair in uraniumBuilding) {
				ExtractorBuildingData ex = new ExtractorBuildingData();
				ex.production = pair.Value["production"].AsInt;
				ex.max = pair.Value["max"].AsInt;
				ex.min = pair.Value["min"].AsInt;
				uBuildForLevels.Add(int.Parse(pair.Key), ex);
			}
			extractorsBuildingsData.Add("u", uBuildForLevels);
		}
	}

	/// <summary>
	/// Builds three reward tables from the pve root, one per reward kind. Each entry holds
	/// resources, xp and a forge package list sorted ascending by package key.
	/// </summary>
	private void LoadMapRewards(JSONClass objDefenses) {
		JSONClass maps_new_rewards = objDefenses["map_new_rewards"].AsObject;
		JSONClass maps_complete_rewards = objDefenses["map_completed_rewards"].AsObject;
		JSONClass maps_replay_rewards = objDefenses["map_replay_rewards"].AsObject;
		mapRewardsData = new ObmelorDictionary<MapRewardsType, ObmelorDictionary<int, MapRewards>>();
		ObmelorDictionary<int, MapRewards> mapRewardsTimes = new ObmelorDictionary<int, MapRewards>();
		foreach(KeyValuePair<string, JSONNode> pair in maps_new_rewards) {
			MapRewards mapRewards = new MapRewards();
			mapRewards.t = pair.Value.AsObject["t"].AsInt;
			mapRewards.u = pair.Value.AsObject["u"].AsInt;
			mapRewards.xp = pair.Value.AsObject["xp"].AsInt;
			mapRewards.player_xp = pair.Value.AsObject["player_xp"].AsInt;
			mapRewards.forge_packages = new List<KeyValuePair<int, int>>();
			foreach(KeyValuePair<string, JSONNode> pack in pair.Value.AsObject["forge_packages"].AsObject) {
				mapRewards.forge_packages.Add(new KeyValuePair<int, int>(int.Parse(pack.Key), pack.Value.AsInt));
			}
			// Sorting makes the package order independent of JSON key order.
			mapRewards.forge_packages.Sort(SortRolls);
			mapRewardsTimes.Add(int.Parse(pair.Key), mapRewards);
		}
		mapRewardsData.Add(MapRewardsType.FIRST_TIME, mapRewardsTimes);
		{
			ObmelorDictionary<int, MapRewards> mapRewardsCompletedTimes = new ObmelorDictionary<int, MapRewards>();
			foreach(KeyValuePair<string, JSONNode> pair in maps_complete_rewards) {
				MapRewards mapRewards = new MapRewards();
				mapRewards.t = pair.Value.AsObject["t"].AsInt;
				mapRewards.u = pair.Value.AsObject["u"].AsInt;
				mapRewards.xp = pair.Value.AsObject["xp"].AsInt;
				mapRewards.player_xp = pair.Value.AsObject["player_xp"].AsInt;
				mapRewards.forge_packages = new List<KeyValuePair<int, int>>();
				foreach(KeyValuePair<string, JSONNode> pack in pair.Value.AsObject["forge_packages"].AsObject) {
					mapRewards.forge_packages.Add(new KeyValuePair<int, int>(int.Parse(pack.Key), pack.Value.AsInt));
				}
				mapRewards.forge_packages.Sort(SortRolls);
				mapRewardsCompletedTimes.Add(int.Parse(pair.Key), mapRewards);
			}
			mapRewardsData.Add(MapRewardsType.FOR_100_PERCENT, mapRewardsCompletedTimes);
			{
				ObmelorDictionary<int, MapRewards> mapRewardsPlusTimes = new ObmelorDictionary<int, MapRewards>();
				foreach(KeyValuePair<string, JSONNode> pair in maps_replay_rewards) {
					MapRewards mapRewards = new MapRewards();
					mapRewards.t = pair.Value.AsObject["t"].AsInt;
					mapRewards.u = pair.Value.AsObject["u"].AsInt;
					mapRewards.xp = pair.Value.AsObject["xp"].AsInt;
					mapRewards.player_xp = pair.Value.AsObject["player_xp"].AsInt;
					mapRewards.forge_packages = new List<KeyValuePair<int, int>>();
					foreach(KeyValuePair<string, JSONNode> pack in pair.Value.AsObject["forge_packages"].AsObject) {
						mapRewards.forge_packages.Add(new KeyValuePair<int, int>(int.Parse(pack.Key), pack.Value.AsInt));
					}
					mapRewards.forge_packages.Sort(SortRolls);
					mapRewardsPlusTimes.Add(int.Parse(pair.Key), mapRewards);
				}
				mapRewardsData.Add(MapRewardsType.ANY_OTHER, mapRewardsPlusTimes);
			}
		}
	}

	/// <summary>
	/// Parses pve.json in one pass: map rewards, defending titans, bosses, auto battle limits,
	/// defense descriptions and stats, per-map artifact data and the level generator data for
	/// normal and elite maps.
	/// </summary>
	public void LoadDefenseBuildingDataNewOrder() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "pve"));
		string jsonString=inputStream.ReadToEnd();

		inputStream.Close();
		JSONClass rootSpecificPve = JSON.Parse (jsonString).AsObject;
		LoadMapRewards(rootSpecificPve);
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass defensesJSON = rootSpecificPve["defenses"].AsObject;
		JSONClass constJSON = rootSpecificPve["const"].AsObject;
		JSONClass titansJSON = rootSpecificPve["titans"].AsObject;
		titansDefending = new ObmelorDictionary<int, JSONClass>();
		foreach(KeyValuePair<string, JSONNode> pair in titansJSON) {
			titansDefending.Add(int.Parse(pair.Key), pair.Value.AsObject);
		}
		{
			JSONClass boss_list = rootSpecificPve["bosses"].AsObject;
			bossesData = new ObmelorDictionary<int, JSONClass>();

			// bossesData

			foreach(KeyValuePair<string, JSONNode> pair in boss_list) {
				bossesData.Add(int.Parse(pair.Key), pair.Value.AsObject);
			}
			//autobattleData
			autoBattleData = new AutoBattleData();
			// Auto battle limits come from pve const, separate from the roll data loaded later
			// from autobattle.json.
			autoBattleData.maxPoints = constJSON["autobattle_max"].AsInt;
			autoBattleData.timeToNextPoint = constJSON["time2autobattle"].AsInt;
			autoBattleData.refillCost = constJSON["autobattle2c"].AsInt;
			autoBattleData.autoBattleMaxArtifacts = constJSON["artifacts_max"].AsInt;
			//cards variables
			cardsIntervalPerDay = constJSON["cards_interval_per_day"].AsInt;
			// These overwrite the 1f defaults with second_battle and second_battle_player_xp.
			CompletedColoniesResourcesMultiplier = constJSON["second_battle"].AsFloat;
			CompletedColoniesPlayerXPMultiplier = constJSON["second_battle_player_xp"].AsFloat;
			defensesDescritpionData = new ObmelorDictionary<string, DefensesDescriptionClass>();
			foreach(KeyValuePair<string,JSONNode> pair in defensesJSON.AsObject) {
				DefensesDescriptionClass ddc = new DefensesDescriptionClass();
				ddc.technicalName = pair.Key;
				// Name and description become text ids built from the defense key, for example
				// "tid_defense_name_<key>" and "tid_defense_<key>_description".
				ddc.name = "tid_defense_name_" + pair.Key;
				ddc.type = pair.Value.AsObject["type_des"].Value;
				ddc.description = string.Format("tid_defense_{0}_description",pair.Key);
				ddc.range = pair.Value.AsObject["range_des"].Value;
				ddc.damage = pair.Value.AsObject["damage_des"].Value;
				ddc.cadency = pair.Value.AsObject["cadency_des"].Value;
				ddc.armor = pair.Value.AsObject["armor_des"].Value;
				ddc.artifact = pair.Value.AsObject["artifact"].AsBool;
				defensesDescritpionData.Add(pair.Key, ddc);
			}


			JSONClass mapsJSON = rootSpecificPve["maps"].AsObject;
			JSONClass mapsEliteJSON = rootSpecificPve["maps_elite"].AsObject;
			List<JSONClass> levelsToReview = new List<JSONClass>();
			levelsToReview.Add(mapsJSON);
			levelsToReview.Add(mapsEliteJSON);

			// levelArtifacts
			levelArtifacts = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, JSONClass>>();
			// Index 0 takes maps and index 1 takes maps_elite, each cast to PVEMode. Each map's
			// whole object is stored, so reward_artifact can later be read from it.
			for(int levelTypeIndex = 0; levelTypeIndex < 2; levelTypeIndex++) {
				JSONClass usedMaps = levelsToReview[levelTypeIndex];
				levelArtifacts[(PVEMode)levelTypeIndex] = new ObmelorDictionary<int, JSONClass>();
				foreach(KeyValuePair<string, JSONNode> pair in usedMaps) {
					levelArtifacts[(PVEMode)levelTypeIndex].Add(int.Parse(pair.Key), pair.Value.AsObject);
				}
			}

			List<string> ownedDefenses = new List<string>();
			foreach(KeyValuePair<string, JSONNode> pairMaps in rootSpecificPve["defenses"].AsObject) {
				if(ownedDefenses.Contains(pairMaps.Key) == false) {
					ownedDefenses.Add(pairMaps.Key);
				}
			}
			// levelGeneratorData
			singleMap = new ObmelorDictionary<PVEMode, JSONClass>();
			// The raw map sections are also kept whole, keyed explicitly as NORMAL and ELITE.
			singleMap[PVEMode.NORMAL] = rootSpecificPve["maps"].AsObject;
			singleMap[PVEMode.ELITE] = rootSpecificPve["maps_elite"].AsObject;
			defensesStats = new ObmelorDictionary<string, DefenseStats>();
			{
				JSONClass generalDefsJSON = rootSpecificPve["defenses"].AsObject;
				// Each defense gets one DefenseStats. A field is set only when its JSON key is
				// present; otherwise the DefenseStats default remains.
				foreach(string genDef in generalDefsJSON.Keys) {
					DefenseStats stat = new DefenseStats();
					foreach(string defense in generalDefsJSON.Keys) {
						JSONClass defObject = generalDefsJSON[genDef].AsObject;
						if(defObject["armor_min"] != null) {
							stat.armor_min = defObject["armor_min"].AsFloat;
						}
						if(defObject["armor_max"] != null) {
							stat.armor_max = defObject["armor_max"].AsFloat;
						}
						if(defObject["armor_last"] != null) {
							stat.armor_last = defObject["armor_last"].AsFloat;
						}
						if(defObject["range"] != null) {
							stat.energyRange = defObject["range"].AsFloat;
						}
						if(defObject["cadency"] != null) {
							stat.cadency = defObject["cadency"].AsFloat;
						}
						if(defObject["dps_min"] != null) {
							stat.energyDPS_min = defObject["dps_min"].AsFloat;
						}
						if(defObject["dps_max"] != null) {
							stat.energyDPS_max = defObject["dps_max"].AsFloat;
						}
						if(defObject["dps_last"] != null) {
							stat.energyDPS_last = defObject["dps_last"].AsFloat;
						}
						if(defObject["parabola"] != null) {
							stat.canAttackThroughObstacles = defObject["parabola"].AsBool;
						}
						// A positive area value both enables the air bomb flag and sets its damage
						// area; zero keeps the area but leaves the flag false.
						if(defObject["area"] != null) {
							stat.canAttackWithAirBomb = defObject["area"].AsFloat > 0;
						}
						if(defObject["area"] != null) {
							stat.areaDamageOfAirBomb = defObject["area"].AsFloat;
						}
						// A missing shield is recorded as -1, unlike the other fields, which keep
						// their defaults.
						if(defObject["shield"] != null) {
							stat.shield = defObject["shield"].AsFloat;
						} else {
							stat.shield = -1;
						}
						if(defObject["bonus_min"] != null) {
							stat.bonus_min = defObject["bonus_min"].AsFloat;
						}
						if(defObject["bonus_max"] != null) {
							stat.bonus_max = defObject["bonus_max"].AsFloat;
						}
						if(defObject["bonus_last"] != null) {
							stat.bonus_last = defObject["bonus_last"].AsFloat;
						}
						if(defObject["level_max"] != null) {
							stat.max_level = defObject["level_max"].AsInt;
						}

					}
					defensesStats.Add(genDef, stat);
				}




				levelGeneratorData = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, LevelGeneratorData>>();
				JSONClass mapsJSONes = rootSpecificPve["maps"].AsObject;
				JSONClass mapsEliteJSONes = rootSpecificPve["maps_elite"].AsObject;
				List<JSONClass> levelsToReviewes = new List<JSONClass>();
				levelsToReviewes.Add(mapsJSONes);
				levelsToReviewes.Add(mapsEliteJSONes);
				objSectors = rootSpecificPve["sectors"].AsObject;
				minitutorialsLevels = new ObmelorDictionary<int, int>();
				sectorAmbience=new ObmelorDictionary<int, int>();
				// Builds LevelGeneratorData for every normal and elite map, keyed by mode and then
				// by map id parsed as int.
				for(int levelTypeIndex = 0; levelTypeIndex < 2; levelTypeIndex++) {
					JSONClass usedMaps = levelsToReviewes[levelTypeIndex];
					levelGeneratorData[(PVEMode)levelTypeIndex] = new ObmelorDictionary<int, LevelGeneratorData>();
					foreach(KeyValuePair<string, JSONNode> pair in usedMaps) {
						// Mini tutorial triggers are collected only from normal maps (index 0).
						if(levelTypeIndex ==0 && pair.Value["minitut"] != null) {
							minitutorialsLevels.Add(int.Parse(pair.Key), pair.Value["minitut"].AsInt);
						}
						string number = pair.Key;
						LevelGeneratorData levelGenerator = new LevelGeneratorData();
						levelGenerator.levelId = int.Parse(number);
						levelGenerator.levelCustomName=pair.Value["custom_name"].Value;
						levelGenerator.pveMapPosition = new Vector3(pair.Value["x"].AsFloat, pair.Value["y"].AsFloat, pair.Value["z"].AsFloat);
						levelGenerator.obstaclesType = pair.Value["obstacles"].AsInt;
						levelGenerator.direction = pair.Value["direction"].asUInt;
						levelGenerator.tacticalModeMoves = pair.Value["tactical_mode"].asUInt;
						levelGenerator.destroyAllMode=(pair.Value["destroy_all_mode"].asUInt==1);
						levelGenerator.sector = pair.Value["sector"].AsInt;
						// The sector number is used as a string key into the sectors section, and
						// that sector must exist there.
						levelGenerator.sectorName= objSectors[pair.Value["sector"].Value]["name"].Value;
						// NEW FOR TRAINING
						levelGenerator.ambient=pair.Value["ambient"].AsInt;
						levelGenerator.difficulty=pair.Value["difficulty"].AsInt;
						// Sector ambience is taken from the sectors section the first time a
						// sector appears; later maps of the same sector do not change it.
						if(!sectorAmbience.ContainsKey(pair.Value["sector"].AsInt)) {
							sectorAmbience.Add(pair.Value["sector"].AsInt,objSectors[pair.Value["sector"].Value]["ambient"].AsInt);
						}
						// NEW FOR BATTLES-TUTORIAL (all tutorial) parse specific tutorial unlockables
						JSONClass unlock = pair.Value.AsObject["unlock"].AsObject;
						if(unlock.ContainsKey("fuser")) {
							levelGenerator.fuserUnlock = unlock["fuser"].AsBool;
						}
						levelGenerator.levelsUnlock=new List<string>();
						if(unlock.ContainsKey("buildings")) {
							JSONArray buildsUnlocks = unlock["buildings"].AsArray;
							foreach(JSONNode s in buildsUnlocks) {
								levelGenerator.levelsUnlock.Add(s.Value);
							}
						}
						if(unlock.ContainsKey("classes")) {
							JSONArray classes = unlock["classes"].AsArray;
							foreach(JSONNode s in classes) {
								levelGenerator.classUnlock.Add(s.Value);
							}
						}
						levelGenerator.forgeSelectedUnlock=unlock["forgeSelected"].AsBool;
						// end

						// getting the pilot chances
						foreach(KeyValuePair<string,JSONNode> pairPilots in pair.Value.AsObject["reward_cards_chances"].AsObject) {
							levelGenerator.pilotsCardsChances.Add(pairPilots.Key, pairPilots.Value.AsFloat);
						}



						// setting combats and related settings
						levelGenerator.maxTitans = pair.Value.AsObject["titan_max"].AsInt;
						levelGenerator.doorArmor = pair.Value.AsObject["door"].AsInt;
						// setting enemies dmg modifier and armor modifier
						levelGenerator.dpsMultiplier = pair.Value.AsObject["dps_mult"].AsFloat;
						levelGenerator.armorMultiplier = pair.Value.AsObject["armor_mult"].AsFloat;
						levelGenerator.time = pair.Value.AsObject["time"].AsFloat;
						levelGenerator.titaniumReward = pair.Value.AsObject["reward_t"].AsInt;
						levelGenerator.uraniumReward = pair.Value.AsObject["reward_u"].AsInt;
						levelGenerator.pieces = pair.Value.AsObject["pieces"].AsInt;
						levelGenerator.forgeLevel = pair.Value.AsObject["forge"].AsInt;
						levelGenerator.uraniumCost = pair.Value.AsObject["u"].AsInt;
						levelGenerator.titaniumCost = pair.Value.AsObject["t"].AsInt;
						levelGenerator.artifactChances = pair.Value.AsObject["reward_artifact"].AsObject;
						levelGenerator.xp = pair.Value.AsObject["xp"].AsInt;
						levelGenerator.playerXp = pair.Value.AsObject["player_xp"].AsInt;
						levelGenerator.autobattleXP = pair.Value.AsObject["autobattle_xp"].AsInt;
						levelGenerator.bossId = pair.Value.AsObject["boss"].AsInt;

						// The first reward_pieces entry becomes pieceReward. With two or more
						// entries, the rest go into a new array in piecesRewards; with one entry
						// or none, piecesRewards stays null.
						JSONArray pieces_rewards = pair.Value.AsObject["reward_pieces"].AsArray;
						levelGenerator.pieceReward = pieces_rewards.Count > 0 ? pieces_rewards[0].AsObject : null;
						JSONArray pieces_rewards_len = null;
						if(pieces_rewards != null && pieces_rewards.Count > 1) {

							pieces_rewards_len = new JSONArray();
							foreach(var item in pieces_rewards) {
								if(item.AsObject == levelGenerator.pieceReward) {
									continue;
								}
								pieces_rewards_len.Add(item);
							}
						}
						levelGenerator.piecesRewards = pieces_rewards_len;

						// Class names other than the four listed are skipped, so allowedClasses
						// can be shorter than the JSON array.
						JSONArray jsarray = pair.Value.AsObject["classes"].AsArray;
						levelGenerator.allowedClasses = new List<TitanClass>();
						foreach(JSONNode text in jsarray) {
							if(text.Value == "tank") {
								levelGenerator.allowedClasses.Add(TitanClass.TANK);
							} else if(text.Value == "ranged") {
								levelGenerator.allowedClasses.Add(TitanClass.RANGED);
							} else if(text.Value == "support") {
								levelGenerator.allowedClasses.Add(TitanClass.SUPPORT);
							} else if(text.Value == "healer") {
								levelGenerator.allowedClasses.Add(TitanClass.HEALER);
							}
						}
						levelGeneratorData[(PVEMode)levelTypeIndex].Add(int.Parse(number), levelGenerator);
					}
				}

			}
		}
	}

	/// <summary>
	/// Reads academy.json: academy levels, pilots, skills, skill point settings, medal caps, pilot
	/// modifiers and the medal maximum.
	/// </summary>
	public void LoadAcademyData() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "academy"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass academyJSON=rootNode["academy"].AsObject;
		// now we parse the sections related to academy game and academy user data
		// the academy data section
		academyData=new ObmelorDictionary<int, AcademyData>(); 
		foreach(KeyValuePair<string,JSONNode> pair in academyJSON) {
			AcademyData ad = new AcademyData(pair.Value.AsObject["pilot_level_max"].AsInt, pair.Value.AsObject["points"].AsInt);
			academyData[int.Parse(pair.Key)] = ad;
		}
		JSONClass pilotsJSON=rootNode["pilots"].AsObject;
		pilots=new ObmelorDictionary<string, PilotData>();
		foreach(KeyValuePair<string, JSONNode> pair in pilotsJSON) {
			PilotData newPilot = new PilotData(pair.Key, pair.Value.AsObject);
			pilots[pair.Key] = newPilot;
		}
		JSONClass skillsJSON=rootNode["skills"].AsObject;
		skills=new ObmelorDictionary<string, SkillsParams>();
		foreach(KeyValuePair<string, JSONNode> pair in skillsJSON) {
			SkillsParams newSkill = new SkillsParams(pair.Value.AsObject);
			skills[pair.Key] = newSkill;
		}
		// the academy user data section
		JSONClass pointsJSON=rootNode["skillpoints"].AsObject;
		// point_max is passed as both the first and the last argument of SkillPointsData.
		skillPointsData=new SkillPointsData(pointsJSON["point_max"].AsInt, pointsJSON["time2point"].AsInt, pointsJSON["point2c"].AsInt, pointsJSON["point_max"].AsInt);

		JSONClass mpl = rootNode["medals"].AsObject;
		maxLevelPerMedal = new ObmelorDictionary<int,int>();
		foreach(KeyValuePair<string, JSONNode> p in mpl) {
			maxLevelPerMedal.Add(int.Parse(p.Key) ,p.Value.AsInt);
		}
		pilotModifierData = new PilotModifierData(rootNode["modifiers"].AsObject);
		maxMedals = rootNode["const"].AsObject["medal_max"].AsInt;

	}

	/// <summary>
	/// Delegates to the pilot's own data. The pilot name must be a key of pilots; the default level
	/// of 99 is passed through unchanged.
	/// </summary>
	public List<string> GetSkillsForPilot(string pilot, int level = 99) {
		return pilots[pilot].GetSkillsForPilot(pilot, level);
	}

	/// <summary>
	/// Looks up the unlock level of a skill through the named pilot's data.
	/// </summary>
	public int GetSkillUnlockLevel(string pilot, string skill) {
		return pilots[pilot].GetLevelUnlock(skill);
	}


	/// <summary>
	/// Keeps the whole fuser.json root as objFuse without reading any field.
	/// </summary>
	private void LoadFussionData() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "fuser"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		objFuse = JSON.Parse(jsonString).AsObject;
	}

	/// <summary>
	/// Only the globals object inside globals.json is kept.
	/// </summary>
	private void LoadGlobals() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "globals"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		globals = rootNode["globals"].AsObject;
	}

	/// <summary>
	/// Reads pvp.json: scout and clone settings, environments 1 to 9, start, end and ranking
	/// tables, ranking bounds, and every reward section found by key prefix.
	/// </summary>
	private void LoadPVPData() {
		// INITIALIZATION: there we will read about the needed pvp data we would need
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "pvp"));
		string jsonString= inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass globalsNode=rootNode["globals"].AsObject;
		// scout_max is passed as both the first and the last argument of ScoutsPointData.
		scoutsPointData=new ScoutsPointData(globalsNode["scout_max"].AsInt, globalsNode["time2scout"].AsInt, globalsNode["scout2c"].AsInt, globalsNode["scout_max"].AsInt);
		// The clone values are boxed into an object array in a fixed order: damage, armor, pilot
		// level.
		damageAndArmorAndPilotLevelTitanCloneMultipiers=new System.Object[]{globalsNode["clone_dmg_multiplier"].AsFloat, globalsNode["clone_armor_multiplier"].AsFloat, globalsNode["clone_pilot_level"].AsInt};
		
		// environments
		pvpEnviro = new ObmelorDictionary<int, int>();
		JSONClass envNode = rootNode["enviro"].AsObject;
		// Exactly the keys "1" to "9" are read; other environment keys are ignored.
		for(int i = 1; i <= 9; i++) {
			pvpEnviro.Add(i, envNode[i.ToString()].AsInt);
		}
		JSONClass startNode=rootNode["start"].AsObject;
		pvpStartData=new ObmelorDictionary<int, PVPStartData>();
		foreach(KeyValuePair<string, JSONNode> pair in startNode) {
			PVPStartData newStart = new PVPStartData(pair.Value.AsObject["titan_max"].AsInt, pair.Value.AsObject["time"].AsInt, pair.Value.AsObject["xp"].AsInt);
			pvpStartData[int.Parse(pair.Key)] = newStart;
		}
		JSONClass endNode=rootNode["end"].AsObject;
		pvpEndData=new ObmelorDictionary<int, PVPEndData>();
		foreach(KeyValuePair<string, JSONNode> pair in endNode) {
			PVPEndData newEnd = new PVPEndData(pair.Value.AsObject["t"].AsFloat, pair.Value.AsObject["u"].AsFloat, pair.Value.AsObject["artifacts"].AsInt, pair.Value.AsObject["pieces"].AsInt);
			pvpEndData[int.Parse(pair.Key)] = newEnd;
		}
		JSONClass rankingNode =rootNode["ranking"].AsObject;
		pvpTrophies=new ObmelorDictionary<int, TrophiesData>();
		foreach(KeyValuePair<string, JSONNode> pair in rankingNode) {
			TrophiesData newTrophy = new TrophiesData(pair.Value.AsObject["win"].AsInt, pair.Value.AsObject["lose"].AsInt);
			pvpTrophies[int.Parse(pair.Key)] = newTrophy;
		}
		rankingWinMax=globalsNode["ranking_win_max"].AsInt;
		rankingWinMin=globalsNode["ranking_win_min"].AsInt;
		rankingLoseMax=globalsNode["ranking_lose_max"].AsInt;
		rankingLoseMin=globalsNode["ranking_lose_min"].AsInt;
		pvpRewards = new ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>>();
		// Every root key that starts with "rewards" becomes a reward table under that full key, so
		// new reward sections are picked up without code changes.
		foreach(KeyValuePair<string, JSONNode> pair in rootNode) {
			if(pair.Key.StartsWith("rewards")) {
				ObmelorDictionary<string, JSONClass> tmp = new ObmelorDictionary<string, JSONClass>();
				foreach(KeyValuePair<string, JSONNode> subItem in pair.Value.AsObject) {
					tmp[subItem.Key] = subItem.Value.AsObject;
				}
				pvpRewards[pair.Key] = tmp;
			}
		}
		pvpRewardsAlliances = new ObmelorDictionary<string, ObmelorDictionary<string, JSONClass>>();
		foreach(KeyValuePair<string, JSONNode> pair in rootNode) {
			if(pair.Key.StartsWith("alliance_rewards")) {
				ObmelorDictionary<string, JSONClass> tmp = new ObmelorDictionary<string, JSONClass>();
				foreach(KeyValuePair<string, JSONNode> subItem in pair.Value.AsObject) {
					tmp[subItem.Key] = subItem.Value.AsObject;
				}
				pvpRewardsAlliances[pair.Key] = tmp;
			}
		}
	}
	#endregion
	/**
	 * Returns a bulding data regarding the type of building requested
     */
	public BuildingData GetBuildingByType(BuildingType type) {
		// Returns the BuildingData built in LoadBuildings for the type, or null for any type
		// without a case.
		switch(type) {
			case BuildingType.HANGAR:
				return _hangar;
			case BuildingType.DEFENSE:
				return _defense;
			case BuildingType.EXTRACTOR_T:
				return _extractorTitianum;
			case BuildingType.EXTRACTOR_U:
				return _extractorUranium;
			case BuildingType.ACADEMY:
				return _academy;
			case BuildingType.MAIN_BASE:
				return _mainBase;
			case BuildingType.ALLIANCE:
				return _alliances;
			default:
				return null;
		}
	}

	/********************/
	#region DATA ADQUISITION PER TYPE AND VALUES
	/********************/
	/// <summary>
	/// If null, the global does not exist
	/// </summary>
	public JSONNode GetGlobal(GLOBAL g) {
		// Returns null both before LoadGlobals has run and for a missing key. Only the missing-key
		// case logs errors, so callers that chain .AsArray or .Value must handle null.
		if(globals == null) {
			return null;
		}
		if(globals.AsObject.ContainsKey(g.ToString())) {
			return globals[g.ToString()];
		} else {
			Debug.LogError(string.Format("{0} global not found", g.ToString()));
			Debug.LogError(globals[g.ToString()]);
			return null;
		}
	}

	/// <summary>
	/// Returns the pilots of the given class
	/// </summary>
	public List<PilotData> GetPilotsByClass(TitanClass tc) {
		// Linear scan over all pilots, returning those whose titanClass matches, in the order
		// pilots.Values yields them; with no match the list is empty.
		List<PilotData> plts = new List<PilotData>();
		foreach(PilotData plt in pilots.Values) {
			if(plt.titanClass == tc) {
				plts.Add(plt);
			}
		}
		return plts;
	}

	

	/// <summary>
	/// Prices a duration in seconds tier by tier. Each tier charges its price per hour for the
	/// hours between the previous hour mark and its own. With tiers [(1,10),(4,5)], 7200 s costs
	/// ceil(10×1) + ceil(5×(2−1)) = 15. A time of zero or less costs 0.
	/// </summary>
	public int GetSpeedupCost(int time) {
		int totalPrice = 0;
		if(time > 0) {
			int previous = 0;
			int timeRemaining = time;
			foreach(KeyValuePair<int, int> elem in speedupCost) {
				int numHoursRelativeToLastPrice = elem.Key;
				// timeRemaining is the time left after this tier's hour mark. At or below zero,
				// the time ends inside this tier.
				timeRemaining = time - (numHoursRelativeToLastPrice * 3600);
				if(timeRemaining > 0) {
					totalPrice += Mathf.CeilToInt(elem.Value * (numHoursRelativeToLastPrice - previous));
					previous = numHoursRelativeToLastPrice;
				} else {
					// A partial tier is charged by fractional hours: 5400 s in tier (4,5) after
					// previous mark 1 costs ceil(5×0.5) = 3.
					totalPrice += Mathf.CeilToInt(elem.Value * (float)((float)time / 3600.0 - previous));
					break;
				}
			}
			// Time beyond the last hour mark is charged at the last tier's price. With the tiers
			// above, 18000 s costs 10 + 15 + ceil(5×(5−4)) = 30.
			if(timeRemaining > 0) {
				totalPrice += Mathf.CeilToInt(speedupCost[speedupCost.Count - 1].Value * (float)((float)time / 3600.0 - previous));

			}
		}
		return totalPrice;
	}


	#endregion

	/// <summary>
	/// Writes each bundled initial titan image to persistentDataPath as &lt;asset name&gt;.png.
	/// Existing files are never overwritten, so images already on disk are kept.
	/// </summary>
	public void CopyInitialTitansPhotos() {
		foreach(TextAsset asset in SharedImagesManagerEx.Instance.initialTitanImages) {
			string filePath = Application.persistentDataPath + "/" + asset.name + ".png";
			if(File.Exists(filePath) == false) {

				File.WriteAllBytes(filePath, asset.bytes);
			}
		}
	}

	/// <summary>
	/// Returns the name it is given, unchanged.
	/// </summary>
	public string GetNewName(string oldName) {
		return oldName;
	}

	/// <summary>
	/// Reads defense.json: general stats and per-level stats for each defense, evolution data for
	/// evo_1 to evo_numEvos, and the defense building levels.
	/// </summary>
	private void LoadDefensesesBuilding() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "defense"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		defensesData = new ObmelorDictionary<string, DefenseData>();
		specificDefensesData = new ObmelorDictionary<string, ObmelorDictionary<int, DefenseDataSpecific>>();
		JSONClass generalDefenses = rootNode["defenses"].AsObject;
		foreach(KeyValuePair<string,JSONNode> pair in generalDefenses) {
			// This local shadows the field of the same name, which is why the field is written
			// through this.defensesData.
			JSONClass defensesData = pair.Value.AsObject;
			DefenseData dd = new DefenseData();
			dd.levelMax = defensesData["level_max"].AsInt;
			dd.armorMin = defensesData["armor_min"].AsFloat;
			dd.armorMax = defensesData["armor_max"].AsFloat;
			dd.armorLast = defensesData["armor_last"].AsFloat;
			dd.dpsMin = defensesData["dps_min"].AsFloat;
			dd.dpsMax = defensesData["dps_max"].AsFloat;
			dd.dpsLast = defensesData["dps_last"].AsFloat;
			dd.bonusMin = defensesData["bonus_min"].AsFloat;
			dd.bonusMax = defensesData["bonus_max"].AsFloat;
			dd.bonusLast = defensesData["bonus_last"].AsFloat;
			dd.range = defensesData["range"].AsFloat;
			dd.cadency = defensesData["cadency"].AsFloat;
			dd.defenseType = defensesData["type"].Value;
			dd.prefab = defensesData["prefab"].Value;
			dd.scale = defensesData["scale"].AsInt;
			this.defensesData[pair.Key] = dd;
			ObmelorDictionary<int, DefenseDataSpecific> levelData = new ObmelorDictionary<int, DefenseDataSpecific>();
			// Per-level stats for a defense come from the root section named after that defense,
			// keyed by level.
			foreach(KeyValuePair<string, JSONNode> levelPair in rootNode[pair.Key].AsObject) {
				DefenseDataSpecific ddSpecific = new DefenseDataSpecific();
				ddSpecific.armor = levelPair.Value.AsObject["armor"].AsFloat;
				ddSpecific.dps = levelPair.Value.AsObject["dps"].AsFloat;
				ddSpecific.bonus = levelPair.Value.AsObject["bonus"].AsFloat;
				levelData.Add(int.Parse(levelPair.Key),ddSpecific);
			}
			specificDefensesData.Add(pair.Key, levelData);
		}
		JSONClass constNode = rootNode["const"].AsObject;
		numEvos=constNode ["evos_num"].AsInt;
		defensesPointsToUnlock=constNode ["unlock_min"].AsInt;
		resetPointsCredits=constNode ["reset_points_credits"].AsInt;
		defensesEvos=new ObmelorDictionary<int, ObmelorDictionary<string, DefenseEvoData>>(); 
		// numEvos must be read first because it bounds this loop. Each evo section maps turret
		// names to their evolution data.
		for(int i=1; i<=numEvos;i++) {// now we gotta read the defenses evos data JSONNode
			JSONClass evoNode = rootNode["evo_"+i].AsObject;
			ObmelorDictionary<string, DefenseEvoData> turrets=new ObmelorDictionary<string, DefenseEvoData>();
			foreach(KeyValuePair<string, JSONNode> pair in evoNode) {
				JSONClass turretEvoData=pair.Value.AsObject;
				DefenseEvoData ded = new DefenseEvoData();
				ded.evo = i;
				ded.pointsMax = turretEvoData["points_max"].AsInt;
				ded.armor = turretEvoData["armor"].AsFloat;
				ded.dps = turretEvoData["dps"].AsFloat;
				ded.bonus = turretEvoData["bonus"].AsFloat;
				ded.range = turretEvoData["range"].AsFloat;
				ded.title = turretEvoData["tid_title"].Value;
				ded.description = turretEvoData["tid_description"].Value;
				ded.turret=pair.Key;
				turrets[pair.Key]=ded;
			}
			defensesEvos.Add(i, turrets);
		}
		// Building levels carry slots, turret limits, door armor, titan cap and a count for each
		// of the ten turret types, with absent counts read as 0.
		JSONClass constNode2 = rootNode["levels"].AsObject;
		defenseBuildingData = new ObmelorDictionary<int, DefenseBuildingData>();
		foreach(KeyValuePair<string,JSONNode> pair in constNode2) {
			JSONClass actualDefense = pair.Value.AsObject;
			DefenseBuildingData dNew = new DefenseBuildingData();
			dNew.points = actualDefense["points"].AsInt;
			JSONArray slotsJson= actualDefense["slots"].AsArray;
			dNew.slots = new int[slotsJson.Count];
			for(int i = 0; i < slotsJson.Count; i++) {
				dNew.slots[i] = slotsJson[i].AsInt;
			}
			dNew.slot_turrets = actualDefense["slot_turrets"].AsInt;
			dNew.doorArmor = actualDefense["door"].AsInt;
			dNew.max_turrets = actualDefense["max_turrets"].AsInt;
			dNew.maxTitans=actualDefense["titans"].AsInt;
			ObmelorDictionary<string, int> turretInfo = new ObmelorDictionary<string, int>();
			turretInfo["canon"] = actualDefense["canon"].AsInt;
			turretInfo["dps"] = actualDefense["dps"].AsInt;
			turretInfo["ghost"] = actualDefense["ghost"].AsInt;
			turretInfo["laser"] = actualDefense["laser"].AsInt;
			turretInfo["mine"] = actualDefense["mine"].AsInt;
			turretInfo["missile"] = actualDefense["missile"].AsInt;
			turretInfo["mortar"] = actualDefense["mortar"].AsInt;
			turretInfo["shield"] = actualDefense["shield"].AsInt;
			turretInfo["tesla"] = actualDefense["tesla"].AsInt;
			turretInfo["wall"] = actualDefense["wall"].AsInt;
			
			dNew.turrets=turretInfo;
			defenseBuildingData[int.Parse(pair.Key)] = dNew;
		}
		
	}


	/// <summary>
	/// Reads the collections section of forge.json into titanTypes and titanTypesPlain, converting
	/// class, category, attack type and modification strings through Utils.
	/// </summary>
	private void LoadCollections() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "forge"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass collectionsJSON= rootNode["collections"].AsObject;
		titanTypes = new ObmelorDictionary<int, TitanCollectionData>();
		titanTypesPlain = new List<TitanCollectionData>();
		foreach(KeyValuePair<string,JSONNode> pair in collectionsJSON) {
			TitanClass tClass = Utils.GetClassByString(pair.Value.AsObject["class"]);
			TitanCategory tCat = Utils.GetCategoryByString(pair.Value.AsObject["cat"]);
			AttackType attType = Utils.GetAttackTypeByString(pair.Value.AsObject["attack"]);
			TitanPartModification tMod = Utils.GetModificationByString(pair.Value.AsObject["mod"]);
			bool isActive = pair.Value.AsObject["active"].AsBool;
			TitanCollectionData data= new TitanCollectionData(int.Parse(pair.Key),tClass, tCat, attType, tMod, isActive);
			titanTypes[int.Parse(pair.Key)] = data;
			titanTypesPlain.Add(data);
		}



	}

	/// <summary>
	/// Reads notifications.json into an id-to-int table.
	/// </summary>
	private void LoadNotifications() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "notifications"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		// now we have the jsonString let's put the root again here is what we have done
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass notificationNode= rootNode["notifications"].AsObject;
		reminderNotifications = new ObmelorDictionary<int, int>();
		foreach(KeyValuePair<string,JSONNode> pair in notificationNode) {

			reminderNotifications.Add(int.Parse(pair.Key), pair.Value.AsInt);
		}

	}

	/// <summary>
	/// Reads defense_models.json; each model entry is parsed by TurretModelData.
	/// </summary>
	private void LoadTurretsModels() {

		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "defense_models"));
		string jsonString=inputStream.ReadToEnd();
		inputStream.Close();
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass tmodelsNode = rootNode["models"].AsObject;
		turretModels = new ObmelorDictionary<string, TurretModelData>();

		foreach(KeyValuePair<string,JSONNode> kp in tmodelsNode) {
			TurretModelData tmd = new TurretModelData(kp.Value.AsObject);
			turretModels.Add(kp.Key, tmd);
		}

	}

	/// <summary>
	/// Reads black_market.json. It builds the "rookie" shop from the const and shop sections, then
	/// stores the pieces, resources, pilot cards and artifacts sections as raw JSON.
	/// </summary>
	private void LoadMarketData() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "black_market"));
		string jsonString = inputStream.ReadToEnd();
		inputStream.Close();
		JSONClass rootNode = JSON.Parse(jsonString).AsObject;
		// markets data
		marketData = new ObmelorDictionary<MarketShopType, MarketShop>();
		JSONClass constsNode = rootNode["const"].AsObject;
		JSONClass shopNode = rootNode["shop"].AsObject;
		MarketShopType st = MarketShop.GetMarketShopTypeByName("rookie");
		MarketShop newShop = new MarketShop(st, constsNode, shopNode);
		marketData[st] = newShop;
		marketPieces = new ObmelorDictionary<string, JSONClass>();
		marketResources = new ObmelorDictionary<string, JSONClass>();
		marketPilotCards = new ObmelorDictionary<string, JSONClass>();
		marketArtifacts = new ObmelorDictionary<string, JSONClass>();
		JSONClass piecesNode = rootNode["pieces"].AsObject;
		foreach(KeyValuePair<string,JSONNode> kp in piecesNode) {
			marketPieces[kp.Key] = kp.Value.AsObject;
		}
		JSONClass resourcesNode = rootNode["resources"].AsObject;
		foreach(KeyValuePair<string,JSONNode> sp in resourcesNode) {
			marketResources[sp.Key] = sp.Value.AsObject;
		}
		JSONClass pilotCardsNode = rootNode["pilot_cards"].AsObject;
		foreach(KeyValuePair<string,JSONNode> sp in pilotCardsNode) {
			marketPilotCards[sp.Key] = sp.Value.AsObject;
		}
		JSONClass artifactsNode = rootNode["artifacts"].AsObject;
		foreach(KeyValuePair<string,JSONNode> sp in artifactsNode) {
			marketArtifacts[sp.Key] = sp.Value.AsObject;
		}
	}

	/// <summary>
	/// Each entry of the boxes section is combined with its own box_&lt;id&gt; section to build one
	/// TimeBoxData.
	/// </summary>
	void LoadTimeBoxes() {
		StreamReader inputStream = new StreamReader(string.Format("{0}/{1}.json",Application.persistentDataPath, "time_box"));
		string jsonString=inputStream.ReadToEnd();

		inputStream.Close();
		JSONClass rootNode = JSON.Parse (jsonString).AsObject;
		JSONClass boxesNode = rootNode["boxes"].AsObject;
		timeBoxes = new ObmelorDictionary<int, TimeBoxData>();
		foreach(KeyValuePair<string,JSONNode> kp in boxesNode) {
			TimeBoxData tmd = new TimeBoxData(int.Parse(kp.Key), kp.Value.AsObject, rootNode["box_"+kp.Key].AsObject);
			timeBoxes[int.Parse(kp.Key)] = tmd;
		}
	}


	/// <summary>
	/// This methods returns the level a turret belongs to, if the turret is not found in the game conf files, @-1 will be returned
	/// </summary>
	/// <returns>The turret unlock level.</returns>
	/// <param name="turret">Turret.</param>
	public int GetTurretUnlockLevel(string turret) {
		// Returns the key of the first entry, in enumeration order, whose count for the turret is
		// positive. With no such level the result is -1.
		foreach(KeyValuePair<int, DefenseBuildingData> pair in defenseBuildingData) {
			if(pair.Value.turrets[turret] > 0) {
				return pair.Key;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the trophy in f(x) of yours and your rival trophies
	/// </summary>
	/// <returns>The trophies.</returns>
	/// <param name="myTrophies">My trophies.</param>
	/// <param name="hisTrophies">His trophies.</param>
	public TrophiesData GetTrophies(int myTrophies, int hisTrophies) {
		// diff is positive when the player has more trophies than the rival. Keys are tried from
		// the largest down, and the first key not above diff wins.
		int diff = myTrophies - hisTrophies;
		List<int> keys = new List<int>();
		foreach(int key in pvpTrophies.Keys) {
			keys.Add(key);
		}
		keys.Sort();
		keys.Reverse();
		int i = 0;
		foreach(int key in keys) {
			// The smallest key is returned even when diff is below it. With keys {100, 0, -100},
			// diff 50 gives key 0 and diff -500 gives key -100; an empty table gives null.
			if(i == keys.Count - 1) {
				return pvpTrophies[key];
			}
			if(diff >= key) {
				return pvpTrophies[key];
			}
			i++;
		}
		return null;
	}

	/// <summary>
	/// Builds a 27-cell table laid out as 9 rows by 3 category columns, where cell (k-1)*3+i is row
	/// k, column i. Row 2, column 1 is index 4.
	/// </summary>
	public string[] GetFusionRankTable() {
		string[] toReturn = new string[27];
		for(int i = 0; i < 3; i++) {
			JSONClass localData = objFuse["fusion"].AsObject[((TitanCategory)i).ToString().ToLower()].AsObject;
			int k = 0;
			for(k = 1; k < 1; ++k) {
				toReturn[((k-1) * 3) + i] = "---";
			}
			for(k = 1; k < 1; ++k) {
				toReturn[((k-1) * 3) + i] = LocalizationManager.Instance.GetText("tid_info_rank", 1);
			}
			for(k = 1; k < 1; ++k) {
				toReturn[((k-1) * 3) + i] = LocalizationManager.Instance.GetText("tid_info_rank", 2);
			}
			for(k = 1; k < 1; ++k) {
				toReturn[((k-1) * 3) + i] = LocalizationManager.Instance.GetText("tid_info_rank", 3);
			}
			// Fills rows 1 to 9 of column i with the rank 4 text.
			for(k = 1; k <= 9; ++k) {
				toReturn[((k-1) * 3) + i] = LocalizationManager.Instance.GetText("tid_info_rank", 4);
			}
		}
		return toReturn;
	}

	/// <summary>
	/// Lists, comma-separated, the turrets with a positive count at defense level i that had a
	/// count of 0 at level i−1. At level 1 every turret with a positive count is new.
	/// </summary>
	public string GetNewTurrets(int i) {
		List<string> list = new List<string>();
		ObmelorDictionary<string, int> olders = i != 1 ? defenseBuildingData[i - 1].turrets : null;
		ObmelorDictionary<string, int> news = defenseBuildingData[i].turrets;
		foreach(KeyValuePair<string, int> p in news) {
			if(p.Value > 0) {
				// Indexing olders by the same key works because every level is built with the same
				// ten turret keys.
				if(olders == null || (olders != null && olders[p.Key] == 0)) {
					list.Add(p.Key);
				}
			}
		}
		return string.Join(",", list.ToArray());
	}

	public string GetDoorModel(int levelType) {
		return string.Empty;
	}

	/// <summary>
	/// Chooses a model variant from a stat, selected by the model's reference: armor, dmg or bonus.
	/// Any other reference leaves the value at 0.
	/// </summary>
	public string GetPVEModelSuffix(string defense, int level, int levelType) {
		string referenceTo = turretModels[defense].reference;
		List<int> evolutions = turretModels[defense].values;
		int evolve = 0;
		if(referenceTo == "armor") {
			evolve = Mathf.RoundToInt(defensesStats[defense].GetArmor(level, levelType));
		} else if(referenceTo == "dmg") {
			evolve = Mathf.RoundToInt(defensesStats[defense].GetDPS(level, levelType));
		} else if(referenceTo == "bonus") {
			evolve = Mathf.RoundToInt(defensesStats[defense].GetBonus(level, levelType));
		}
		int evoVal = 0;
		// Counts leading thresholds met: with values [0, 100, 200] and stat 150, the count is 2
		// and the result is "_Ev1"; a count below 2 returns an empty suffix.
		foreach(int evoNeeded in evolutions) {
			if(evolve < evoNeeded) {
				break;
			}
			evoVal++;
		}
		if(evoVal < 2) {
			return string.Empty;
		}
		return "_Ev" + (evoVal - 1);
	}


	/// <summary>
	/// Lists normal map ids whose reward_artifact object has a key equal to the artifact's rarity
	/// name in lower case.
	/// </summary>
	public List<int> GetLevelsContainingArtifact(Artifact artifact) {
		List<int> levels = new List<int>();
		foreach(KeyValuePair<int, JSONClass> pair in levelArtifacts[PVEMode.NORMAL]) {
			JSONClass obj = pair.Value["reward_artifact"].AsObject;
			int index = levelGeneratorData[PVEMode.NORMAL][pair.Key].sector;
			if(levels.Contains(pair.Key)) {
				continue;
			}
			if(obj.ContainsKey(artifact.rarity.ToString().ToLower())) {
				levels.Add(pair.Key);
			}
		}
		return levels;
	}

    /// <summary>
    /// Returns the first positive value in the pilot's cardsToUnlock, or -1 if none is positive.
    /// The pilot name must be a key of pilots.
    /// </summary>
    public int GetCardsToUnlock(string pilot) {
        PilotData pData = pilots[pilot];
        foreach(int i in pData.cardsToUnlock){
            if(i>0) {
                return i;
            }
        }
	    return -1;
    }

    /// <summary>
    /// Returns every normal level whose pilot card chances list the given pilot.
    /// </summary>
    public List<LevelGeneratorData> GetLevelsContainingCards(string pilot) {
		List<LevelGeneratorData> levels = new List<LevelGeneratorData>();

		foreach (LevelGeneratorData data in levelGeneratorData[PVEMode.NORMAL].Values) {

			if (data.pilotsCardsChances.ContainsKey(pilot)) {
				levels.Add(data);
			}
		}
		return levels;
	}

	/// <summary>
	/// Counts the normal levels whose sector equals the argument; elite levels are not counted.
	/// </summary>
	public int GetNumLevelsForSector(int level) {
		int max = 0;
		foreach(LevelGeneratorData data in levelGeneratorData[PVEMode.NORMAL].Values) {
			if(data.sector == level) {
				max++;
			}
		}
		return max;
	}

	/// <summary>
	/// Finds the collection matching class, category and modification. AttackType.NONE matches any
	/// attack type, and with no match the result is null.
	/// </summary>
	public TitanCollectionData GetTitanCollectionData(TitanClass titanClass, TitanCategory titanCategory, AttackType attackType, TitanPartModification partModification) {
		foreach(TitanCollectionData data in titanTypes.Values) {

			if(data.titanClass == titanClass && data.category == titanCategory) {
				if(attackType == AttackType.NONE || data.attackType == attackType) {
					if(data.modification == partModification) {
						return data;
					}
				}
			}

		}
		return null;
	}

	/// <summary>
	/// Returns the first roll entry whose diff is at least the given value, or the last entry when
	/// none is.
	/// </summary>
	public AutoBattleRollData GetRollData(float diff) {
		AutoBattleRollData foundData = null;
		foreach(AutoBattleRollData rData in newAutoBattleData.rollData) {
			if(diff <= rData.diff) {
				foundData = rData;
				break;
			}
		}
		if(foundData == null) {
			foundData = newAutoBattleData.rollData[newAutoBattleData.rollData.Count - 1];
		}
		return foundData;
	}

	/// <summary>
	/// Returns the first box whose window contains the current timestamp, with both ends excluded,
	/// or null if none does.
	/// </summary>
	public TimeBoxData GetCurrentTimeBox() {
		foreach(TimeBoxData boxd in timeBoxes.Values) {
			int time = Utils.GetTimestamp();
			if(boxd.startTS < time && (boxd.startTS + boxd.duration) > time) {
				return boxd;
			}
		}
		return null;
	}
	#endregion
}
