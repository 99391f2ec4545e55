/*
 * Holds the local player's whole game state and moves it between JSON and memory. That state
 * covers resources, titans and their parts, pilots, buildings, PvE and PvP progress, offers,
 * collections, artifacts and battle results. ParseUserData fills the fields from a state object;
 * Init takes that object from the server connection or from a JSON file in the persistent data
 * path, and SaveData later writes the state back to PlayerPrefs as JSON after a short delay. The
 * remaining methods read and change that state: spending and granting resources, assembling and
 * disassembling titans, applying PvP losses, computing defense stats and level progress, and
 * telling other managers through commands, analytics and UI refreshes. The buildings, speedUps,
 * collected, goals and several lists stay null until parsing has run, so Init or SetInitState must
 * come before almost any other call.
 */
using SimpleJSON;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Player
{
    #region compatibility fields
    /// <summary>
    /// Backing store for titanium; code in this class reaches it through the private titanium
    /// property.
    /// </summary>
    private int __t;
    /// <summary>
    /// Private, so other classes read the value through GetTitanium and change it only through the
    /// resource methods below.
    /// </summary>
    private int titanium
    {
        get
        {
            return __t;
        }
        set
        {
            __t = value;
        }
    }

    private int uranium;
    private int credits;

    /// <summary>
    /// The setter clamps at zero, so adding -25 to 10 trophies leaves 0 rather than -15; this
    /// includes the trophy change applied in ProcessAttack.
    /// </summary>
    public int trophies
    {
        get
        {
            return _trophies;
        }
        set
        {
            _trophies = System.Math.Max(0, value);
        }
    }
    private int _trophies;
    #endregion compatibility fields

    public const int CHECKPOINT_USED = -777;
    /// <summary>
    /// Every assignment, including the one made while parsing, is echoed to the Unity log.
    /// </summary>
    public int checkPoint
    {
        get
        {
            return _checkPoint;
        }
        set
        {
            _checkPoint = value;
            Debug.Log("Checkpoint value: " + _checkPoint);
        }
    }
    private int _checkPoint;
    /// <summary>
    /// Loaded from unlocked.autobattle in ParseUserData.
    /// </summary>
    public bool autoBattleUnlocked;
    /// <summary>
    /// Rebuilt on each parse, either from funnels.tutorials or from the tutorialConsts defaults;
    /// AddCards looks up lowercased ContextTutorials names in it.
    /// </summary>
    public List<string> contextTutorials;

    /// <summary>
    /// Written to userData.UID by SaveDataWait; nothing in this class assigns it after its
    /// initializer.
    /// </summary>
    private string UID = string.Empty;

    /// <summary>
    /// Speed-up type (1 to the configured count) mapped to how many of that type the player holds;
    /// ParseUserData creates it and seeds every type with zero.
    /// </summary>
    public ObmelorDictionary<int, int> speedUps;

    /// <summary>
    /// Keyed by part uid; the numeric uids are what GetNextPieceID scans to mint new ids.
    /// </summary>
    private ObmelorDictionary<string, PlayerTitanPart> titanParts = new ObmelorDictionary<string, PlayerTitanPart>();
    /// <summary>
    /// Keyed by titan uid; AddTitanPart uses the collection id of the part's titan type as the key,
    /// and GetCurrentOffer looks LAST_PART offers up by the same key.
    /// </summary>
    public ObmelorDictionary<string, Titan> titans = new ObmelorDictionary<string, Titan>();
    /// <summary>
    /// Fixed-length slot list sized in ParseUserData from GLOBAL.SELECTABLE_TITANS, where a null
    /// entry is an empty slot. SelectTitan and DissambleTitan overwrite entries instead of removing
    /// them so slot indexes stay stable.
    /// </summary>
    public List<Titan> selectedTitans = new List<Titan>();

    public JSONClass allianceInfo;
    /// <summary>
    /// This name, icon and alliance id come from the "player" section on parse and are written back
    /// there on save.
    /// </summary>
    public string playerAllianceName;
    public int playerAllianceIcon;
    public int playerAllianceId;

    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    public string allianceName;
    public int allianceId;
    public FlagAlliance allianceFlag;

    /// <summary>
    /// Offer type mapped to offer key (titan type id, level, or spending type) and the timestamp
    /// the offer started; created lazily by LoadOffers.
    /// </summary>
    public ObmelorDictionary<OfferTypes, ObmelorDictionary<string, int>> offers;

    public int xp;
    /// <summary>
    /// Level as reported in the parsed state; it is not saved, and the Level property computes its
    /// own value from xp.
    /// </summary>
    public int levelServerSide;
    /// <summary>
    /// Server-side power from the "player" section, separate from the totalPower property that sums
    /// completed titans.
    /// </summary>
    public int totalTitanPower;

    /// <summary>
    /// Timestamp from which auto-battle points accrue, one per configured interval; 0 is treated as
    /// a full bar by AutoBattleUsed, and RefillAutoBattle sets it back to 0.
    /// </summary>
    public int autoBattleTs;
    /// <summary>
    /// Each collection type maps collected ids to a dummy 0; only the keys matter, and they are
    /// saved as plain arrays.
    /// </summary>
    public ObmelorDictionary<CollectionsTypes, ObmelorDictionary<string, int>> collected;
    /// <summary>
    /// Keyed "attacker_defender_salt"; saved separately from the main state under the battleResults
    /// preference.
    /// </summary>
    public ObmelorDictionary<string, PVPResultData> battleResults;
    public List<string> tournamentsAwarded;

    public List<TitanClass> allowedClasses;
    public ObmelorDictionary<int, PlayerTimeBoxData> timeBoxes;

    /// <summary>
    /// Per mode, level id mapped to a stored value; a key being present is what SectorComplete,
    /// CanPlayLevel and the sector helpers treat as a completed level.
    /// </summary>
    public ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>> availablePveMaps =
        new ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>>();
    /// <summary>
    /// Keyed by lowercased rarity name in AddArtifact and RemoveFromPVP, holding the count owned.
    /// </summary>
    public ObmelorDictionary<string, int> artifacts = new ObmelorDictionary<string, int>();

    /// <summary>
    /// Initialised here and not cleared by ParseUserData, so parsed pilots are added to whatever
    /// entries already exist.
    /// </summary>
    public ObmelorDictionary<string, PlayerPilot> pilots = new ObmelorDictionary<string, PlayerPilot>();

    public List<string> availablePilots;

    public ForgeBuilding forge;
    private HangarBuilding hangar;
    private BattleBuilding battle;
    private DefenseBuilding defense;
    private RadarBuilding radar;
    private ExtractorTitaniumBuilding extractorTitanium;
    private ExtractorUraniumBuilding extractorUranium;
    private AcademyBuilding academy;
    private MainBaseBuilding mainBase;
    private AlliancesBuilding alliances;

    /// <summary>
    /// Raw offers JSON taken from the connection; LoadOffers sets it together with offersLoaded so
    /// GetCurrentOffer loads only once.
    /// </summary>
    private JSONClass offersData;
    private bool offersLoaded;

    /// <summary>
    /// Timestamp of the last reset of ruinsGivenCardToday; CheckDeleteProgressDaily compares its
    /// interval window with the current one.
    /// </summary>
    public int lastCleanedPilotCard;
    /// <summary>
    /// Ids of ruins that already granted a pilot card in the current interval window.
    /// </summary>
    public List<int> ruinsGivenCardToday;

    /// <summary>
    /// Building key from buildings.up mapped to its pending upgrade data, rebuilt on every parse.
    /// </summary>
    public ObmelorDictionary<string, UpgradeInfo> upgradeInfo;

    /// <summary>
    /// AddTitanPart appends a collection id or part uid here whenever a new part changes a titan,
    /// skipping ids already listed.
    /// </summary>
    public List<int> modifiedCollections = new List<int>();
    public List<string> modifiedTitanParts = new List<string>();
    /// <summary>
    /// Overwritten from unlocked.fuser when the parsed state has an "unlocked" section.
    /// </summary>
    public bool canFuse = true;
    /// <summary>
    /// Filled during parsing from locked.titans_defense, keeping only uids present in titans, and
    /// saved back under the same key.
    /// </summary>
    public List<string> titansDefenders = new List<string>();
    /// <summary>
    /// Saved to locked.titans_alliance; parsing marks defenderAlliance on the titans instead of
    /// filling this list.
    /// </summary>
    public List<string> titansDefendersAlliance = new List<string>();
	
	public PlayerGoals goals;
	
	/// <summary>
	/// The last serialized state string that SaveDataWait also stored in PlayerPrefs.
	/// </summary>
	public string dataModified = string.Empty;

    public List<string> pvpRewards = new List<string>();

    /// <summary>
    /// Walks the playerXp table in its enumeration order, which must ascend by level, and returns
    /// the first level whose xp threshold is above xp plus value. With thresholds 1:100, 2:250,
    /// 3:500, xp 90 and value 50, the total 140 is not below 100 but is below 250, so the result is
    /// 2. Levels at or above playerXpMax return playerXpMax.
    /// </summary>
    public int GetLevelWithhAddValue( int value )
    {		
        foreach( KeyValuePair<int, PlayerLevel> data in GameDataManager.Instance.playerXp)
        {
            if( xp + value < data.Value.xp )
            {
                if( data.Key >= GameDataManager.Instance.playerXpMax )
                {
                    return GameDataManager.Instance.playerXpMax;
                }
                else
                {
                    return data.Key;
                }
            }
        }
		
		// Reached when the total is at or above every threshold, or when the table is empty; the
		// result is then 1, not the maximum.
		return 1;
    }

    /// <summary>
    /// Same lookup as GetLevelWithhAddValue without an added value, but every read also stores the
    /// result under the "player_level" preference, so each access writes PlayerPrefs.
    /// </summary>
    public int Level
    {
        get {
            foreach( KeyValuePair<int, PlayerLevel> data in GameDataManager.Instance.playerXp)
            {
                if( xp < data.Value.xp )
                {
                    if( data.Key >= GameDataManager.Instance.playerXpMax )
                    {
                        PlayerPrefs.SetInt("player_level", GameDataManager.Instance.playerXpMax );
                        return GameDataManager.Instance.playerXpMax;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("player_level", data.Key );	
                        return data.Key;
                    }
                }
            }
            PlayerPrefs.SetInt("player_level", 1 );
            return 1;
        }
    }

    /// <summary>
    /// Returns the xp at which the level reached with value starts, taken as the threshold of the
    /// level below. With the table above, a level of 2 gives playerXp[1].xp, which is 100, while
    /// level 1 gives 0. The level lookup runs twice.
    /// </summary>
    public int GetPreviousLevelXPWithAddValue( int value )
    {
        if( GetLevelWithhAddValue( value ) == 1 )
        {
            return 0;
        }
        else
        {
            return GameDataManager.Instance.playerXp[GetLevelWithhAddValue( value ) - 1].xp;
        }
    }

    /// <summary>
    /// Same as GetPreviousLevelXPWithAddValue(0) but through Level, which reads the xp table and
    /// writes the level preference on each of its two reads.
    /// </summary>
    public int PreviousLevelXP
    {
        get {
            if( Level == 1 )
            {
                return 0;
            }
            else
            {
                return GameDataManager.Instance.playerXp[Level - 1].xp;
            }
        }
    }

    /// <summary>
    /// Builds a new dictionary on each read holding only titans whose collected flag is set; adding
    /// or removing entries in the result does not change titans, though the Titan objects are
    /// shared.
    /// </summary>
    public ObmelorDictionary<string,Titan> completedTitans
    {
        get {
            ObmelorDictionary<string,Titan> dicCollected = new ObmelorDictionary<string,Titan>();
            foreach(Titan t in titans.Values)
            {
                if( t.collected )
                {
                    dicCollected.Add(t.uid, t);
                }
            }
            return dicCollected;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so changes made by callers change the player's state.
    /// </summary>
    public ObmelorDictionary<string,PlayerTitanPart> GetTitanParts()
    {
        return titanParts;
    }

    public void RemoveTitanPart(string id)
    {
        titanParts.Remove(id);
    }

    /// <summary>
    /// Clears the pilot's link to the titan before removing it. Unlike DissambleTitan, it leaves
    /// the titan's parts attached, leaves selectedTitans untouched and does not save.
    /// </summary>
    public void RemoveTitan(string id)
    {
        Titan titan = titans[id];
        if(titan.pilot != null)
        {
            titan.pilot.titan = null;
        }
        titans.Remove(id);
    }

    /// <summary>
    /// Live view of the defense building's turret dictionary; the defense helpers below read and
    /// change it in place.
    /// </summary>
    public ObmelorDictionary<string, PlayerDefenseInfo> defenses
    {
        get {
            return defense.defenses;
        }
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
    /// Loads init_state.json from the persistent data path and parses it directly, skipping the
    /// server state and the tutorial check in Init. A missing file makes StreamReader throw.
    /// </summary>
    public void SetInitState()
    {
        string path = string.Format("{0}/{1}.json", Application.persistentDataPath, "init_state");
        StreamReader inp = new StreamReader(path);
        string data = inp.ReadToEnd();
        inp.Close();
        ParseUserData(SimpleJSON.JSON.Parse(data).AsObject);
    }
    /// <summary>
    /// When TestTutorial returns false the server state in objData["state"] is used. Otherwise
    /// CreateDefaultUser is called, and since TestTutorial was true it reads tutorial.json.
    /// </summary>
    public void Init()
    {	
        if( !TutorialManager.instance.TestTutorial() )
        {
            ParseUserData( ConnectionManager.Instance.objData["state"].AsObject );
        }
        else
        {
            string defaultUser = CreateDefaultUser();
            JSONClass data = JSON.Parse( defaultUser ).AsObject;
            Debug.Log( "Init state: " + defaultUser );
            ParseUserData( data );
        }		
    }

    /// <summary>
    /// Deletes only the stored preferences for user data, user id, state version and tutorial
    /// progress; an existing Player instance keeps its in-memory state.
    /// </summary>
    public static void ResetUser()
    {
        PlayerPrefs.DeleteKey( "userData" );
        PlayerPrefs.DeleteKey( "userId");
        PlayerPrefs.DeleteKey("player_state_version");
        PlayerPrefs.DeleteKey( "tutorialPassed");
    }

    /// <summary>
    /// Reads the whole JSON text of either init_state.json or tutorial.json from the persistent
    /// data path, depending on TestTutorial.
    /// </summary>
    string CreateDefaultUser()
    {
        string path = string.Empty;

        if( !TutorialManager.instance.TestTutorial() )
        {
            path = string.Format("{0}/{1}.json", Application.persistentDataPath, "init_state");

        }
        else
        {
            Debug.Log( "Init state for tutorial" );
            path =  string.Format("{0}/{1}.json", Application.persistentDataPath, "tutorial");
        }		

        StreamReader inp = new StreamReader(path);
        string data = inp.ReadToEnd();
        inp.Close();
        return data;
    }

    /// <summary>
    /// The three alliance-war values live on the alliances building, so they are only usable after
    /// ParseUserData has created it.
    /// </summary>
    public int allianceWarAttacks
    {
        set {
            alliances.allianceWarAttacks = value;
        }
        get {
            return alliances.allianceWarAttacks;
        }
    }

    public int allianceWarDefends
    {
        set {
            alliances.allianceWarDefends = value;
        }
        get {
            return alliances.allianceWarDefends;
        }
    }

    public int allianceWarActionsTS
    {
        set {
            alliances.allianceWarActionsTS = value;
        }
        get {
            return alliances.allianceWarActionsTS;
        }
    }

    /// <summary>
    /// Returns the old level when the added xp raises the level and no mini tutorial is active, so
    /// a nonzero result means "show the level-up popup". During a mini tutorial it stores the new
    /// level and the number of levels gained for later and returns 0; going from level 3 to 5
    /// stores {5, 2}.
    /// </summary>
    public int AddXP(int aXp, System.Action callback )
    {
        int oldTotalLvl = Level;
        xp = xp + aXp;
        if( oldTotalLvl < Level ) // new Total Level is biger
        {
			if( TutorialManager.instance.activeMiniTutorial != 0 )
            {
                // Have to wait to show level window after tutorial.
                TutorialManager.instance.playerLevelXpAfterTutorials = new int[]{Level, Level - oldTotalLvl};
                return 0;          
            }
            else
            {
                Debug.Log( "Show level up popup with rewards" );
                return oldTotalLvl;
            }
        }
        return 0;
    }

    /// <summary>
    /// The type must be one of the keys seeded in ParseUserData; the count is not capped.
    /// </summary>
    public void AddSpeedUp(int type,int number)
    {
		speedUps[type] = speedUps[type] + number;
    }

    /// <summary>
    /// Consumes one speed-up of the type and returns true, or returns false and changes nothing
    /// when none are held.
    /// </summary>
    public bool UseSpeedUp(int type)
    {
        if( !HasSpeedUp( type ) )
        {
            return false;
        }
        else
        {
			speedUps[type] = speedUps[type] - 1;
            return true;
        }
    }

    public bool HasSpeedUp(int type)
    {
        return speedUps[type] > 0 ? true : false;
    }

    /// <summary>
    /// All three collection types must exist in collected, which ParseUserData guarantees.
    /// </summary>
    public int GetNumberCollections()
    {
        return collected[CollectionsTypes.BASIC].Count + collected[CollectionsTypes.HYBRID].Count + collected[CollectionsTypes.SECRET].Count;
    }

    /// <summary>
    /// Returns the active offer that expires soonest, or null when none is active. An offer expires
    /// at its stored start time plus the configured "time" of its config entry, and it is active
    /// while that is after now. With starts 1000 and 1200, times 600 and 300 and now 1400, the
    /// expiries are 1600 and 1500, so the second is chosen. The result array holds the offer type,
    /// its config JSON, its start time, the titan type id (or null), and the category name or
    /// config index.
    /// </summary>
    public object[] GetCurrentOffer()
    {
        object [] ret = null;
        int minTime = int.MaxValue;

        int ts = Utils.GetTimestamp();

        // The first call loads offers from the connection; later calls reuse the parsed dictionary
        // even if the connection data has changed since.
        if( !offersLoaded )
        {
            LoadOffers();
        }

        if( offers != null )
        {
            foreach( KeyValuePair<OfferTypes, ObmelorDictionary<string, int>> dOffers in offers)
            {
                foreach( KeyValuePair<string, int> tOffers in dOffers.Value)
                {
                    switch( dOffers.Key )
                    {
                        case OfferTypes.TITAN_COMPLETED:
                            // For titan offers the key is the titan type id as a string, and the
                            // lowercased category name selects the config entry.
                            TitanCollectionData tcTitanCompleted = GameDataManager.Instance.titanTypes[int.Parse(tOffers.Key)];
                            int timeTitanCompleted = tOffers.Value + GameDataManager.Instance.offers[OfferTypes.TITAN_COMPLETED][tcTitanCompleted.category.ToString().ToLower()]["time"].AsInt;
                            if( timeTitanCompleted > ts && timeTitanCompleted < minTime)
                            {
                                minTime = timeTitanCompleted;
                                ret = new object[]{OfferTypes.TITAN_COMPLETED, GameDataManager.Instance.offers[OfferTypes.TITAN_COMPLETED][tcTitanCompleted.category.ToString().ToLower()], tOffers.Value, int.Parse(tOffers.Key), tcTitanCompleted.category.ToString().ToLower()};
                            }
                            break;
                        case OfferTypes.LAST_PART:
                            TitanCollectionData tcLastPart = GameDataManager.Instance.titanTypes[int.Parse(tOffers.Key)];
                            int timeLastPart = tOffers.Value + GameDataManager.Instance.offers[OfferTypes.LAST_PART][tcLastPart.category.ToString().ToLower()]["time"].AsInt;
                            // A last-part offer counts only while the titan stored under that type
                            // id is still missing a piece; the titan must exist in titans for this
                            // lookup.
                            if( !titans[tOffers.Key].HasAllPieces() && timeLastPart > ts && timeLastPart < minTime)
                            {
                                minTime = timeLastPart;
                                ret = new object[]{OfferTypes.LAST_PART, GameDataManager.Instance.offers[OfferTypes.LAST_PART][tcLastPart.category.ToString().ToLower()], tOffers.Value, int.Parse(tOffers.Key), tcLastPart.category.ToString().ToLower()};
                            }
                            break;
                        case OfferTypes.PLAYER_LEVEL_UP:
                            // We search for the offer index
                            string playerLevelIdx = string.Empty;
                            // Level-up offers are stored by level, so the config entry whose
                            // "level" field matches the key is searched for to get its index.
                            foreach(KeyValuePair<string, JSONClass> playerLevel in GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP])
                            {
                                if( playerLevel.Value["level"].Value == tOffers.Key )
                                {
                                    playerLevelIdx = playerLevel.Key;
                                    break;
                                }
                            }

                            int timePlayerLevel = tOffers.Value + GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP][playerLevelIdx]["time"].AsInt;
                            if( timePlayerLevel > ts && timePlayerLevel < minTime)
                            {
                                minTime = timePlayerLevel;
                                ret = new object[]{OfferTypes.PLAYER_LEVEL_UP, GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP][playerLevelIdx], tOffers.Value, null, playerLevelIdx};
                            }
                            break;
                        case OfferTypes.DOLLARS_SPENT:
                            // We search for the offer index
                            string dollarsSpentIdx = string.Empty;
                            // Spending offers are stored by spending type, matched against each
                            // config entry's "type" field.
                            foreach(KeyValuePair<string, JSONClass> dollarSpent in GameDataManager.Instance.offers[OfferTypes.DOLLARS_SPENT])
                            {
                                if( dollarSpent.Value["type"].Value == tOffers.Key )
                                {
                                    dollarsSpentIdx = dollarSpent.Key;
                                    break;
                                }
                            }
                            int timeDollarSpent = tOffers.Value + GameDataManager.Instance.offers[OfferTypes.DOLLARS_SPENT][dollarsSpentIdx]["time"].AsInt;

                            if( timeDollarSpent > ts && timeDollarSpent < minTime)
                            {
                                minTime = timeDollarSpent;
                                ret = new object[]{OfferTypes.DOLLARS_SPENT, GameDataManager.Instance.offers[OfferTypes.DOLLARS_SPENT][dollarsSpentIdx], tOffers.Value, null, dollarsSpentIdx};
                            }
                            break;
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Sets the loaded flag and creates all four empty maps before parsing, so offers is never null
    /// afterwards and a failed load is not retried. Any exception while parsing, such as a missing
    /// section or a value that is not an integer, is caught and logged, leaving whatever was added
    /// before it. The main menu bars are refreshed afterwards when the menu exists.
    /// </summary>
    public void LoadOffers()
    {
        offersLoaded = true;
        offersData = ConnectionManager.Instance.offers;
        
        offers = new ObmelorDictionary<OfferTypes, ObmelorDictionary<string,int>>();
        offers[OfferTypes.TITAN_COMPLETED] = new ObmelorDictionary<string, int>();
        offers[OfferTypes.LAST_PART] = new ObmelorDictionary<string, int>();
        offers[OfferTypes.PLAYER_LEVEL_UP] = new ObmelorDictionary<string, int>();
        offers[OfferTypes.DOLLARS_SPENT] = new ObmelorDictionary<string, int>();

        try
        {
            // Server section names are mapped to OfferTypes; unknown names are ignored, and each
            // value is a start timestamp sent as a string.
            foreach(KeyValuePair<string, JSONNode> offer in offersData["offers"].AsObject)
            {
                if( offer.Key == "titan_last_part" )
                {
                    foreach(KeyValuePair<string, JSONNode> tOffer in offer.Value.AsObject)
                    {
                        offers[OfferTypes.LAST_PART].Add( tOffer.Key , int.Parse( tOffer.Value.Value ) );
                    }
                }
                else if( offer.Key == "titan_completed" )
                {
                    foreach(KeyValuePair<string, JSONNode> tOffer in offer.Value.AsObject)
                    {
                        offers[OfferTypes.TITAN_COMPLETED].Add( tOffer.Key , int.Parse( tOffer.Value.Value ) );
                    }
                }
                else if( offer.Key == "player_levelup" )
                {
                    foreach(KeyValuePair<string, JSONNode> tOffer in offer.Value.AsObject)
                    {
                        offers[OfferTypes.PLAYER_LEVEL_UP].Add( tOffer.Key , int.Parse( tOffer.Value.Value ) );
                    }
                }
                else if( offer.Key == "dollars_spent" )
                {
                    foreach(KeyValuePair<string, JSONNode> tOffer in offer.Value.AsObject)
                    {
                        offers[OfferTypes.DOLLARS_SPENT].Add( tOffer.Key , int.Parse( tOffer.Value.Value ) );
                    }
                }
            }	
        }
        catch
        {
            Debug.Log( "Weird 2" );
        }

        if(MainMenuController.Instance != null)
        {
            MainMenuController.Instance.RefreshBars();
        }


    }

    /// <summary>
    /// Replaces the in-memory state with the contents of a full state object. The order matters:
    /// parts and titans come first, buildings next, then part-to-titan links, PvE maps, collections
    /// and classes. CheckCompletedLevels needs buildings, maps and classes to exist, and titan
    /// stats are calculated only after all of that.
    /// </summary>
    void ParseUserData (JSONClass obj)
    {
        Debug.Log(obj);
        JSONClass dataBuildings = obj["buildings"].AsObject;
        JSONClass dataResources = obj["resources"].AsObject;
        JSONClass dataPieces = obj["pieces"].AsObject;
        JSONClass dataTitans = obj["titans"].AsObject;
        JSONClass dataArtifacts = obj["artifacts"].AsObject;
        JSONClass dataPilots = obj["pilots"].AsObject;
        JSONClass dataUp = dataBuildings["up"].AsObject;
        JSONClass dataGoals = obj["goals"].AsObject;

        JSONClass dataUserData = obj["userData"].AsObject;
        JSONClass dataPlayer = obj["player"].AsObject;
        JSONClass dataItems = obj["items"].AsObject;
        
        
        
        contextTutorials = new List<string>();

        // With a funnels section, the checkpoint comes from it, falling back to the configured
        // last checkpoint; without one, both the checkpoint and the context tutorials come from
        // tutorialConsts.
        if( obj.ContainsKey( "funnels" ) )
        {


            JSONClass dataFunnels = obj["funnels"].AsObject;
            // Parse checkpoint
            if( !dataFunnels.ContainsKey("checkpoint") )
            {
                checkPoint = GameDataManager.Instance.tutorialConsts["last_checkpoint"].AsInt;
            }
            else
            {
                checkPoint = dataFunnels["checkpoint"].AsInt;
            }


            // Parse Tutorials
            foreach(JSONNode tut in dataFunnels["tutorials"].AsArray)
            {
                contextTutorials.Add( tut.Value );
            }
        }
        else
        {
            checkPoint = GameDataManager.Instance.tutorialConsts["last_checkpoint"].AsInt;
            foreach(JSONNode tut in GameDataManager.Instance.tutorialConsts["context_tutorials"].AsArray)
            {
                contextTutorials.Add( tut.Value );
            }
        }

        // initialize speed ups;
        JSONClass dataSpeedUps = dataItems["speedups"].AsObject;
        // Every configured speed-up type starts at zero so HasSpeedUp works for types the server
        // omitted; server counts then overwrite those entries.
        speedUps = new ObmelorDictionary<int, int>();

        for( int i = 1; i <= GameDataManager.Instance.speedUps.Count; i++)
        {
            speedUps.Add( i, 0 );
        }


        foreach(KeyValuePair<string, JSONNode> data in dataSpeedUps)
        {
            speedUps[int.Parse(data.Key)] = data.Value.AsInt;
        }


        // The "player" section supplies the alliance name, icon and id shown for this player, plus
        // power, trophies, xp and server level.
        playerAllianceName = dataPlayer["name"].Value;
        playerAllianceIcon = dataPlayer["icon"].AsInt;
        playerAllianceId = dataPlayer["alliance"].AsInt;
        totalTitanPower = dataPlayer["power"].AsInt;
        trophies = dataPlayer["trophies"].AsInt;
        xp = dataPlayer["xp"].AsInt;
        levelServerSide = dataPlayer["level"].AsInt;

        // Resources are stored under the short keys t, u and c, the same keys SaveDataWait writes.
        titanium = dataResources["t"].AsInt;
        uranium = dataResources["u"].AsInt;
        credits = dataResources["c"].AsInt;
        titanParts = new ObmelorDictionary<string, PlayerTitanPart>();

        // Parts are created before titans but linked to them only later through SetTitan, once
        // titans and buildings exist.
        if( dataPieces != null )
        {
            foreach(KeyValuePair<string, JSONNode> d in dataPieces)
            {
                JSONClass dpieceData = d.Value.AsObject;
                PlayerTitanPart ptp = new PlayerTitanPart(d.Key, dpieceData);
                titanParts.Add(ptp.uid, ptp);
            }
        }
        // Pre-fills the slot list with nulls so SelectTitan can assign any index below the
        // configured count.
        selectedTitans = new List<Titan>();
        for( int i = 0; i < GameDataManager.Instance.GetGlobal(GLOBAL.SELECTABLE_TITANS).AsInt; i++ )
        {
            selectedTitans.Add( null );
        }
        titans = new ObmelorDictionary<string,Titan>();
        if( dataTitans != null )
        {
            foreach(KeyValuePair<string, JSONNode> d in dataTitans)
            {
                JSONClass dTitanData = d.Value.AsObject;
                Titan t= new Titan(d.Key, dTitanData);
                titans.Add(t.uid, t);
            }
        }
        // Forge, hangar and battle are built from their sections without a presence check; the
        // other buildings fall back to level 1 with no data when their section is missing.
        forge = new ForgeBuilding(dataBuildings["forge"].AsObject);
        hangar = new HangarBuilding(BuildingType.HANGAR, dataBuildings["hangar"].AsObject["level"].AsInt, dataBuildings["hangar"].AsObject, false);
        battle = new BattleBuilding(BuildingType.BATTLE, dataBuildings["battle"].AsObject["level"].AsInt, dataBuildings["battle"].AsObject);

        JSONClass dataMaps;
        // Accepts the map data under either "map" or "maps"; SaveDataWait writes "maps".
        if(obj.ContainsKey("map")) {
            dataMaps = obj["map"].AsObject;
        }else {
            dataMaps = obj["maps"].AsObject;
        }


        JSONClass dataDefense = null;
        JSONClass dataPvp = dataMaps["pvp"].AsObject;

        // The defense building also receives the PvP start timestamp, which is written back into
        // the parsed pvp object further down.
        if(dataBuildings["defense"] != null)
        {
            defense = new DefenseBuilding(BuildingType.DEFENSE, dataBuildings["defense"].AsObject["level"].AsInt, dataBuildings["defense"].AsObject, dataPvp["start"].AsInt);
            dataDefense = dataBuildings["defense"].AsObject["defenses"].AsObject;
        }
        else
        {
            defense = new DefenseBuilding(BuildingType.DEFENSE, 1, null, 0);
        }

        if(dataBuildings["radar"] != null)
        {
            radar = new RadarBuilding(BuildingType.RADAR, dataBuildings["radar"].AsObject["level"].AsInt, dataBuildings["radar"].AsObject);
        }
        else
        {
            radar = new RadarBuilding(BuildingType.RADAR, 1, null);
        }

        if(dataBuildings["extractor_t"] != null)
        {
            extractorTitanium = new ExtractorTitaniumBuilding(BuildingType.EXTRACTOR_T, dataBuildings["extractor_t"].AsObject["level"].AsInt, dataBuildings["extractor_t"].AsObject);
        }
        else
        {
            extractorTitanium = new ExtractorTitaniumBuilding(BuildingType.EXTRACTOR_T, 1, null);
        }

        if(dataBuildings["extractor_u"] != null)
        {
            extractorUranium = new ExtractorUraniumBuilding(BuildingType.EXTRACTOR_U, dataBuildings["extractor_u"].AsObject["level"].AsInt, dataBuildings["extractor_u"].AsObject);
        }
        else
        {
            extractorUranium = new ExtractorUraniumBuilding(BuildingType.EXTRACTOR_U, 1, null);
        }

        if(dataBuildings["academy"] != null)
        {
            academy = new AcademyBuilding(BuildingType.ACADEMY, dataBuildings["academy"].AsObject["level"].AsInt, dataBuildings["academy"].AsObject);
        }
        else
        {
            academy = new AcademyBuilding(BuildingType.ACADEMY, 1, null);
        }

        if(dataBuildings["main_base"] != null)
        {
            mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, dataBuildings["main_base"].AsObject["level"].AsInt, dataBuildings["main_base"].AsObject);
        }
        else
        {
            mainBase = new MainBaseBuilding(BuildingType.MAIN_BASE, 1, null);
        }

        // The alliance building alone defaults to level 0 when absent; level 0 is what
        // OpenBuilding and CheckCompletedLevels treat as not yet opened.
        if(dataBuildings.ContainsKey("alliance"))
        {
            alliances = new AlliancesBuilding(BuildingType.ALLIANCE, dataBuildings["alliance"].AsObject["level"].AsInt, dataBuildings["alliance"].AsObject);
        }
        else
        {
            alliances = new AlliancesBuilding(BuildingType.ALLIANCE, 0, null);
        }

        // Linking parts to titans needs both dictionaries filled.
        foreach(PlayerTitanPart ptp in titanParts.Values)
        {
            ptp.SetTitan();
        }

        JSONClass dataPvE = dataMaps["pve"].AsObject;
        JSONClass dataPvEElite = dataMaps["pve_elite"].AsObject;
        // Both modes get fresh dictionaries so later lookups by mode never miss, even when the pve
        // data has no progress.
        availablePveMaps[PVEMode.NORMAL] = new ObmelorDictionary<int, int>();
        availablePveMaps[PVEMode.ELITE] = new ObmelorDictionary<int, int>();

        lastCleanedPilotCard = 0;
        ruinsGivenCardToday = new List<int>();
        if (dataPvE != null)
        {
            JSONClass dataProgress = dataPvE["progress"].AsObject;
            autoBattleTs = dataPvE["start"].AsInt;
            foreach (KeyValuePair<string, JSONNode> kvp in dataProgress)
            {
                availablePveMaps[PVEMode.NORMAL].Add(int.Parse(kvp.Key), kvp.Value.AsInt);
            }
            // Reads the time of the last daily card reset; the rewards list below is read only
            // when both the pilot_cards and rewards keys exist.
            lastCleanedPilotCard = dataPvE["pilot_cards"].AsObject["reload"].AsInt;
            if (dataPvE.ContainsKey("pilot_cards") && dataPvE["pilot_cards"].AsObject.ContainsKey("rewards"))
            {
                JSONArray ruinsGivenCard = dataPvE["pilot_cards"].AsObject["rewards"].AsArray;
                foreach (JSONNode node in ruinsGivenCard)
                {
                    ruinsGivenCardToday.Add(node.AsInt);
                }
            }
        }

        
        
        // Artifact counts are copied as they are, keyed by the names in the parsed state.
        artifacts = new ObmelorDictionary<string, int>();
        foreach(KeyValuePair<string, JSONNode> d in dataArtifacts)
        {
            if( !artifacts.ContainsKey( d.Key ) )
            {
                artifacts[d.Key] = 0;
            }
            artifacts[d.Key] = d.Value.AsInt;
        }

        // Each pilot is built from its stored key, but the dictionary key is the name GetNewName
        // returns for it.
        foreach(KeyValuePair<string, JSONNode> d in dataPilots)
        {
            PlayerPilot pp = new PlayerPilot(d.Key, d.Value.AsObject);

            pilots.Add(GameDataManager.Instance.GetNewName( d.Key ), pp);
        }

        upgradeInfo = new ObmelorDictionary<string, UpgradeInfo>();
        if(dataUp != null)
        {
            foreach(KeyValuePair<string, JSONNode> data in dataUp)
            {
                // Keys without a matching building, such as "forge", give a null building in the
                // upgrade entry.
                PlayerBuilding building = GetBuildingByBuildingType(data.Key);
                // This local shadows the field of the same name, which is why the field is reached
                // through this.
                UpgradeInfo upgradeInfo = new UpgradeInfo();
                upgradeInfo.building = building;
                upgradeInfo.upgradeTime = data.Value.AsInt;
                this.upgradeInfo.Add(data.Key, upgradeInfo);
            }
        }
        // Maps earned during the tutorial are merged into normal PvE progress, saved, and then
        // cleared so they are merged only once.
        if(TutorialManager.availablePveMaps != null && TutorialManager.availablePveMaps.Count > 0)
        {

            foreach(var map in TutorialManager.availablePveMaps)
            {
                availablePveMaps[PVEMode.NORMAL].Add(map.Key,map.Value);
            }
            SaveData();
            TutorialManager.availablePveMaps = null;
        }
        collected = new ObmelorDictionary<CollectionsTypes, ObmelorDictionary<string,int>>();
        collected[CollectionsTypes.BASIC] = new ObmelorDictionary<string, int>();
        collected[CollectionsTypes.HYBRID] = new ObmelorDictionary<string, int>();
        collected[CollectionsTypes.SECRET] = new ObmelorDictionary<string, int>();
        // Without a collections section every titan goes through CheckCollectable and the state is
        // saved; otherwise the basic, hybrids and secrets arrays are read into the three sets.
        if(!obj.ContainsKey("collections"))
        {
            foreach(Titan t in titans.Values)
            {
                CheckCollectable( t );
            }
            SaveData();
        }
        else
        {
            foreach(JSONNode a in obj["collections"].AsObject["basic"].AsArray)
            {
                collected[CollectionsTypes.BASIC].Add(a.Value,0);
            }
            foreach(JSONNode a in obj["collections"].AsObject["hybrids"].AsArray)
            {
                collected[CollectionsTypes.HYBRID].Add(a.Value,0);
            }
            foreach(JSONNode a in obj["collections"].AsObject["secrets"].AsArray)
            {
                collected[CollectionsTypes.SECRET].Add(a.Value,0);
            }
        }

        battleResults = new ObmelorDictionary<string,PVPResultData>();

        tournamentsAwarded = new List<string>();
        if(dataPvp.ContainsKey("rewards"))
        {
            foreach(JSONNode t in dataPvp["rewards"].AsArray)
            {
                tournamentsAwarded.Add(t.Value);
            }
        }
        // Writes the defense building's start timestamp back into the parsed pvp object.
        dataPvp["start"] = new JSONData( defense.startTs );

        allowedClasses = new List<TitanClass>();

        // Classes can arrive under unlocked.classes and under classes.classes; both lists are
        // appended without a duplicate check.
        if( obj.ContainsKey("unlocked") )
        {
            JSONClass unlockedClasses = obj["unlocked"].AsObject;
            if( unlockedClasses.ContainsKey( "classes" ) )
            {
                foreach(JSONNode s in unlockedClasses["classes"].AsArray)
                {
                    allowedClasses.Add(Utils.ClassTextToClass(s.Value));
                }
            }

            canFuse = unlockedClasses["fuser"].AsBool;
            autoBattleUnlocked = unlockedClasses["autobattle"].AsBool;
        }
        academy.CheckCards();
        if(obj.ContainsKey("classes"))
        {
            foreach(JSONNode s in obj["classes"].AsObject["classes"].AsArray)
            {
                allowedClasses.Add(Utils.ClassTextToClass(s.Value));
            }
        }
        // A player with no class unlocked gets TANK, so allowedClasses is never empty after
        // parsing.
        if(allowedClasses.Count == 0)
        {
            allowedClasses.Add(TitanClass.TANK);
        }

        // Must run after buildings, PvE maps and class lists exist, since it may open buildings
        // and add classes.
        CheckCompletedLevels();

        // Stats are recalculated last, after parts, buildings and classes are all in place.
        foreach(Titan t in titans.Values)
        {
            t.CalculateStats();
        }

        JSONClass dataLocked = obj["locked"].AsObject;
        // Uids in the locked lists that do not match an owned titan are ignored.
        if(dataLocked.ContainsKey("titans_defense"))
        {
            JSONArray titansDefenceData = dataLocked["titans_defense"].AsArray;
            foreach(JSONNode t in titansDefenceData)
            {
                if(titans.ContainsKey(t.Value))
                {
                    titansDefenders.Add(t.Value);
                    titans[t.Value].defender = true;
                }
            }
        }
        if(dataLocked.ContainsKey("titans_alliance"))
        {
            JSONArray titansDefenceData = dataLocked["titans_alliance"].AsArray;
            foreach(JSONNode t in titansDefenceData)
            {
                if(titans.ContainsKey(t.Value))
                {
                    titans[t.Value].defenderAlliance = true;
                }
            }
        }


		goals = new PlayerGoals(obj["goals"].AsObject);

        timeBoxes = new ObmelorDictionary<int, PlayerTimeBoxData>();

        // Time boxes are keyed by the integer form of their JSON keys.
        if(obj.ContainsKey("boxes"))
        {
            foreach(KeyValuePair<string, JSONNode> kvp in obj["boxes"].AsObject)
            {
                JSONClass boxData = kvp.Value.AsObject;
                timeBoxes.Add(int.Parse(kvp.Key), new PlayerTimeBoxData(int.Parse(kvp.Key), boxData));
            }
        }

    }

    /// <summary>
    /// True when every normal-mode level of the sector appears in availablePveMaps; a sector with
    /// no levels in the level data also returns true.
    /// </summary>
    public bool SectorComplete(int sector)
    {
        foreach(LevelGeneratorData d in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].Values)
        {
            if(d.sector == sector && !availablePveMaps[PVEMode.NORMAL].ContainsKey(d.levelId))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Pilot cards and medals are tracked by the academy building.
    /// </summary>
    public int GetPilotsCards(string pilot)
    {
        return academy.GetPilotsCards(pilot);
    }

    public int GetPilotMedals(string pilot)
    {
        return academy.GetPilotMedals(pilot);
    }

    /// <summary>
    /// When the added cards give an upgrade celebration and the player has not yet seen the
    /// pilot-upgrade context tutorial, the pilot name is stored in a preference to trigger that
    /// tutorial later.
    /// </summary>
    public PilotCelebrationData AddCards(string pilot, int cards = 1)
    {
        PilotCelebrationData data = academy.AddCards(pilot, cards);
        if(data.celebrationType == PilotCelebrationType.UPGRADE)
        {
            if(!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.PILOT_UPGRADE.ToString().ToLower()))
            {
                PlayerPrefs.SetString(ContextTutorials.PILOT_UPGRADE.ToString()+"trigger", pilot);
            }
        }
        return data;
    }

    /// <summary>
    /// Runs once per install: after it completes, the "updatedVersion" preference holds 1.5 and
    /// later calls return at once. For each of the two modes it takes the highest completed level
    /// id and walks ids 1 to that value, opening buildings and adding classes each level unlocks
    /// and marking the level as completed. With completed levels {3}, levels 1 and 2 are added with
    /// value 0.
    /// </summary>
    void CheckCompletedLevels()
    {
        if(PlayerPrefs.HasKey("updatedVersion") && PlayerPrefs.GetFloat("updatedVersion") >= 1.5f) { 
            return;
        }

        for(int i = 0; i < 2; i++)
        {
            int maxCompletedLevel = -1;
            ObmelorDictionary<int,int> dict = availablePveMaps[(PVEMode)i];
            foreach(int level in dict.Keys)
            {
                maxCompletedLevel = Mathf.Max(maxCompletedLevel, level);

            }
            for(int j = 1; j <= maxCompletedLevel; j++)
            {
                // Ids missing from the level data are skipped, so gaps in the numbering are
                // tolerated.
                if(!GameDataManager.Instance.levelGeneratorData[(PVEMode)i].ContainsKey(j))
                {
                    continue;
                }
                List<string> buildings = GameDataManager.Instance.levelGeneratorData[(PVEMode)i][j].levelsUnlock;
                foreach(string building in buildings)
                {
                    PlayerBuilding pb = GetBuildingByBuildingType(building);
                    // Only closed buildings (level 0) are opened; buildings already built keep
                    // their level.
                    if(pb.currentLevel == 0)
                    {
                        OpenBuilding(building);
                    }
                }

                List<string> newClasses = GameDataManager.Instance.levelGeneratorData[(PVEMode)i][j].classUnlock;

                foreach(string tClass in newClasses)
                {
                    if(!allowedClasses.Contains(Utils.GetClassByString(tClass)))
                    {
                        allowedClasses.Add(Utils.GetClassByString(tClass));
                    }
                }

                if(!dict.ContainsKey(GameDataManager.Instance.levelGeneratorData[(PVEMode)i][j].levelId))
                {
                    dict.Add(GameDataManager.Instance.levelGeneratorData[(PVEMode)i][j].levelId, 0);
                }
            }
        }
        PlayerPrefs.SetFloat("updatedVersion", 1.5f);
    }

    /// <summary>
    /// Nothing is saved while a tutorial is active. Otherwise the write is scheduled 0.05 seconds
    /// later through MegaManager, so changes made right after this call are still included.
    /// </summary>
    public void SaveData()
    {

        if(TutorialManager.instance.active)
        {
            return;
        }
        
        MegaManager.Instance.DelayedCall(SaveDataWait, 0.05f);
    }

    /// <summary>
    /// Builds the whole save tree from the in-memory state and stores it in PlayerPrefs under
    /// "userData", with battle results under their own key. The section names follow what
    /// ParseUserData reads: maps with pve, pve_elite and pvp, buildings, resources, pieces, titans,
    /// artifacts, pilots, collections, unlocked, locked and goals. The server level is not written,
    /// and resources are written as strings, which the AsInt reads in parsing accept.
    /// </summary>
    public void SaveDataWait()
    {

        #region save
        JSONClass save = new JSONClass();
        JSONClass mapsSaveData = new JSONClass();
        JSONClass buildingsSaveData = new JSONClass();
        JSONClass resourcesSaveData = new JSONClass();
        JSONClass piecesSaveData = new JSONClass();
        JSONClass titansSaveData = new JSONClass();
        JSONClass artifactsSaveData = new JSONClass();
        JSONClass pilotsSaveData = new JSONClass();
        JSONClass userDataSaveData = new JSONClass();
        JSONClass upgradeSaveData = new JSONClass();

        JSONClass defensesSaveData = new JSONClass();
        JSONClass collectionsSaveData = new JSONClass();
        JSONClass battleResultsSaveData = new JSONClass();
        JSONClass settingsSaveData = new JSONClass();
        JSONClass allianceSaveData = new JSONClass();
        JSONArray rewards = new JSONArray();
        JSONArray dataModclasses = new JSONArray();

        JSONArray tDefenders = new JSONArray();
        JSONArray tDefendersAlliance = new JSONArray();


        JSONClass dataPlayer = new JSONClass();

        dataPlayer["name"] = new JSONData( playerAllianceName );
        dataPlayer["icon"] = new JSONData( playerAllianceIcon );
        dataPlayer["alliance"] = new JSONData( playerAllianceId );
        dataPlayer["power"] = new JSONData( totalTitanPower );
        dataPlayer["trophies"] = new JSONData( trophies );
        save["player"] = dataPlayer;
        // Xp is added after the player object has been attached to the save.
        save["player"].AsObject["xp"] = new JSONData( xp );

        foreach(string s in titansDefenders)
        {
            tDefenders.Add(s);
        }

        foreach(string s in titansDefendersAlliance)
        {
            tDefendersAlliance.Add(s);
        }
        // USER DATA 
        userDataSaveData["UID"] = UID;
        JSONClass dataExpeditionData = new JSONClass();
        JSONArray ruinsGivenCard = new JSONArray();
        foreach(int n in ruinsGivenCardToday)
        {
            ruinsGivenCard.Add(new JSONData(n));
        }
        JSONClass progressData = new JSONClass();
        foreach(KeyValuePair<int,int> kvp in availablePveMaps[PVEMode.NORMAL])
        {
            progressData[kvp.Key] = new JSONData(kvp.Value);
        }
        dataExpeditionData["progress"] = progressData;
        // Rewards and reload are nested under pilot_cards, matching where ParseUserData reads
        // them.
        dataExpeditionData["pilot_cards"].AsObject["rewards"] = ruinsGivenCard;
        dataExpeditionData["pilot_cards"].AsObject["reload"] = new JSONData(lastCleanedPilotCard);
        JSONClass dataEliteExpeditionData = new JSONClass();
        foreach(KeyValuePair<int, int> kvp in availablePveMaps[PVEMode.ELITE])
        {
            dataEliteExpeditionData[kvp.Key] = new JSONData(kvp.Value);
        }
        JSONClass dataTournament = new JSONClass();
        foreach(string s in tournamentsAwarded)
        {
            rewards.Add(s);
        }
        dataTournament["rewards"] = rewards;


        mapsSaveData["pve"] = dataExpeditionData;
        mapsSaveData["pve_elite"] = dataEliteExpeditionData;
        mapsSaveData["pvp"] = dataTournament;

        // Each building serializes itself under the same key that ParseUserData uses to rebuild
        // it.
        buildingsSaveData["hangar"] = hangar.CreateJSONData();
        buildingsSaveData["battle"] = battle.CreateJSONData();
        buildingsSaveData["radar"] = radar.CreateJSONData();
        buildingsSaveData["extractor_t"] = extractorTitanium.CreateJSONData();
        buildingsSaveData["extractor_u"] = extractorUranium.CreateJSONData();
        buildingsSaveData["main_base"] = mainBase.CreateJSONData();
        buildingsSaveData["alliance"] = alliances.CreateJSONData();

        JSONClass defenseJSONData = defense.CreateJSONData();
        buildingsSaveData["defense"] = defenseJSONData;

        JSONClass academyJSONData = academy.CreateJSONData();
        buildingsSaveData["academy"] = academyJSONData;

        buildingsSaveData["forge"] = forge.CreateJSONData();

        resourcesSaveData["t"] = titanium.ToString();
        resourcesSaveData["u"] = uranium.ToString();
        resourcesSaveData["c"] = credits.ToString();


        foreach(PlayerTitanPart p in titanParts.Values)
        {
            piecesSaveData.Add(p.uid, p.CreateJSONData());
        }
        foreach(Titan t in titans.Values)
        {
            titansSaveData.Add(t.uid, t.CreateJSONData());
        }
        foreach(KeyValuePair<string, int> a in artifacts)
        {
            artifactsSaveData[a.Key] = new JSONData(a.Value);
        }
        // Called once before any pilot is serialized.
        PlayerPilot.EmptyUsedTitans();
        foreach(KeyValuePair<string, PlayerPilot> d in pilots)
        {
            pilotsSaveData[d.Key] = d.Value.CreateJSONData();
        }
        // Each collection set is written as an array of its keys only.
        foreach(KeyValuePair<CollectionsTypes, ObmelorDictionary<string,int>> d in collected)
        {
            if(d.Key == CollectionsTypes.BASIC)
            {
                JSONArray a = new JSONArray();
                foreach(KeyValuePair<string, int> kvp in d.Value)
                {
                    a.Add(new JSONData(kvp.Key));
                }
                collectionsSaveData["basic"] = a;
            }
            else if(d.Key == CollectionsTypes.HYBRID)
            {
                JSONArray a = new JSONArray();
                foreach(KeyValuePair<string, int> kvp in d.Value)
                {
                    a.Add(new JSONData(kvp.Key));
                }
                collectionsSaveData["hybrids"] = a;
            }
            else if(d.Key == CollectionsTypes.SECRET)
            {
                JSONArray a = new JSONArray();
                foreach(KeyValuePair<string, int> kvp in d.Value)
                {
                    a.Add(new JSONData(kvp.Key));
                }
                collectionsSaveData["secrets"] = a;
            }
        }
        foreach(KeyValuePair<string, PVPResultData> kvp in battleResults)
        {
            battleResultsSaveData[kvp.Key] = kvp.Value.CreateJSONData();
        }
        foreach(TitanClass tc in allowedClasses)
        {
            dataModclasses.Add(tc.ToString().ToLower());
        }
        JSONClass unlocked = new JSONClass();
        unlocked["classes"] = dataModclasses;
        unlocked["fuser"] = new JSONData(canFuse); 
        JSONClass locked = new JSONClass();
        locked["titans_defense"] = tDefenders;
        locked["titans_alliance"] = tDefendersAlliance;

        JSONClass goalsData = goals.CreateJSONData();

        save["maps"] = mapsSaveData;
        save["userData"] = userDataSaveData;
        save["buildings"] = buildingsSaveData;
        save["resources"] = resourcesSaveData;
        save["pieces"] = piecesSaveData;
        save["titans"] = titansSaveData;
        save["artifacts"] = artifactsSaveData;
        save["pilots"] = pilotsSaveData;
        save["up"] = upgradeSaveData;
		save["goals"] = goalsData;
        save["defenses"] = defensesSaveData;
        save["collections"] = collectionsSaveData;
        save["unlocked"] = unlocked;
        save["locked"] = locked;
        save["settings"] = settingsSaveData;
        save["alliance"] = allianceSaveData;

        // The serialized string is kept in dataModified as well as stored in PlayerPrefs.
        dataModified = save.ToString();
        PlayerPrefs.SetString("userData", dataModified);
        PlayerPrefs.SetString("battleResults", battleResultsSaveData.ToString());
        #endregion
    }

    public int GetBuildingLevelByBuildingType(BuildingType buildingType)
    {
        PlayerBuilding building = GetBuildingByBuildingType(buildingType);
        return building.currentLevel;
    }

    /// <summary>
    /// Maps each building type to its instance; types without a case, forge among them, return
    /// null.
    /// </summary>
    public PlayerBuilding GetBuildingByBuildingType(BuildingType buildingType)
    {
        switch(buildingType)
        {
            case BuildingType.HANGAR:{
                return hangar;
            }
            case BuildingType.BATTLE:{
                return battle;
            }
            case BuildingType.DEFENSE:{
                return defense;
            }
            case BuildingType.RADAR:{
                return radar;
            }
            case BuildingType.EXTRACTOR_T:{
                return extractorTitanium;
            }
            case BuildingType.EXTRACTOR_U:{
                return extractorUranium;
            }
            case BuildingType.ACADEMY:{
                return academy;
            }
            case BuildingType.MAIN_BASE:{
                return mainBase;
            }
            case BuildingType.ALLIANCE:{
                return alliances;
            }
        }
        return null;
    }

    /// <summary>
    /// String form of the lookup using the JSON section names; unknown names, including "forge",
    /// return null.
    /// </summary>
    public PlayerBuilding GetBuildingByBuildingType(string buildingType)
    {
        switch(buildingType)
        {
            case "hangar":
                return hangar;
            case "battle":
                return battle;
            case "defense":
                return defense;
            case "radar":
                return radar;
            case "extractor_t":
                return extractorTitanium;
            case "extractor_u":
                return extractorUranium;
            case "academy":
                return academy;
            case "main_base":
                return mainBase;
            case "alliance":
                return alliances;
        }
        return null;
    }
    
    /// <summary>
    /// Passing TitanPartType.COUNT acts as a wildcard and returns every part of the class.
    /// </summary>
    public List<PlayerTitanPart> GetParts(TitanClass tc, TitanPartType partType)
    {
        List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
        foreach(PlayerTitanPart tp in titanParts.Values)
        {
            if(tp.titanPart.titanClass == tc && (partType == TitanPartType.COUNT || tp.titanPart.partType == partType))
            {
                parts.Add(tp);
            }
        }
        return parts;
    }

    /// <summary>
    /// COUNT for the category or the modification acts as a wildcard for that criterion; the class
    /// must always match.
    /// </summary>
    public List<PlayerTitanPart> GetParts(TitanClass tc, TitanCategory cat, TitanPartModification mod)
    {
        List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
        foreach(PlayerTitanPart tp in titanParts.Values)
        {
            if(tp.titanPart.titanClass == tc && (cat == TitanCategory.COUNT || tp.titanPart.titanCategory == cat) && (mod == TitanPartModification.COUNT || tp.titanPart.partModification == mod))
            {
                parts.Add(tp);
            }
        }
        return parts;
    }

    /// <summary>
    /// All three criteria must match exactly; no wildcard is accepted here.
    /// </summary>
    public List<PlayerTitanPart> GetParts(TitanClass tc, TitanPartType partType, AttackType attackType)
    {
        List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
        foreach(PlayerTitanPart tp in titanParts.Values)
        {
            if(tp.titanPart.titanClass == tc && tp.titanPart.partType == partType && tp.titanPart.attackType == attackType)
            {
                parts.Add(tp);
            }
        }
        return parts;
    }

    public List<Titan> GetTitans(TitanClass tc)
    {
        List<Titan> parts = new List<Titan>();
        foreach(Titan tp in titans.Values)
        {
            if(tp.titanClass == tc)
            {
                parts.Add(tp);
            }
        }
        return parts;
    }

    /// <summary>
    /// A part counts as free when it is not attached to any titan.
    /// </summary>
    public List<PlayerTitanPart> GetFreeParts(TitanClass tc, TitanPartType partType)
    {
        List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
        foreach(PlayerTitanPart tp in titanParts.Values)
        {
            if(tp.titanPart.titanClass == tc && tp.titanPart.partType == partType && tp.titan == null)
            {
                parts.Add(tp);
            }
        }
        return parts;
    }

    /// <summary>
    /// Reports whether the player can afford the amounts and puts each shortfall in the out
    /// parameters; needing 500 titanium with 300 held gives ot = 200 and false. During any tutorial
    /// it returns true with zero shortfalls. A shortfall also plays the error sound.
    /// </summary>
    public bool ResourcesAvailable(int t, int u, int c, out int ot, out int ou, out int oc)
    {
        ot = 0;
        ou = 0;
        oc = 0;
        if(TutorialManager.instance.active || TutorialManager.instance.activeMiniTutorial != 0)
        {
            return true;
        }
        bool ret = true;
        if(t > titanium)
        {
            ot = t - titanium;
            ret = false;
        }
        if(u > uranium)
        {
            ou = u - uranium;
            ret = false;
        }
        if(c > credits)
        {
            oc = c - credits;
            ret = false;
        }

        if(!ret)
        {
            SoundManager.instance.playSound(Sounds.SID_ERROR, false);
        }

        return ret;
    }

    /// <summary>
    /// Does nothing during any tutorial. Each positive amount is reported to analytics, then
    /// subtracted; a balance that would go negative is set to zero and reported through SendError
    /// with the reason. With admin set, the resulting totals are sent to the server.
    /// </summary>
    public void RemoveResources(int t, int u, int c, string reason, string genericReason, bool admin = false)
    {
        if(TutorialManager.instance.active || TutorialManager.instance.activeMiniTutorial != 0)
        {
            return;
        }

        if(t > 0)
        {
            AnalyticsManager.Instance.ResourcesSpend(t, 0, reason, genericReason);
        }
        if(u > 0)
        {
            AnalyticsManager.Instance.ResourcesSpend(0, u, reason, genericReason);
        }
        if(c > 0)
        {
            AnalyticsManager.Instance.HardCurrencySpend(c, reason, genericReason);
        }

        titanium -= t;
        uranium -= u;
        credits -= c;
        if(titanium < 0)
        {
            titanium = 0;
            ConnectionManager.Instance.SendError("Titanium below 0", reason);
        }
        if(uranium < 0)
        {
            ConnectionManager.Instance.SendError("Uranium below 0", reason);
            uranium = 0;
        }
        if(credits < 0)
        {
            ConnectionManager.Instance.SendError("Credits below 0", reason);
            credits = 0;
        }
        if(admin)
        {
            CommandManager.Instance.SendAdminResourcesSetCommand(titanium, uranium, credits);
        }
    }

    /// <summary>
    /// Titanium and uranium are capped at the main base storage unless allowOvercap is set: with a
    /// cap of 1000, 900 plus 300 gives 1000. All three balances are floored at zero, and credits
    /// have no cap. Analytics receives the requested amounts, not the amounts kept, and tutorials
    /// do not block this method.
    /// </summary>
    public void AddResources(int t, int u, int c, bool admin, string reason, string genericReason, bool allowOvercap = false)
    {
        titanium += t;
        if(!allowOvercap)
            titanium = Mathf.Min(titanium, GetMaximumTitaniumStorage());
        titanium = Mathf.Max(titanium, 0);

        uranium += u;
        if(!allowOvercap)
            uranium = Mathf.Min(uranium, GetMaximumUraniumStorage());
        uranium = Mathf.Max(uranium, 0);

        credits += c;
        credits = Mathf.Max(credits, 0);
        if(admin)
        {
            CommandManager.Instance.SendAdminResourcesSetCommand(titanium, uranium, credits);
        }
        AnalyticsManager.Instance.ResourcesObtained(t, u, c, reason, genericReason);
    }
    /// <summary>
    /// Sets the balances directly, with no storage cap or zero floor.
    /// </summary>
    public void SetResources(int t, int u, int c, bool sendCommand = false)
    {
        titanium = t;
        uranium = u;
        credits = c;
        if(sendCommand)
        {
            CommandManager.Instance.SendAdminResourcesSetCommand(titanium, uranium, credits);
        }
    }

    /// <summary>
    /// Returns one more than the highest numeric part uid, or "1" when there are no parts. Every
    /// uid must parse as an integer.
    /// </summary>
    public string GetNextPieceID()
    {
        int id = 0;
        foreach(string key in titanParts.Keys)
        {
            int v = int.Parse(key);
            id = Mathf.Max(id, v);
        }
        id++;
        return string.Format("{0}", id.ToString());
    }

    /// <summary>
    /// Also counts ids in additionalList, so several new parts can get ids before any is added to
    /// titanParts.
    /// </summary>
    public string GetNextPieceID(List<string> additionalList)
    {
        int id = 0;
        foreach(string key in titanParts.Keys)
        {
            int v = int.Parse(key);
            id = Mathf.Max(id, v);
        }
        foreach(string s in additionalList)
        {
            int v = int.Parse(s);
            id = Mathf.Max(id, v);
        }
        id++;
        return string.Format("{0}", id.ToString());
    }

    /// <summary>
    /// Same scheme as GetNextPieceID over titan uids.
    /// </summary>
    public string GetNextTitanID()
    {
        int id = 0;
        foreach(string key in titans.Keys)
        {
            int v = int.Parse(key);
            id = Mathf.Max(id, v);
        }
        id++;
        return string.Format("{0}", id.ToString());
    }
    /// <summary>
    /// Detaches all four parts, clears every team slot holding the titan, and removes it from
    /// titans. The pilot is captured first, then given the strongest remaining titan of its class
    /// that has no pilot, using the hangar power comparison and taking the first after sorting. The
    /// state is then saved and the disassemble command is sent.
    /// </summary>
    public void DissambleTitan(Titan titan)
    {
        if(titan.arm_left != null)
        {
            titan.arm_left.titan = null;
        }
        if(titan.arm_right != null)
        {
            titan.arm_right.titan = null;
        }
        if(titan.body != null)
        {
            titan.body.titan = null;
        }
        if(titan.legs != null)
        {
            titan.legs.titan = null;
        }
        for(int i = 0; i < selectedTitans.Count; i++)
        {
            if(selectedTitans[i] == titan)
            {
                selectedTitans[i] = null;
            }
        }
        PlayerPilot notSelectedPilot = titan.pilot;
        titans.Remove(titan.uid);
        if(titan.pilot != null)
        {
            titan.pilot.titan = null;
            List<Titan> ts = new List<Titan>();
            foreach(Titan t in titans.Values)
            {
                if(t.titanClass == notSelectedPilot.pilotData.titanClass && t.pilot == null)
                {
                    ts.Add(t);
                }
            }
            if(ts.Count > 0)
            {
                ts.Sort(HangarController.CompareTitansPower);
                notSelectedPilot.titan = ts[0];
            }
        }
        SaveData();
        CommandManager.Instance.SendTitanDisassembleTitanCommand(titan);
    }

    /// <summary>
    /// Empties only the slots of titan that still hold the same part objects as oldTitan and clears
    /// its team slots; the titan stays in titans and the state is not saved, only the command is
    /// sent.
    /// </summary>
    public void DissambleTitan(Titan titan, Titan oldTitan)
    {
        if(titan.arm_left == oldTitan.arm_left)
        {
            titan.arm_left = null;
        }
        if(titan.arm_right == oldTitan.arm_right)
        {
            titan.arm_right = null;
        }
        if(titan.body == oldTitan.body)
        {
            titan.body = null;
        }
        if(titan.legs == oldTitan.legs)
        {
            titan.legs = null;
        }
        for(int i = 0; i < selectedTitans.Count; i++)
        {
            if(selectedTitans[i] == titan)
            {
                selectedTitans[i] = null;
            }
        }

        CommandManager.Instance.SendTitanDisassembleTitanCommand(titan);
    }

    /// <summary>
    /// Clears the titan from any other slot first, so it occupies at most one slot; idx must be
    /// below the slot count set during parsing.
    /// </summary>
    public void SelectTitan(int idx, Titan titan)
    {
        for(int i = 0; i < selectedTitans.Count; i++)
        {
            if(selectedTitans[i] == titan)
            {
                selectedTitans[i] = null;
            }
        }
        selectedTitans[idx] = titan;
        SaveData();
    }

    /// <summary>
    /// True when at least one slot holds a titan.
    /// </summary>
    public bool HasTeam()
    {
        foreach(Titan t in selectedTitans)
        {
            if(t != null)
            {
                return true;
            }
        }
        return false;
    }

    #region ArtifactLevel

    /// <summary>
    /// Lists collected titans for which adding amount of this artifact would meet the last
    /// requirement for the next rank. Requirements come from the fuse table under
    /// "rank_&lt;rank+1&gt;" and "&lt;class&gt;_&lt;category&gt;", grouped in nested objects. A
    /// titan qualifies when exactly one requirement is unmet and this artifact's count plus amount
    /// equals its required number: needing 3, holding 2 and adding 1 qualifies.
    /// </summary>
    public List<Titan> IsNewRank(Artifact a, int amount)
    {
        List<Titan> ret = new List<Titan>();
        foreach(Titan t in completedTitans.Values)
        {
            string titanStr = t.titanData.titanClass.ToString().ToLower() + "_" + t.titanData.category.ToString().ToLower();
            JSONClass rankReqs = GameDataManager.Instance.objFuse["rank_" + (t.rank+1).ToString()].AsObject[titanStr].AsObject;
            int reqs = 0;
            bool added = false;
            foreach(KeyValuePair<string, JSONNode> d in rankReqs)
            {
                JSONClass reqData = d.Value.AsObject;
                if(reqData == null)
                {
                    continue;
                }
                foreach(KeyValuePair<string, JSONNode> req in reqData)
                {
                    if(reqData.Count <= 0) continue;
                    // Counts are read from the player held by PlayerManager, with a missing key
                    // counted as zero.
                    int num = !PlayerManager.Instance.player.artifacts.ContainsKey(req.Key) ? 0 : PlayerManager.Instance.player.artifacts[req.Key];
                    if(num < req.Value.AsInt)
                    {
                        reqs++;
                    }
                    if(req.Key == a.name && num + amount == req.Value.AsInt)
                    {
                        added = true;
                    }
                }
            }
            if(reqs == 1)
            {
                if(added)
                {
                    ret.Add(t);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Rank-ups are checked before the count is raised, because IsNewRank compares current counts
    /// plus amount. The reported level is the highest level among the titans that would rank up, or
    /// 0 when none would, and the artifact is stored under its lowercased rarity.
    /// </summary>
    public ArtifactCelebrationData AddArtifact(Artifact a, int amount = 1)
    {
        ArtifactCelebrationType newRank = ArtifactCelebrationType.NONE;
        List<Titan> rankedUp = IsNewRank(a, amount);
        
        int gonnaBeatLevel = 0;
        foreach(Titan t in rankedUp)
        {
            if(t.level > gonnaBeatLevel)
            {
               gonnaBeatLevel = System.Convert.ToInt32(t.level); 
            }
        }
        if(rankedUp.Count > 0)
        {
            newRank = ArtifactCelebrationType.RANK;
        }

        string rarity = a.rarity.ToString().ToLower();
        if(!artifacts.ContainsKey(rarity))
        {
            artifacts[rarity] = 0;
        }
        artifacts[rarity] += amount;

        return new ArtifactCelebrationData(newRank, a, gonnaBeatLevel);
    }
    #endregion

    /// <summary>
    /// Subtracts without clamping and keeps the entry even when it reaches zero; the id must
    /// already be a key.
    /// </summary>
    public void RemoveArtifact(string id, int ammount)
    {
        artifacts[id] = artifacts[id] - ammount;
    }

    /// <summary>
    /// Adds one of each artifact through AddArtifact, discarding the celebration data.
    /// </summary>
    public void AddArtifacts(List<Artifact> ar)
    {
        foreach(Artifact a in ar)
        {
            AddArtifact(a);
        }
    }

    /// <summary>
    /// Ignores a pilot already owned. A new pilot gets medals from its academy card count and is
    /// placed in the strongest collected titan of its class that has no pilot, if one exists.
    /// </summary>
    public void AddPilot(PilotData pilotData)
    {
        if(pilots.ContainsKey(pilotData.name))
        {
            return;
        }
        PlayerPilot pp = new PlayerPilot(pilotData);
        pilots.Add(pilotData.name, pp);
        pp.medals = pilotData.GetMedals(PlayerManager.Instance.player.GetPilotsCards(pilotData.name));

        List<Titan> ts = new List<Titan>();
        foreach(Titan t in titans.Values)
        {
            if(t.titanClass == pp.pilotData.titanClass && t.pilot == null && t.collected)
            {
                ts.Add(t);
            }
        }
        if(ts.Count > 0)
        {
            ts.Sort(HangarController.CompareTitansPower);
            pp.titan = ts[0];
        }
    }

    /// <summary>
    /// Storage limits are looked up by the current main base level.
    /// </summary>
    public int GetMaximumUraniumStorage()
    {
        return GameDataManager.Instance.maximumStorages["u"][mainBase.currentLevel]; 
    }

    public int GetMaximumTitaniumStorage()
    {
        return GameDataManager.Instance.maximumStorages["t"][mainBase.currentLevel];   
    }

    /// <summary>
    /// Sorts a copy of all titans in hangar order and returns the first; an empty titan dictionary
    /// makes the list index throw.
    /// </summary>
    public Titan GetFirstTitan()
    {
        List<Titan> ts = new List<Titan>();
        foreach(Titan t in titans.Values)
        {
            ts.Add(t);
        }

        ts.Sort(HangarController.CompareTitansHangar);
        return ts[0];
    }

    /// <summary>
    /// False once titanium has reached the storage cap, since AddResources would clamp any more.
    /// </summary>
    public bool CanGatherTitanium()
    {
        return titanium < GetMaximumTitaniumStorage();
    }

    public bool CanGatherUranium()
    {
        return uranium < GetMaximumUraniumStorage();
    }

    #region Defense
    /// <summary>
    /// Adds one point to the 1-based evolution tier of the turret. When that tier reaches exactly
    /// defensesPointsToUnlock and fewer than numEvos tiers exist, the next tier is opened at zero
    /// and true is returned. With 5 points to unlock and evos [4], evo 1 gives [5, 0] and true.
    /// </summary>
    public bool AddTurretUpgrade(DefenseEvoData evolutionData)
    {
        bool hasToAdd = false;
        defenses[evolutionData.turret].evos[evolutionData.evo-1]+=1;
        if(defenses[evolutionData.turret].evos[evolutionData.evo-1] == GameDataManager.Instance.defensesPointsToUnlock)
        {
            if(defenses[evolutionData.turret].evos.Count < GameDataManager.Instance.numEvos)
            {
                hasToAdd = true;
                defenses[evolutionData.turret].evos.Add(0);
            }
        }
        return hasToAdd;
    }
    /// <summary>
    /// Clears all spent points and rebuilds an empty entry for every turret with a positive count
    /// at any defense level from 1 to the current one.
    /// </summary>
    public void ResetPoints()
    {
        defense.usedPoints = 0;
        defenses.Clear();
        for(int i = 1; i <= defense.currentLevel; i++)
        {
            foreach(KeyValuePair<string, int> d in GameDataManager.Instance.defenseBuildingData[i].turrets)
            {
                if(d.Value > 0)
                {
                    if(!defenses.ContainsKey(d.Key))
                    {
                        defenses.Add(d.Key, new PlayerDefenseInfo());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts from the base armor for the current defense level, treating level 0 as 1. Each
    /// evolution tier up to numEvos adds its armor percent times the points in that tier, and the
    /// base is scaled by the total. Base 200 with tier 1 at 2% times 3 points and tier 2 at 5%
    /// times 1 point gives 11%, so 222. During the tutorial the result is multiplied by 50.
    /// </summary>
    public float GetDefenseArmor(string name)
    {
        DefenseDataSpecific dds =GameDataManager.Instance.specificDefensesData[name][GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ? GetBuildingLevelByBuildingType(BuildingType.DEFENSE) : 1];
        float tot = dds.armor;
        if(defenses.ContainsKey(name))
        {
            PlayerDefenseInfo pdi = defenses[name];
            float extra = 0;
            for(int i = 1; i <= pdi.evos.Count; i++)
            {
                if(i > GameDataManager.Instance.numEvos)
                {
                    break;
                }
                DefenseEvoData ded = GameDataManager.Instance.defensesEvos[i][name];
                extra += ded.armor * pdi.evos[i-1];
            }
            tot *= 1+(extra/100);
        }
        if(TutorialManager.instance.active)
        {
            tot *= 50;
        }
        return tot;
    }

    /// <summary>
    /// Same percent scheme as GetDefenseArmor applied to dps, multiplied by 15 during the tutorial.
    /// </summary>
    public float GetDefenseDamage(string name)
    {
        DefenseDataSpecific dds = GameDataManager.Instance.specificDefensesData[name][GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ? GetBuildingLevelByBuildingType(BuildingType.DEFENSE) : 1];
        float tot = dds.dps;
        if(defenses.ContainsKey(name))
        {
            PlayerDefenseInfo pdi = defenses[name];
            float extra = 0;
            for(int i = 1; i <= pdi.evos.Count; i++)
            {
                if(i > GameDataManager.Instance.numEvos)
                {
                    break;
                }
                DefenseEvoData ded = GameDataManager.Instance.defensesEvos[i][name];
                extra += ded.dps * pdi.evos[i-1];
            }
            tot *= 1+(extra/100);
        }
        if(TutorialManager.instance.active)
        {
            tot *= 15;
        }
        return tot;
    }
    /// <summary>
    /// Same percent scheme applied to the bonus value, with no tutorial multiplier.
    /// </summary>
    public float GetDefenseBonus(string name)
    {
        DefenseDataSpecific dds = GameDataManager.Instance.specificDefensesData[name][GetBuildingLevelByBuildingType(BuildingType.DEFENSE) != 0 ? GetBuildingLevelByBuildingType(BuildingType.DEFENSE) : 1];
        float tot = dds.bonus;
        if(defenses.ContainsKey(name))
        {
            PlayerDefenseInfo pdi = defenses[name];
            float extra = 0;
            for(int i = 1; i <= pdi.evos.Count; i++)
            {
                if(i > GameDataManager.Instance.numEvos)
                {
                    break;
                }
                DefenseEvoData ded = GameDataManager.Instance.defensesEvos[i][name];
                extra += ded.bonus * pdi.evos[i-1];
            }
            tot *= 1+(extra/100);
        }
        return tot;
    }

    /// <summary>
    /// Range comes from the general defense data rather than the level table, and evolutions add to
    /// it directly: base 10 with 0.5 per point and 4 points in tier 1 gives 12.
    /// </summary>
    public float GetDefenseRange(string name)
    {
        DefenseData dd = GameDataManager.Instance.defensesData[name];
        float tot = dd.range;
        if(defenses.ContainsKey(name))
        {
            PlayerDefenseInfo pdi = defenses[name];
            for(int i = 1; i <= pdi.evos.Count; i++)
            {
                if(i > GameDataManager.Instance.numEvos)
                {
                    break;
                }
                DefenseEvoData ded = GameDataManager.Instance.defensesEvos[i][name];
                tot += ded.range * pdi.evos[i-1];
            }
        }
        return tot;
    }
    #endregion

    public void CheckCollectable(Titan t)
    {
    }

    /// <summary>
    /// Adds entries only for turrets listed at the current defense level, leaving existing entries
    /// and their points intact.
    /// </summary>
    public void AddUnlockedTurrets()
    {
        foreach(KeyValuePair<string, int> d in GameDataManager.Instance.defenseBuildingData[defense.currentLevel].turrets)
        {
            if(d.Value > 0)
            {
                if(!defenses.ContainsKey(d.Key))
                {
                    defenses.Add(d.Key, new PlayerDefenseInfo());
                }
            }
        }
    }

    /// <summary>
    /// Applies the result of another player's attack on this base. A win gives an empty result. A
    /// loss looks up the loss table by main base level minus the attacker level, removes random
    /// free parts and artifacts seeded by the salt, and takes a fraction of titanium and uranium:
    /// 0.1 of 1234 rounds to 123. The result is stored under "attacker_defender_salt", saved,
    /// trophies are adjusted, the top bar is refreshed and the result is sent to the server.
    /// </summary>
    public void ProcessAttack(JSONClass objAttack)
    {
        int ts = objAttack["ts"].AsInt;


        int level = objAttack["data"].AsObject["l"].AsInt;
        int salt = objAttack["data"].AsObject["s"].AsInt;
        int totalpower = objAttack["data"].AsObject["total_power"].AsInt;


        PVPResultData prd = null;

        // If we have won the fight
        if(objAttack["result"].Value == "win")
        {
            prd = new PVPResultData();
        }
        else
        {
            PVPEndData data = GameDataManager.Instance.pvpEndData[mainBase.currentLevel - level];
            prd = RemoveFromPVP(ts, salt, data.pieces, data.artifacts);
            int t = Mathf.RoundToInt(data.t * titanium);
            int u = Mathf.RoundToInt(data.u * uranium);
            
            prd.t = t;
            prd.u = u;
            prd.total_power = totalpower;
            titanium -= t;
            uranium -= u;
        }

        // Both branches reach here with a result object, so the id and defender titans are
        // recorded for wins too.
        prd.id = objAttack["id"].Value;

        if( objAttack.ContainsKey( "titans" ) )
        {
            JSONArray titansUsedByDefender = objAttack["titans"].AsArray;
            if( titansUsedByDefender != null )
            {
                foreach(JSONNode defender in titansUsedByDefender)
                {

                    PVPTitanData ptd = new PVPTitanData(defender.AsObject);
                    prd.titanData.Add(ptd);
                }
            }
        }

        string key = string.Format("{0}_{1}_{2}", objAttack["attacker"].AsInt, objAttack["defender"].AsInt, salt);

        battleResults[key] = prd;
        SaveData();
        // Trophies go through the clamping setter of the player held by PlayerManager.
        PlayerManager.Instance.player.trophies += objAttack["trophies"].AsObject["global"].AsInt;
        MegaManager.Instance.topBar.UpdateTopBar();
        MegaManager.Instance.topBar.UpdateTrophies(true);
        CommandManager.Instance.SendPVPDefenderCommand(prd);
    }

    /// <summary>
    /// Seeding UnityEngine.Random with the salt makes the same salt pick the same parts and
    /// artifacts for the same inventory order; it also resets the shared random sequence for every
    /// other caller. Chosen parts leave titanParts, and each chosen artifact lowers its rarity
    /// count by one, dropping the entry at zero.
    /// </summary>
    public PVPResultData RemoveFromPVP(int ts, int salt, int numPieces, int numArtifacts)
    {
        PVPResultData prd = new PVPResultData();

        Random.seed = salt;
        List<PlayerTitanPart> pieces = GetNumberOfRandomPieces(numPieces);
        foreach(PlayerTitanPart piece in pieces)
        {
            titanParts.Remove(piece.uid);
            prd.titanParts.Add(piece);
        }

        List<Artifact> artifactsToRemove = GetNumberOfRandomArtifacts(numArtifacts);
        foreach(Artifact a in artifactsToRemove)
        {
            string rarity = a.rarity.ToString().ToLower();
            if(artifacts.ContainsKey(rarity))
            {
                artifacts[rarity] = artifacts[rarity] - 1;
                prd.artifacts.Add(new Artifact(a.rarity));
                if(artifacts[rarity] <= 0)
                {
                    artifacts.Remove(rarity);
                }
            }
        }
        
        return prd;
    }

    /// <summary>
    /// Only parts not attached to a titan can be chosen. Random entries are dropped until n remain,
    /// so holding fewer than n returns them all, and n of 0 or less returns none.
    /// </summary>
    public List<PlayerTitanPart> GetNumberOfRandomPieces(int n)
    {
        List<PlayerTitanPart> copy = new List<PlayerTitanPart>();
        foreach(PlayerTitanPart ptp in titanParts.Values)
        {
            if(ptp.titan == null)
            {
                copy.Add(ptp);
            }
        }

        while(copy.Count > n)
        {
            copy.RemoveAt(Random.Range(0, copy.Count));
        }
        return copy;
    }

    /// <summary>
    /// Expands each rarity count into one artifact per unit, so counts {rare: 2, epic: 1} give
    /// three entries, then drops random entries until n remain.
    /// </summary>
    public List<Artifact> GetNumberOfRandomArtifacts(int n)
    {
        List<Artifact> copy = new List<Artifact>();

        copy = new List<Artifact>();
        foreach(string rarity in artifacts.Keys)
        {
            for(int i = 0; i < artifacts[rarity]; i++)
            {
                copy.Add(Artifact.GetArtifactBasedOnString(rarity));
            }
        }

        while(copy.Count > n)
        {
            copy.RemoveAt(Random.Range(0, copy.Count));
        }
        return copy;
    }

    /// <summary>
    /// Uses the same "first_second_salt" key layout as ProcessAttack, with this player's id first.
    /// </summary>
    public void AddLocalBattleResult(int salt, string myId, string enemyID, PVPResultData resultData)
    {
        string key = string.Format("{0}_{1}_{2}", myId, enemyID, salt);

        battleResults[key] = resultData;
        SaveData();
    }

    /// <summary>
    /// Raises a closed building to level 1 and leaves an open one unchanged; the name must match a
    /// building, or the lookup returns null.
    /// </summary>
    public void OpenBuilding(string s)
    {
        PlayerBuilding pb = GetBuildingByBuildingType(s);
        if(pb.currentLevel == 0)
        {
            pb.currentLevel = 1;
        }
    }

    /// <summary>
    /// Credits are added with no cap, and a save is scheduled.
    /// </summary>
    public void AddCompensation(int compensation)
    {
        credits += compensation;
        SaveData();
    }

    /// <summary>
    /// Picks the turret model suffix from the stat named by the model's reference, rounded; any
    /// other reference uses 0. The thresholds must ascend, and n counts those at or below the
    /// value. With thresholds [0, 100, 200], 150 gives n = 2 and "_Ev1", 250 gives "_Ev2", and
    /// under two gives an empty suffix.
    /// </summary>
    public string GetModelSuffix(string defense)
    {
        string reference = GameDataManager.Instance.turretModels[defense].reference;
        List<int> values = GameDataManager.Instance.turretModels[defense].values;
        int value = 0;
        if(reference == "armor")
        {
            value = Mathf.RoundToInt(GetDefenseArmor(defense));
        }
        else if(reference == "dmg")
        {
            value = Mathf.RoundToInt(GetDefenseDamage(defense));
        }
        else if(reference == "bonus")
        {
            value = Mathf.RoundToInt(GetDefenseBonus(defense));
        }
        int n = 0;
        foreach(int v in values)
        {
            if(value < v)
            {
                break;
            }
            n++;
        }
        if(n < 2)
        {
            return string.Empty;
        }
        else
        {
            return string.Concat("_Ev",n-1);
        }
    }

    public void CreditsTo0()
    {
        credits = 0;
    }

    /// <summary>
    /// Spends one auto-battle point. Points are the whole intervals elapsed since autoBattleTs,
    /// capped at maxPoints; below the cap the timestamp advances one interval. With max 5, interval
    /// 600, now 10000 and ts 8000, 3 points become 2 with ts 8600. From a full bar, or when ts is
    /// 0, it is set so exactly maxPoints - 1 points remain.
    /// </summary>
    public void AutoBattleUsed()
    {
        AutoBattleData abd = GameDataManager.Instance.autoBattleData;
        int ts = Utils.GetTimestamp();
        if(autoBattleTs == 0)
        {
            autoBattleTs = ts-((abd.maxPoints-1)*abd.timeToNextPoint);
        }
        else
        {
            int autoBattlePoints = Mathf.FloorToInt((float)(ts-autoBattleTs)/abd.timeToNextPoint);
            autoBattlePoints = Mathf.Min(autoBattlePoints, abd.maxPoints);

            if(autoBattlePoints < abd.maxPoints)
            {
                autoBattleTs+=abd.timeToNextPoint;
            }
            else
            {
                autoBattleTs = ts-((abd.maxPoints-1)*abd.timeToNextPoint);
            }
        }   
    }

    public void RefillAutoBattle()
    {
        autoBattleTs = 0;
    }

    /// <summary>
    /// Distinct sectors holding at least one completed normal level, in the level data's
    /// enumeration order.
    /// </summary>
    public List<int> GetUnlockedSectors()
    {
        List<int> ret = new List<int>();
        foreach(KeyValuePair<int, LevelGeneratorData> kvp in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL])
        {
            if(availablePveMaps[PVEMode.NORMAL].ContainsKey(kvp.Value.levelId) && !ret.Contains(kvp.Value.sector))
            {
                ret.Add(kvp.Value.sector);
            }
        }
        return ret;
    }

    /// <summary>
    /// A level can be played when its id is at most one above the highest completed normal level;
    /// with nothing completed, only ids up to 1 qualify. The UNLOCK_ALL_RUINS flag allows every id.
    /// </summary>
    public bool CanPlayLevel(int id)
    {
        int maxPlayedLevel = 0;
        foreach(KeyValuePair<int,int> k in availablePveMaps[PVEMode.NORMAL])
        {
            if(k.Key > maxPlayedLevel)
            {
                maxPlayedLevel = k.Key;
            }
        }
        if(GlobalVariables.Map.UNLOCK_ALL_RUINS) return true;
        else return id <= maxPlayedLevel+1;
    }

    /// <summary>
    /// Splits the day into cardsIntervalPerDay windows of 86400 / N seconds using integer division,
    /// and truncates both timestamps to the start of their window. With N = 2 the window is 43200,
    /// so a last reset at 50000 falls in 43200 and now 90000 in 86400, and the list is cleared. A
    /// change of window clears the list, stores now and saves.
    /// </summary>
    public void CheckDeleteProgressDaily()
    {
        int ts = Utils.GetTimestamp();
        int cardsPerDayInterval = 86400/GameDataManager.Instance.cardsIntervalPerDay;
        int lastCleanedTruncatedTs = Mathf.FloorToInt((float)lastCleanedPilotCard/cardsPerDayInterval)*cardsPerDayInterval;
        int nowTruncatedTs = Mathf.FloorToInt((float)ts/cardsPerDayInterval)*cardsPerDayInterval;
        if(lastCleanedTruncatedTs != nowTruncatedTs)
        {
            ruinsGivenCardToday.Clear();
            lastCleanedPilotCard = ts;
            PlayerManager.Instance.player.SaveData();
            Debug.Log(string.Format("Deleting because {0} is different than {1}", lastCleanedTruncatedTs, nowTruncatedTs));
        }
    }

    /// <summary>
    /// Resets the daily list first when a new window has started, so a ruin from the previous
    /// window can grant a card again.
    /// </summary>
    public bool CanGiveCard(int ruin)
    {
        CheckDeleteProgressDaily();
        return !ruinsGivenCardToday.Contains(ruin);
    }

    /// <summary>
    /// Records the ruin once per window, since CanGiveCard rejects ruins already listed.
    /// </summary>
    public void AddRuinRewarded(int ruin)
    {
        CheckDeleteProgressDaily();
        if(CanGiveCard(ruin))
        {
            ruinsGivenCardToday.Add(ruin);
        }
    }

    /// <summary>
    /// Recomputed on each read as the sum of power over collected titans; separate from the
    /// server-provided totalTitanPower.
    /// </summary>
    public uint totalPower
    {
        get
        {
            uint ret = 0;
            foreach(Titan t in completedTitans.Values)
            {
                ret += t.power;
            }
            return ret;
        }
    }

    /// <summary>
    /// Counts the normal-mode levels of the sector that appear in availablePveMaps.
    /// </summary>
    public int GetCompletedLevelsForSector(int sector)
    {
        int cntr = 0;
        foreach(LevelGeneratorData d in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].Values)
        {
            if(d.sector == sector && availablePveMaps[PVEMode.NORMAL].ContainsKey(d.levelId))
            {
                cntr++;
            }
        }
        return cntr;
    }

    /// <summary>
    /// 0 when the player has no pilots.
    /// </summary>
    public int MaxPilotLevel()
    {
        int maxLevel = 0;
        foreach(PlayerPilot pp in pilots.Values)
        {
            maxLevel = Mathf.Max(pp.level, maxLevel);
        }
        return maxLevel;
    }

    /// <summary>
    /// Highest skill level among pilots of the class, or 0 when none exist.
    /// </summary>
    public int GetMaxSkillLevel(TitanClass titanClass)
    {
        int max = 0;
        foreach(PlayerPilot pp in pilots.Values)
        {
            if(pp.pilotData.titanClass == titanClass)
            {
                foreach(int skillLevel in pp.skills.Values)
                {
                    max = Mathf.Max(max, skillLevel);
                }
            }
        }
        return max;
    }

    /// <summary>
    /// Power is converted to int for the comparison; 0 when no collected titan of the class exists.
    /// </summary>
    public int GetMaxTitanPower(TitanClass titanClass)
    {
        int max = 0;
        foreach(Titan t in completedTitans.Values)
        {
            if(t.titanClass == titanClass && t.collected)
            {
                max = System.Math.Max(max, (int)t.power);
            }
        }
        return max;
    }

    /// <summary>
    /// Attaches a new part to the titan of its collection id, creating an uncollected titan under
    /// that id if needed. An empty slot is filled first (left arm before right) and reported as
    /// NEW. Otherwise a strictly rarer part replaces the weaker one in its slot and is reported as
    /// BETTER, with the old part's damage (arms) or armor (body, legs) returned. The part is added
    /// to titanParts either way, staying free when not attached. isJustAddedNewPart is only ever
    /// set to true, so the caller's initial value stands otherwise.
    /// </summary>
    public PieceCelebrationData AddTitanPart(PlayerTitanPart ptp, ref bool isJustAddedNewPart)
    {
        Debug.Log("Add part: " + ptp.titanPart.partType);
        PieceCelebrationType pType = PieceCelebrationType.NONE;

        TitanCollectionData tcd = GameDataManager.Instance.GetTitanCollectionData(ptp.titanPart.titanClass, ptp.titanPart.titanCategory, ptp.titanPart.attackType, ptp.titanPart.partModification);
        Titan t = null;
        if(titans.ContainsKey(tcd.id.ToString()))
        {
            t = titans[tcd.id.ToString()];
        }
        else
        {
            t = new Titan(ptp.titanPart.titanClass, false);
            titans.Add(tcd.id.ToString(), t);
            t.uid = tcd.id.ToString();
        }
        uint lastDamage = 0;
        bool hasAllPieces = t.HasAllPieces();
        bool hasChanged = true;

        // True when the titan was already complete and at full armor before this part, so the
        // armor can be raised to the new maximum below.
        bool titanIsDestroyed = t.HasAllPieces() && t.armor == t.stats.armor;

        // First time assigned. Titan does not have this part assigned yet.//
        
        if(ptp.titanPart.partType == TitanPartType.ARM && t.arm_left == null)
        {
            isJustAddedNewPart = true;
            t.arm_left = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.NEW;
        }
        else if(ptp.titanPart.partType == TitanPartType.ARM && t.arm_right == null)
        {
            isJustAddedNewPart = true;
            t.arm_right = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.NEW;
        }
        else if(ptp.titanPart.partType == TitanPartType.BODY && t.body == null)
        {
            isJustAddedNewPart = true;
            t.body = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.NEW;
        }
        else if(ptp.titanPart.partType == TitanPartType.LEGS && t.legs == null)
        {
            isJustAddedNewPart = true;
            t.legs = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.NEW;
        }

        /// Upgrade/Refresh part for an already assigned titan.//
        else if(ptp.titanPart.partType == TitanPartType.ARM)
        {
            // On equal arm rarities the left arm is replaced: with left 2, right 2 and a new part
            // of 3, the left goes. The right arm is replaced only when it is strictly weaker than
            // the left.
            if(t.arm_left.rarity <= t.arm_right.rarity && t.arm_left.rarity < ptp.rarity)
            {
                lastDamage = t.arm_left.damage; 
                t.arm_left.titan = null;
                t.arm_left = ptp;
                ptp.titan = t;
                pType = PieceCelebrationType.BETTER;
            }
            else if(t.arm_right.rarity < t.arm_left.rarity && t.arm_right.rarity < ptp.rarity)
            {
                lastDamage = t.arm_right.damage; 
                t.arm_right.titan = null;
                t.arm_right = ptp;
                ptp.titan = t;
                pType = PieceCelebrationType.BETTER;
            }
        }
        else if(ptp.titanPart.partType == TitanPartType.BODY && t.body.rarity < ptp.rarity)
        {
            lastDamage = t.body.armor;   
            t.body.titan = null;
            t.body = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.BETTER;
        }
        else if(ptp.titanPart.partType == TitanPartType.LEGS && t.legs.rarity < ptp.rarity)
        {
            lastDamage = t.legs.armor; 
            t.legs.titan = null;
            t.legs = ptp;
            ptp.titan = t;
            pType = PieceCelebrationType.BETTER;
        }
        else
        {
            hasChanged = false;
        }

        // Stats are recalculated only for a complete titan; a titan that was at full armor keeps
        // full armor under its new maximum.
        if(t.HasAllPieces())
        {
            t.CalculateStats();
            if(titanIsDestroyed)
            {
                t.armor = t.stats.armor;
            }
        }

        // The part's uid must not already be a key, so ids should come from GetNextPieceID.
        titanParts.Add(ptp.uid, ptp);

        if(hasChanged && !modifiedCollections.Contains(tcd.id))
        {
            modifiedCollections.Add(tcd.id);
        }
        if(hasChanged && !modifiedTitanParts.Contains(ptp.uid))
        {
            modifiedTitanParts.Add(ptp.uid);
        }
        bool hasAllPiecesNow = t.HasAllPieces();
        // Completing the titan with this part overrides NEW or BETTER with TITAN_COMPLETED.
        if(!hasAllPieces && hasAllPiecesNow) 
        {
            pType = PieceCelebrationType.TITAN_COMPLETED;
        }

        PieceCelebrationData pcd = new PieceCelebrationData(pType, lastDamage, ptp);
        return pcd;
    }

    /// <summary>
    /// True when some pilot of the class has no titan; each pilot's name is logged as it is
    /// checked.
    /// </summary>
    public bool CheckFreePilot(TitanClass tc)
    {
        foreach(PlayerPilot pp in pilots.Values)
        {
            Debug.Log(pp.name);
            if(pp.pilotData.titanClass == tc && pp.titan == null)
            {
                return true;
            }
        }
        return false;
    }
}
