/*
 * Models one titan built from four part slots and derives its stats, power, costs, level and
 * repair or assembly timers from those parts, from the game tables in GameDataManager, and from
 * the local player in PlayerManager or an EnemyPlayer. The usual pipeline sets xp, runs
 * SetLevelForXP for level and rank, runs CheckBonuses to pick set bonuses, then runs
 * CalculateStats. CalculateStats sums part stats, applies bonus multipliers, level and pilot
 * bonuses, and ends with CalculatePower and CalculateCost. Current armor is stored apart from the
 * maximum in stats.armor and is clamped to it, so it must be set after stats are computed. Fuse,
 * RankUp and FusedTitan work on clones and write back to the instance stored in player.titans only
 * on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;
using GreenerGames;
using UnityEngine;

public class Titan
{
    /// <summary>
    /// Timestamp at which assembly completes, set by StartAssembling as now plus cost[3]; -1 when
    /// no assembly timer is running.
    /// </summary>
    public int collect = -1;
    public TitanClass titanClass;

    /// <summary>
    /// Part slots; null means the slot is empty, and every stat sum treats a null slot as
    /// contributing nothing.
    /// </summary>
    public PlayerTitanPart body;
    public PlayerTitanPart legs;
    public PlayerTitanPart arm_left;
    public PlayerTitanPart arm_right;

    /// <summary>
    /// Written out by CreateJSONData; -1 unless a caller assigns it.
    /// </summary>
    public int team = -1;

    /// <summary>
    /// Output of GetPower on the summed damage and armor; it selects the assembler cost row and the
    /// repair cost tier.
    /// </summary>
    public uint power;

    /// <summary>
    /// False while an assembly is pending; assembling is true only when all four parts are present
    /// and this is false.
    /// </summary>
    public bool collected = false;

    /// <summary>
    /// Backing field for xp; Fuse and RankUp write it directly and then call SetLevelForXP so level
    /// and rank follow.
    /// </summary>
    public uint _xp = 1;
    public uint _level;

    /// <summary>
    /// Row taken from assemblerCosts by CalculateCost: entry 0 is the power threshold that selected
    /// it, and entry 3 is added to the current timestamp to set collect.
    /// </summary>
    public int[] cost;

    /// <summary>
    /// Current armor; the armor getter clamps it to stats.armor and writes the clamped value back.
    /// </summary>
    private uint _armor;
    /// <summary>
    /// 0 when not repairing, -1 when the saved end value was empty, otherwise the timestamp at
    /// which a timed repair ends; any positive value zeroes the first two repairCost entries.
    /// </summary>
    public int endRepairTs = 0;

    /// <summary>
    /// When true, part and pilot lookups use enemyPlayer instead of the local player.
    /// </summary>
    public bool enemy;
    public EnemyPlayer enemyPlayer;

    /// <summary>
    /// Set by SetRank; it selects the "rank_N" columns in the level bonus tables and the xp cap
    /// used by Fuse.
    /// </summary>
    public int rank = 1;
    public uint maxLevel = 0u;
    /// <summary>
    /// Shared by every instance; built on the first Fuse call to map the rank cap keys in the const
    /// table to switch cases.
    /// </summary>
    private static Dictionary<string, int> lp;
    public bool _defenderAlliance = false;
    private bool _defender = false;

    /// <summary>
    /// Supplies the class base movement speed that CalculateMovementSpeed starts from.
    /// </summary>
    public StatsByClass baseStatsByClass;

    /// <summary>
    /// Key of this titan in player.titans; it is also parsed as an int to index titanTypes, so it
    /// must be numeric wherever titanData is read.
    /// </summary>
    public string uid;
    /// <summary>
    /// Matched against cloned battle pilots by the pilot getter; only CreateForPve assigns it here.
    /// </summary>
    public string uidSpecific;

    /// <summary>
    /// Derived totals; stats.armor is the maximum armor, distinct from the current armor property.
    /// </summary>
    public TitanStats stats;

    //cost
    public int[] fuseCost = new int[2];

    /// <summary>
    /// Rebuilt by CheckBonuses; each entry multiplies damage, armor and speed and adds to both
    /// resistances.
    /// </summary>
    public List<TitanBonus> bonuses = new List<TitanBonus>();

    /// <summary>
    /// Leaves every field at its default, including null stats and baseStatsByClass, so those must
    /// be assigned before any Calculate method runs.
    /// </summary>
    public Titan()
    {
    }

    /// <summary>
    /// Creates a titan with no parts; with setId false, uid stays null for the caller to assign.
    /// </summary>
    public Titan(TitanClass tc, bool setId = true)
    {
        titanClass = tc;

        baseStatsByClass = GameDataManager.Instance.statsByClass[tc];

        if (setId)
        {
            this.uid = PlayerManager.Instance.player.GetNextTitanID();
        }

        // Level and rank are derived right after xp is set because later stat steps read them.
        this.xp = GameDataManager.Instance.GetGlobal(GLOBAL.INITIAL_XP).asUInt;
        this.SetLevelForXP();

        stats = new TitanStats();

        // Power and cost come from the fresh, part-less stats here; they are recomputed once parts
        // are attached.
        this.CalculatePower();
    }

    /// <summary>
    /// Rebuilds a saved titan of the local player: aUid indexes titanTypes as an int, and each part
    /// slot in the JSON holds a part uid, or an empty string for an empty slot.
    /// </summary>
    public Titan(string aUid, JSONClass objTitan)
    {
        TitanCollectionData titanType = GameDataManager.Instance.titanTypes[int.Parse(aUid)];

        this.titanClass = titanType.titanClass;

        this.uid = aUid;

        stats = new TitanStats();

        string partUID = objTitan["arml"].Value;

        // enemy still has its default false in this constructor, so parts are always taken from
        // the local player's inventory.
        ObmelorDictionary<string, PlayerTitanPart> allPartsInCloudPlayerInventory = !enemy
            ? PlayerManager.Instance.player.GetTitanParts()
            : enemyPlayer.GetTitanParts();

        if (!string.IsNullOrEmpty(partUID))
        {
            arm_left = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["armr"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            arm_right = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["body"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            body = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["legs"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            legs = allPartsInCloudPlayerInventory[partUID];
        }

        // xp and level have to be in place before the stat steps because CalculateLevelBonus loops
        // on level and reads rank.
        xp = objTitan["xp"].asUInt;
        SetLevelForXP();

        baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];

        // CheckBonuses already ends with CalculateStats, which itself runs CalculatePower and
        // CalculateCost, so the following calls recompute the same values.
        CheckBonuses();
        CalculateStats();
        CalculatePower();
        CalculateCost();

        // Runs after the stats because the current armor read from JSON is clamped to stats.armor,
        // and a finished or missing repair sets armor to that maximum.
        SetRepairingState(objTitan);
        this.SetCollectionState(objTitan);
    }

    /// <summary>
    /// Same as the constructor above, except that the enemy fields are set first, so part lookups
    /// here and later pilot lookups go to enemyPayerObj.
    /// </summary>
    public Titan(string aUid, JSONClass objTitan, Boolean isEnemy, EnemyPlayer enemyPayerObj)
    {
        enemy = isEnemy;
        enemyPlayer = enemyPayerObj;

        TitanCollectionData titanType = GameDataManager.Instance.titanTypes[int.Parse(aUid)];

        this.titanClass = titanType.titanClass;

        this.uid = aUid;

        stats = new TitanStats();

        string partUID = objTitan["arml"].Value;

        ObmelorDictionary<string, PlayerTitanPart> allPartsInCloudPlayerInventory = !enemy
            ? PlayerManager.Instance.player.GetTitanParts()
            : enemyPlayer.GetTitanParts();
        if (!string.IsNullOrEmpty(partUID))
        {
            arm_left = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["armr"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            arm_right = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["body"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            body = allPartsInCloudPlayerInventory[partUID];
        }

        partUID = objTitan["legs"].Value;
        if (!string.IsNullOrEmpty(partUID))
        {
            legs = allPartsInCloudPlayerInventory[partUID];
        }

        xp = objTitan["xp"].asUInt;
        SetLevelForXP();

        baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];

        CheckBonuses();
        CalculateStats();
        CalculatePower();
        CalculateCost();

        SetRepairingState(objTitan);
        this.SetCollectionState(objTitan);
    }

    /// <summary>
    /// Parses uid on every read, so a non-numeric uid makes this throw.
    /// </summary>
    public TitanCollectionData titanData
    {
        get { return GameDataManager.Instance.titanTypes[int.Parse(uid)]; }
    }

    /// <summary>
    /// Returns power unchanged, because CalculatePilotBonus has already folded the pilot's stats in
    /// before power is computed.
    /// </summary>
    public uint withPilotPower
    {
        get
        {
            return power;
        }
    }

    public TitanStats withPilotStats
    {
        get
        {
            return stats;
        }
    }

    public Boolean assembling
    {
        get
        {
            return HasAllPieces() && !collected;
        }
    }

    public uint level
    {
        get { return _level; }
        set { _level = value; }
    }

    public uint xp
    {
        get { return _xp; }
        set { _xp = value; }
    }

    /// <summary>
    /// Finds this instance's key in player.titans by reference equality and adds it to
    /// titansDefendersAlliance once, or removes it; an instance not stored in player.titans, such
    /// as a clone, leaves the list unchanged. Unlike defender, no command is sent.
    /// </summary>
    public Boolean defenderAlliance
    {
        get { return _defenderAlliance; }
        set
        {
            if (value)
            {
                foreach (var pair in PlayerManager.Instance.player.titans)
                {
                    if (pair.Value == this)
                    {
                        if (!PlayerManager.Instance.player.titansDefendersAlliance.Contains(pair.Key))
                        {
                            PlayerManager.Instance.player.titansDefendersAlliance.Add(pair.Key);
                        }

                        break;
                    }
                }
            }
            else
            {
                foreach (var pair in PlayerManager.Instance.player.titans)
                {
                    if (pair.Value == this)
                    {
                        PlayerManager.Instance.player.titansDefendersAlliance.Remove(pair.Key);
                        break;
                    }
                }
            }

            _defenderAlliance = value;
        }
    }

    /// <summary>
    /// The getter reports true for an alliance defender even when _defender is false.
    /// </summary>
    public Boolean defender
    {
        get
        {
            if (defenderAlliance)
                return true;
            return _defender;
        }
        set
        {
            // For the local player only, the key is added to or removed from titansDefenders. The
            // full list is sent only when membership actually changed. For example, with defenders
            // {"3","7"}, setting true on the titan keyed "7" sends nothing, while setting it false
            // sends [3]. Every key must parse as an int.
            if (!enemy)
            {
                Boolean toCommand = false;
                if (value)
                {
                    foreach (var pair in PlayerManager.Instance.player.titans)
                    {
                        if (pair.Value == this)
                        {
                            if (!PlayerManager.Instance.player.titansDefenders.Contains(pair.Key))
                            {
                                toCommand = true;
                                PlayerManager.Instance.player.titansDefenders.Add(pair.Key);
                            }

                            break;
                        }
                    }
                }
                else
                {
                    foreach (var pair in PlayerManager.Instance.player.titans)
                    {
                        if (pair.Value == this)
                        {
                            if (PlayerManager.Instance.player.titansDefenders.Contains(pair.Key))
                                toCommand = true;
                            PlayerManager.Instance.player.titansDefenders.Remove(pair.Key);
                            break;
                        }
                    }
                }

                List<int> titans = new List<int>();
                foreach (String uid in PlayerManager.Instance.player.titansDefenders)
                {
                    titans.Add(Int32.Parse(uid));
                }

                if (toCommand)
                {
                    CommandManager.Instance.SendTitansDefendingCommand(titans);
                }
            }

            // The backing flag is stored even for enemy titans, where the player lists are not
            // touched.
            _defender = value;
        }
    }

    /// <summary>
    /// Returns the instance stored under the same uid, which may be this object or a different one
    /// when this is a clone or preview; null when uid is empty or not stored.
    /// </summary>
    public Titan originalTitan
    {
        get { return !string.IsNullOrEmpty(uid) && PlayerManager.Instance.player.titans.ContainsKey(uid) ? PlayerManager.Instance.player.titans[uid] : null; }
    }

    /// <summary>
    /// Battle clones are searched first by uidSpecific; otherwise the first pilot of the owning
    /// player whose titan has the same uid is returned, or null when there is none. The search runs
    /// on every read.
    /// </summary>
    public PlayerPilot pilot
    {
        get
        {
            if (MegaManagerBattle.instance != null && MegaManagerBattle.pilotsCloned != null)
            {
                foreach (PlayerPilot playerCloned in MegaManagerBattle.pilotsCloned)
                {
                    if (playerCloned.titan.uidSpecific == this.uidSpecific)
                    {
                        return playerCloned;
                    }
                }
            }

            ICollection<PlayerPilot> collection = enemy ? enemyPlayer.pilots.Values : PlayerManager.Instance.player.pilots.Values;
            foreach (PlayerPilot pilot in collection)
            {
                if (pilot.titan != null && pilot.titan.uid == this.uid) return pilot;
            }

            return null;
        }
    }

    /// <summary>
    /// Scales each cost between its min and max by the missing armor fraction: with stats.armor 200
    /// and armor 50 the fraction is 0.75, so a min of 10 and a max of 50 give 40. Returns null when
    /// armor is full, which also covers a maximum of 0 before any division happens.
    /// </summary>
    public Int32[] repairCost
    {
        get
        {
            var repairCost = this.GetRepairCost();
            if (repairCost == null) return null;

            var t = Mathf.RoundToInt(Mathf.Lerp(repairCost.t_min, repairCost.t_max, (1.0f - armor / (float)stats.armor)));
            var u = Mathf.RoundToInt(Mathf.Lerp(repairCost.u_min, repairCost.u_max, (1.0f - armor / (float)stats.armor)));
            var timp = repairCost.time;

            // While a timed repair is running, the first two entries are zeroed and only the time
            // entry is kept.
            if (endRepairTs > 0)
            {
                t = 0;
                u = 0;
            }

            return new[] { t, u, timp };
        }
    }

    public uint armor
    {
        get
        {
            if (_armor > stats.armor)
            {
                _armor = stats.armor;
            }

            return _armor;
        }
        set { _armor = value; }
    }

    /// <summary>
    /// True only when exactly one of the four slots is empty; a full titan or one missing two or
    /// more parts gives false.
    /// </summary>
    public Boolean HasOneMissingPart()
    {
        if (body == null && arm_left != null && arm_right != null && legs != null) return true;
        if (body != null && arm_left == null && arm_right != null && legs != null) return true;
        if (body != null && arm_left != null && arm_right == null && legs != null) return true;
        if (body != null && arm_left != null && arm_right != null && legs == null) return true;

        return false;
    }

    /// <summary>
    /// Copies the part references rather than the parts, so the clone and the source share the same
    /// PlayerTitanPart objects. Current armor, endRepairTs, collect and uidSpecific are not copied,
    /// so the clone starts with zero current armor.
    /// </summary>
    public Titan Clone()
    {
        Titan clone = new Titan(titanClass);
        clone.uid = uid;
        clone.body = body;
        clone.legs = legs;
        clone.arm_left = arm_left;
        clone.arm_right = arm_right;
        // These setters search player.titans by reference; the new clone is never found there, so
        // they only set the clone's flags and send no defender command.
        clone.defender = defender;
        clone.defenderAlliance = defenderAlliance;
        clone.xp = xp;
        SetLevelForXP();
        // CheckBonuses runs CalculateStats, which first sets the clone's level and rank from the
        // xp copied just above.
        clone.CheckBonuses();
        clone.CalculateStats();
        clone.CalculatePower();
        clone.CalculateCost();
        clone.collected = collected;
        return clone;
    }

    /// <summary>
    /// Reading the saved state: an "armor" key means no repair is pending and gives the current
    /// armor, capped to the maximum. Without it, an empty "end" gives -1 with zero armor, an "end"
    /// at or after now means a repair is still running with zero armor, and an end in the past or
    /// no end means fully repaired. For example, end = now minus 10 sets armor to stats.armor.
    /// </summary>
    public void SetRepairingState(JSONClass objTitan)
    {
        if (objTitan.ContainsKey("armor"))
        {
            armor = objTitan["armor"].asUInt;
            if (armor > stats.armor)
            {
                armor = stats.armor;
            }

            endRepairTs = 0;
        }
        else
        {
            if ((objTitan.ContainsKey("end") && string.IsNullOrEmpty(objTitan["end"])))
            {
                endRepairTs = -1;
                armor = 0;
            }
            else if (objTitan.ContainsKey("end") && objTitan["end"].AsInt >= Utils.GetTimestamp())
            {
                endRepairTs = objTitan["end"].AsInt;
                armor = 0;
            }
            else
            {
                endRepairTs = 0;
                armor = stats.armor;
            }
        }
    }

    /// <summary>
    /// A missing "collect" key marks the titan as collected. A present but empty value leaves it
    /// uncollected with collect -1. A present value leaves it uncollected with that completion
    /// timestamp.
    /// </summary>
    public void SetCollectionState(JSONClass obj)
    {
        if (obj.ContainsKey("collect"))
        {
            if (obj["collect"] != null && !string.IsNullOrEmpty(obj["collect"].Value))
            {
                this.collect = obj["collect"].AsInt;
            }
            else
            {
                this.collect = -1;
            }
        }
        else
        {
            this.collected = true;
        }
    }

    /// <summary>
    /// Builds a display-only titan from an alliance record. Class, modification and category
    /// strings are matched against the lowercase enum names, and any unmatched string stays COUNT.
    /// Each part is created with minimum stats, and the record's own armor and damage replace any
    /// computed values.
    /// </summary>
    public static Titan CreateForAlliance(SimpleJSON.JSONClass objTitan)
    {
        string titanClassString = objTitan["class"].Value;
        var titanClass = TitanClass.COUNT;
        if (titanClassString == TitanClass.RANGED.ToString().ToLower())
        {
            titanClass = TitanClass.RANGED;
        }
        else if (titanClassString == TitanClass.SUPPORT.ToString().ToLower())
        {
            titanClass = TitanClass.SUPPORT;
        }
        else if (titanClassString == TitanClass.TANK.ToString().ToLower())
        {
            titanClass = TitanClass.TANK;
        }
        else if (titanClassString == TitanClass.HEALER.ToString().ToLower())
        {
            titanClass = TitanClass.HEALER;
        }

        String titanBodyModificationString = objTitan["body"].AsObject["mod"].Value;
        TitanPartModification titanBodyModification = TitanPartModification.COUNT;
        if (titanBodyModificationString == TitanPartModification.X.ToString().ToLower())
        {
            titanBodyModification = TitanPartModification.X;
        }
        else if (titanBodyModificationString == TitanPartModification.Y.ToString().ToLower())
        {
            titanBodyModification = TitanPartModification.Y;
        }
        else if (titanBodyModificationString == TitanPartModification.Z.ToString().ToLower())
        {
            titanBodyModification = TitanPartModification.Z;
        }

        String titanBodyCategoryString = objTitan["body"].AsObject["cat"].Value;
        TitanCategory titanBodyCategory = TitanCategory.COUNT;
        if (titanBodyCategoryString == TitanCategory.BASIC.ToString().ToLower())
        {
            titanBodyCategory = TitanCategory.BASIC;
        }
        else if (titanBodyCategoryString == TitanCategory.PRO.ToString().ToLower())
        {
            titanBodyCategory = TitanCategory.PRO;
        }
        else if (titanBodyCategoryString == TitanCategory.ELITE.ToString().ToLower())
        {
            titanBodyCategory = TitanCategory.ELITE;
        }

        String titanLegsModificationString = objTitan["legs"].AsObject["mod"].Value;
        TitanPartModification titanLegsModification = TitanPartModification.COUNT;
        if (titanLegsModificationString == TitanPartModification.X.ToString().ToLower())
        {
            titanLegsModification = TitanPartModification.X;
        }
        else if (titanLegsModificationString == TitanPartModification.Y.ToString().ToLower())
        {
            titanLegsModification = TitanPartModification.Y;
        }
        else if (titanLegsModificationString == TitanPartModification.Z.ToString().ToLower())
        {
            titanLegsModification = TitanPartModification.Z;
        }

        String titanLegsCategoryString = objTitan["legs"].AsObject["cat"].Value;
        TitanCategory titanLegsCategory = TitanCategory.COUNT;
        if (titanLegsCategoryString == TitanCategory.BASIC.ToString().ToLower())
        {
            titanLegsCategory = TitanCategory.BASIC;
        }
        else if (titanLegsCategoryString == TitanCategory.PRO.ToString().ToLower())
        {
            titanLegsCategory = TitanCategory.PRO;
        }
        else if (titanLegsCategoryString == TitanCategory.ELITE.ToString().ToLower())
        {
            titanLegsCategory = TitanCategory.ELITE;
        }

        String titanArmLeftModificationString = objTitan["arml"].AsObject["mod"].Value;
        TitanPartModification titanArmLeftModification = TitanPartModification.COUNT;
        if (titanArmLeftModificationString == TitanPartModification.X.ToString().ToLower())
        {
            titanArmLeftModification = TitanPartModification.X;
        }
        else if (titanArmLeftModificationString == TitanPartModification.Y.ToString().ToLower())
        {
            titanArmLeftModification = TitanPartModification.Y;
        }
        else if (titanArmLeftModificationString == TitanPartModification.Z.ToString().ToLower())
        {
            titanArmLeftModification = TitanPartModification.Z;
        }

        String titanArmLeftCategoryString = objTitan["arml"].AsObject["cat"].Value;
        TitanCategory titanArmLeftCategory = TitanCategory.COUNT;
        if (titanArmLeftCategoryString == TitanCategory.BASIC.ToString().ToLower())
        {
            titanArmLeftCategory = TitanCategory.BASIC;
        }
        else if (titanArmLeftCategoryString == TitanCategory.PRO.ToString().ToLower())
        {
            titanArmLeftCategory = TitanCategory.PRO;
        }
        else if (titanArmLeftCategoryString == TitanCategory.ELITE.ToString().ToLower())
        {
            titanArmLeftCategory = TitanCategory.ELITE;
        }

        String titanArmRighttModificationString = objTitan["armr"].AsObject["mod"].Value;
        TitanPartModification titanArmRightModification = TitanPartModification.COUNT;
        if (titanArmRighttModificationString == TitanPartModification.X.ToString().ToLower())
        {
            titanArmRightModification = TitanPartModification.X;
        }
        else if (titanArmRighttModificationString == TitanPartModification.Y.ToString().ToLower())
        {
            titanArmRightModification = TitanPartModification.Y;
        }
        else if (titanArmRighttModificationString == TitanPartModification.Z.ToString().ToLower())
        {
            titanArmRightModification = TitanPartModification.Z;
        }

        String titanArmRightCategoryString = objTitan["armr"].AsObject["cat"].Value;
        TitanCategory titanArmRightCategory = TitanCategory.COUNT;
        if (titanArmRightCategoryString == TitanCategory.BASIC.ToString().ToLower())
        {
            titanArmRightCategory = TitanCategory.BASIC;
        }
        else if (titanArmRightCategoryString == TitanCategory.PRO.ToString().ToLower())
        {
            titanArmRightCategory = TitanCategory.PRO;
        }
        else if (titanArmRightCategoryString == TitanCategory.ELITE.ToString().ToLower())
        {
            titanArmRightCategory = TitanCategory.ELITE;
        }

        Titan t = new Titan(titanClass);
        t.uid = "99999";
        t.stats = new TitanStats();

        // Body and legs are always created with the "ranged" argument; only the arms vary it.
        var titanBody = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.BODY, titanClass, titanBodyModification, titanBodyCategory, "ranged");
        var titanLegs = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.LEGS, titanClass, titanLegsModification, titanLegsCategory, "ranged");
        PlayerTitanPart titanArmRight = new PlayerTitanPart();
        PlayerTitanPart titanArmLeft = new PlayerTitanPart();
        // The arm types follow which damage values are positive: ranged only gives two ranged
        // arms, both gives a ranged right and a melee left arm, and melee only gives two melee
        // arms. When neither is positive, both arms stay plain new PlayerTitanPart objects.
        Boolean assemblerDmgMelee = objTitan["dmgm"].AsInt > 0;
        Boolean assemblerDmgRanged = objTitan["dmgr"].AsInt > 0;

        if (assemblerDmgRanged && !assemblerDmgMelee)
        {
            titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmRightModification, titanArmRightCategory, "ranged");
            titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmLeftModification, titanArmLeftCategory, "ranged");
        }
        else if (assemblerDmgRanged && assemblerDmgMelee)
        {
            titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmRightModification, titanArmRightCategory, "ranged");
            titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmLeftModification, titanArmLeftCategory, "melee");
        }
        else if (!assemblerDmgRanged)
        {
            if (assemblerDmgMelee)
            {
                titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmRightModification, titanArmRightCategory, "melee");
                titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanArmLeftModification, titanArmLeftCategory, "melee");
            }
        }

        t.body = titanBody;
        t.legs = titanLegs;
        t.arm_left = titanArmLeft;
        t.arm_right = titanArmRight;
        // The placeholder uid is replaced by the collection id found from class, body category,
        // right arm attack type and body modification.
        t.uid = GameDataManager.Instance.GetTitanCollectionData(titanClass, t.body.titanPart.titanCategory, t.arm_right.titanPart.attackType,
            t.body.titanPart.partModification).id.ToString();
        t.baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];

        // Stats are copied from the record instead of calculated, and current armor is set to
        // full. No bonuses are checked, and power and cost keep the values the constructor
        // computed before these stats were set.
        t.stats.armor = objTitan["armor"].asUInt;
        t.stats.meleeDamage = objTitan["dmgm"].asUInt;
        t.stats.rangeDamage = objTitan["dmgr"].asUInt;
        t.armor = t.stats.armor;

        // With the bonus list empty, this sets movement speed to the class base speed.
        t.CalculateMovementSpeed();
        return t;
    }

    /// <summary>
    /// Same construction as CreateForAlliance, but one modification and category at the top level
    /// of the record apply to all four parts, and uidSpecific is also set.
    /// </summary>
    public static Titan CreateForPve(SimpleJSON.JSONClass objTitan)
    {
        string titanClassString = objTitan["class"].Value;
        var titanClass = TitanClass.COUNT;
        if (titanClassString == TitanClass.RANGED.ToString().ToLower())
        {
            titanClass = TitanClass.RANGED;
        }
        else if (titanClassString == TitanClass.SUPPORT.ToString().ToLower())
        {
            titanClass = TitanClass.SUPPORT;
        }
        else if (titanClassString == TitanClass.TANK.ToString().ToLower())
        {
            titanClass = TitanClass.TANK;
        }
        else if (titanClassString == TitanClass.HEALER.ToString().ToLower())
        {
            titanClass = TitanClass.HEALER;
        }

        String titanModificationString = objTitan["mod"].Value;
        TitanPartModification titanModification = TitanPartModification.COUNT;
        if (titanModificationString == TitanPartModification.X.ToString().ToLower())
        {
            titanModification = TitanPartModification.X;
        }
        else if (titanModificationString == TitanPartModification.Y.ToString().ToLower())
        {
            titanModification = TitanPartModification.Y;
        }
        else if (titanModificationString == TitanPartModification.Z.ToString().ToLower())
        {
            titanModification = TitanPartModification.Z;
        }

        String titanCategoryString = objTitan["cat"].Value;
        TitanCategory titanCategory = TitanCategory.COUNT;
        if (titanCategoryString == TitanCategory.BASIC.ToString().ToLower())
        {
            titanCategory = TitanCategory.BASIC;
        }
        else if (titanCategoryString == TitanCategory.PRO.ToString().ToLower())
        {
            titanCategory = TitanCategory.PRO;
        }
        else if (titanCategoryString == TitanCategory.ELITE.ToString().ToLower())
        {
            titanCategory = TitanCategory.ELITE;
        }

        Titan t = new Titan(titanClass);
        t.stats = new TitanStats();

        var titanBody = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.BODY, titanClass, titanModification, titanCategory, "ranged");
        var titanLegs = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.LEGS, titanClass, titanModification, titanCategory, "ranged");
        PlayerTitanPart titanArmRight = new PlayerTitanPart();
        PlayerTitanPart titanArmLeft = new PlayerTitanPart();
        Boolean assemblerDmgMelee = objTitan["dmgm"].AsInt > 0;
        Boolean assemblerDmgRanged = objTitan["dmgr"].AsInt > 0;

        if (assemblerDmgRanged && !assemblerDmgMelee)
        {
            titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "ranged");
            titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "ranged");
        }
        else if (assemblerDmgRanged && assemblerDmgMelee)
        {
            titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "ranged");
            titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "melee");
        }
        else if (!assemblerDmgRanged)
        {
            if (assemblerDmgMelee)
            {
                titanArmRight = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "melee");
                titanArmLeft = PlayerTitanPart.CreateCloudTitanPartMinStats(TitanPartType.ARM, titanClass, titanModification, titanCategory, "melee");
            }
        }

        t.body = titanBody;
        t.legs = titanLegs;
        t.arm_left = titanArmLeft;
        t.arm_right = titanArmRight;
        t.uid = GameDataManager.Instance.GetTitanCollectionData(titanClass, t.body.titanPart.titanCategory,
            t.arm_right.titanPart.attackType, t.body.titanPart.partModification).id.ToString();
        // The pilot getter compares cloned battle pilots against this value.
        t.uidSpecific = (GameDataManager.Instance.GetTitanCollectionData(titanClass, t.body.titanPart.titanCategory,
                    t.arm_right.titanPart.attackType, t.body.titanPart.partModification).id + 1000)
                .ToString(); //Se suma 1000 para que los UID del titan de pve no choquen con el titan del usuario
        t.baseStatsByClass = GameDataManager.Instance.statsByClass[titanClass];

        t.stats.armor = objTitan["armor"].asUInt;
        t.stats.meleeDamage = objTitan["dmgm"].asUInt;
        t.stats.rangeDamage = objTitan["dmgr"].asUInt;
        t.armor = t.stats.armor;

        t.CalculateMovementSpeed();
        return t;
    }

    /// <summary>
    /// Order matters: the six base steps overwrite their stat from parts and bonuses, then the
    /// level and pilot steps build on those results, and power and cost read the finished totals.
    /// Running the level or pilot step again without the base steps would apply them twice.
    /// </summary>
    public void CalculateStats()
    {
        SetLevelForXP();
        CalculateRangeDamage();
        CalculateMeleeDamage();
        CalculateArmor();
        CalculateMovementSpeed();
        CalculateEnergyResistance();
        CalculateBalistincResistance();
        CalculateLevelBonus();
        CalculatePilotBonus();
        CalculatePower();
        CalculateCost();
    }

    /// <summary>
    /// Applies the current rank's factor once per level above 1, rounding after each step. For
    /// example, at level 3 with a factor of 1.1, armor goes 100, then 110, then 121. Resistances
    /// instead add a fixed amount per level. Lookups use the body's lowercase category, plus its
    /// modification for resistances, so body must be set whenever level is above 1.
    /// </summary>
    public void CalculateLevelBonus()
    {
        for (int i = 1; i < level; i++)
        {
            String levelCategoryString = String.Format("{0}", body.titanPart.titanCategory.ToString().ToLower());
            stats.armor = (uint)Mathf.RoundToInt((float)GameDataManager.Instance.objFuse["armor"].AsObject[levelCategoryString].AsObject["rank_" + rank].AsFloat *
                                                 stats.armor);
            stats.meleeDamage = (uint)Mathf.RoundToInt((float)GameDataManager.Instance.objFuse["dmg"].AsObject[levelCategoryString].AsObject["rank_" + rank]
                .AsFloat * stats.meleeDamage);
            stats.rangeDamage = (uint)Mathf.RoundToInt((float)GameDataManager.Instance.objFuse["dmg"].AsObject[levelCategoryString].AsObject["rank_" + rank]
                .AsFloat * stats.rangeDamage);

            String levelString = String.Format("{0}_{1}", body.titanPart.titanCategory.ToString().ToLower(), body.titanPart.partModification
                .ToString().ToLower());
            stats.energyResistance += GameDataManager.Instance.objFuse["rese"].AsObject[levelString].AsObject["rank_" + rank].AsFloat;
            stats.balisticResistance += GameDataManager.Instance.objFuse["resb"].AsObject[levelString].AsObject["rank_" + rank].AsFloat;
        }
    }

    /// <summary>
    /// Pilot damage goes to melee when melee is nonzero, otherwise to ranged, and never to both.
    /// Whether armor was full is captured before the maximum rises: a full titan at 300 with a
    /// pilot bonus of 20 ends at 320/320, while one at 250 stays at 250/320.
    /// </summary>
    public void CalculatePilotBonus()
    {
        if (pilot != null)
        {
            Boolean armorFull = armor == stats.armor;
            if (stats.meleeDamage != 0)
            {
                stats.meleeDamage += (uint)pilot.GetDamageStat();
            }
            else if (stats.rangeDamage != 0)
            {
                stats.rangeDamage += (uint)pilot.GetDamageStat();
            }

            stats.armor += (uint)pilot.GetArmorStat();
            if (armorFull)
            {
                armor = stats.armor;
            }

            stats.movementSpeed += (uint)pilot.GetSpeedStat();
        }


        // Also runs without a pilot, so current armor never exceeds a lowered maximum.
        if (armor > stats.armor)
        {
            armor = stats.armor;
        }
    }

    /// <summary>
    /// Sums ranged arm damage and then multiplies by each bonus factor in turn, rounding each time.
    /// For example, 40 + 60 = 100, and bonuses of 1.1 and 1.2 give 110 and then 132.
    /// </summary>
    public void CalculateRangeDamage()
    {
        uint baseDamage = 0;
        if (arm_left != null && arm_left.titanPart.attackType == AttackType.RANGED) baseDamage += arm_left.damage;
        if (arm_right != null && arm_right.titanPart.attackType == AttackType.RANGED) baseDamage += arm_right.damage;
        foreach (TitanBonus bonus in bonuses)
        {
            baseDamage = (uint)Mathf.RoundToInt(baseDamage * bonus.stats.rangeDamage);
        }

        stats.rangeDamage = baseDamage;
    }

    public void CalculateMeleeDamage()
    {
        uint baseDamage = 0;
        if (arm_left != null && arm_left.titanPart.attackType == AttackType.MELEE) baseDamage += arm_left.damage;
        if (arm_right != null && arm_right.titanPart.attackType == AttackType.MELEE) baseDamage += arm_right.damage;
        foreach (TitanBonus bonus in bonuses)
        {
            baseDamage = (uint)Mathf.RoundToInt(baseDamage * bonus.stats.meleeDamage);
        }

        stats.meleeDamage = baseDamage;
    }

    /// <summary>
    /// Sums armor from all present parts, then applies the bonus multipliers in the same way as
    /// damage.
    /// </summary>
    public void CalculateArmor()
    {
        uint baseArmor = 0;
        baseArmor += arm_left == null ? 0 : arm_left.armor;
        baseArmor += arm_right == null ? 0 : arm_right.armor;
        baseArmor += body == null ? 0 : body.armor;
        baseArmor += legs == null ? 0 : legs.armor;
        foreach (TitanBonus bonus in bonuses)
        {
            baseArmor = (uint)Mathf.RoundToInt(baseArmor * bonus.stats.armor);
        }

        stats.armor = baseArmor;
    }

    /// <summary>
    /// Parts do not affect speed; only the class base and the bonus multipliers do.
    /// </summary>
    public void CalculateMovementSpeed()
    {
        uint baseMovementSpeed = baseStatsByClass.speed;
        foreach (TitanBonus bonus in bonuses)
        {
            baseMovementSpeed = (uint)Mathf.RoundToInt(baseMovementSpeed * bonus.stats.movementSpeed);
        }

        stats.movementSpeed = baseMovementSpeed;
    }

    /// <summary>
    /// Resistances are additive: part values plus each bonus's value, with no multiplier.
    /// </summary>
    public void CalculateEnergyResistance()
    {
        float baseEnergyResistance = 0;
        baseEnergyResistance += arm_left == null ? 0 : arm_left.rese;
        baseEnergyResistance += arm_right == null ? 0 : arm_right.rese;
        baseEnergyResistance += body == null ? 0 : body.rese;
        baseEnergyResistance += legs == null ? 0 : legs.rese;
        foreach (TitanBonus bonus in bonuses)
        {
            baseEnergyResistance += bonus.stats.energyResistance;
        }

        stats.energyResistance = baseEnergyResistance;
    }

    public void CalculateBalistincResistance()
    {
        float baseBallisticResistance = 0;
        baseBallisticResistance += arm_left == null ? 0 : arm_left.resb;
        baseBallisticResistance += arm_right == null ? 0 : arm_right.resb;
        baseBallisticResistance += body == null ? 0 : body.resb;
        baseBallisticResistance += legs == null ? 0 : legs.resb;
        foreach (TitanBonus bonus in bonuses)
        {
            baseBallisticResistance += bonus.stats.balisticResistance;
        }

        stats.balisticResistance = baseBallisticResistance;
    }

    /// <summary>
    /// Empty slots are written as empty strings, which the JSON constructor reads back as empty.
    /// Because "armor" is always written, reading this object back takes the armor branch of
    /// SetRepairingState.
    /// </summary>
    public JSONClass CreateJSONData()
    {
        JSONClass titanObj = new JSONClass();

        titanObj["uid"] = uid;
        titanObj["arml"] = arm_left == null ? String.Empty : arm_left.uid;
        titanObj["armr"] = arm_right == null ? String.Empty : arm_right.uid;
        titanObj["legs"] = legs == null ? String.Empty : legs.uid;
        titanObj["body"] = body == null ? String.Empty : body.uid;
        titanObj["class"] = titanClass.ToString().ToLower();
        titanObj["end"] = new JSONData(endRepairTs);
        titanObj["armor"] = new JSONData(armor);
        titanObj["team"] = new JSONData(team);
        return titanObj;
    }

    public Boolean HasAnyPiece()
    {
        return arm_left != null || arm_right != null || legs != null || body != null;
    }

    public Boolean HasAllPieces()
    {
        return arm_left != null && arm_right != null && legs != null && body != null;
    }

    public void CalculatePower()
    {
        power = GetPower(stats.rangeDamage + stats.meleeDamage, stats.armor);
        CalculateCost();
    }

    /// <summary>
    /// Computes armor / A + (damage / D) / A, rounded up, where A and D are the class's "_armor"
    /// and "_dmg" entries in assemblerPowerModifiers. For example, armor 301, damage 100, A = 2 and
    /// D = 5 give 150.5 + 10 = 160.5, so power is 161.
    /// </summary>
    public uint GetPower(uint aDamage, uint aArmor)
    {
        ObmelorDictionary<string, float> modifiers = GameDataManager.Instance.assemblerPowerModifiers;
        var clase = modifiers[titanClass.ToString().ToLower() + "_armor"];
        var clase1 = modifiers[titanClass.ToString().ToLower() + "_dmg"];
        var clase2 = (aArmor / clase) + ((aDamage / clase1) / clase);
        return (uint)Mathf.CeilToInt(clase2);
    }

    /// <summary>
    /// Walks assemblerCosts in order and keeps the last row whose threshold, entry 0, is at or
    /// below power, stopping at the first row above it. With thresholds 0, 100 and 250 and power
    /// 180, the row with threshold 100 is chosen. A power below the first threshold keeps all
    /// zeros.
    /// </summary>
    public void CalculateCost()
    {
        int[] cost = new int[4] { 0, 0, 0, 0 };
        foreach (var item in GameDataManager.Instance.assemblerCosts)
        {
            if (power < item[0])
            {
                break;
            }
            else
            {
                cost = item;
            }
        }

        this.cost = cost;
    }

    /// <summary>
    /// Bonuses apply only to a complete titan. Up to three keys are built as CRC-32 values of UTF-8
    /// strings: the shared lowercase modification name when all four parts match, the shared
    /// lowercase category name when all four match, and the four refnames sorted and joined with
    /// commas, which makes that key independent of which slot holds each part. Each key present in
    /// the class's bonus table adds its bonus. The list is cleared first so incomplete titans end
    /// with none.
    /// </summary>
    public void CheckBonuses()
    {
        bonuses.Clear();

        if (HasAllPieces())
        {
            List<uint> crcList = new List<uint>();
            if (body.titanPart.partModification == legs.titanPart.partModification
                && body.titanPart.partModification == arm_left.titanPart.partModification
                && body.titanPart.partModification == arm_right.titanPart.partModification)
            {
                var crc = DamienG.Security.Cryptography.Crc32.Compute(
                    Encoding.UTF8.GetBytes(body.titanPart.partModification.ToString().ToLower()));
                crcList.Add(crc);
            }

            if (body.titanPart.titanCategory == legs.titanPart.titanCategory
                && body.titanPart.titanCategory == arm_left.titanPart.titanCategory
                && body.titanPart.titanCategory == arm_right.titanPart.titanCategory)
            {
                var crc = DamienG.Security.Cryptography.Crc32.Compute(
                    Encoding.UTF8.GetBytes(body.titanPart.titanCategory.ToString().ToLower()));
                crcList.Add(crc);
            }

            List<String> refNames = new List<String>();
            refNames.Add(body.titanPart.refname);
            refNames.Add(legs.titanPart.refname);
            refNames.Add(arm_left.titanPart.refname);
            refNames.Add(arm_right.titanPart.refname);
            refNames.Sort();
            String refNamesString = String.Join(",", refNames.ToArray());
            crcList.Add(DamienG.Security.Cryptography.Crc32.Compute(Encoding.UTF8.GetBytes(refNamesString)));


            foreach (uint crc in crcList)
            {
                if (GameDataManager.Instance.bonuses[titanClass].ContainsKey(crc))
                {
                    bonuses.Add(GameDataManager.Instance.bonuses[titanClass][crc]);
                }
            }
        }

        // Runs even when no bonus was found, so stats always reflect the current parts.
        CalculateStats();
    }

    public void ClearBonuses()
    {
        bonuses.Clear();
        CalculateStats();
    }

    /// <summary>
    /// True when none of the four parts is attached to a titan; all four slots must be non-null.
    /// </summary>
    public bool AllFreePieces()
    {
        return arm_left.titan == null && arm_right.titan == null && legs.titan == null &&
               body.titan == null;
    }

    public void setId()
    {
        this.uid = PlayerManager.Instance.player.GetNextTitanID();
    }

    /// <summary>
    /// Returns null when armor is full. Otherwise it sorts the repair table keys and keeps the
    /// entry for the largest key at or below power, falling back to the smallest key. With keys 0,
    /// 500 and 1000 and power 700, it uses the entry for 500.
    /// </summary>
    public RepairCost GetRepairCost()
    {
        if (this.armor >= this.stats.armor) return null;

        List<int> keys = new List<int>();
        foreach (var key in GameDataManager.Instance.repairCost.Keys)
        {
            keys.Add(key);
        }

        keys.Sort();

        var cost = GameDataManager.Instance.repairCost[keys[0]];
        foreach (var key in keys)
        {
            var value = GameDataManager.Instance.repairCost[key];
            if (power < key)
            {
                break;
            }

            cost = value;
        }
        return cost;
    }

    public void ImmediateRepair()
    {
        this.armor = stats.armor;
        CommandManager.Instance.SendTitanRepairCommand(this);
        PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// With zero armor a timed repair starts and false is returned. Partial damage is repaired at
    /// once, and full armor does nothing; both of these return true.
    /// </summary>
    public bool Repair()
    {
        if (this.armor == 0)
        {
            this.StartRepairing();
            return false;
        }
        if (this.armor != this.stats.armor)
            this.ImmediateRepair();
        return true;
    }

    public void StartRepairing()
    {
        // Ends after the time entry of repairCost; current armor stays unchanged until the repair
        // is finished or sped up.
        this.endRepairTs = Utils.GetTimestamp() + this.repairCost[2];
        CommandManager.Instance.SendTitanStartRepairCommand(this);
        PlayerManager.Instance.player.SaveData();
    }

    public void FinishRepaired()
    {
        armor = stats.armor;
        this.endRepairTs = 0;
        PlayerManager.Instance.player.SaveData();
    }

    public void SpeedupRepair()
    {
        armor = stats.armor;
        this.endRepairTs = 0;
        PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// Each present part adds its category ordinal plus one, and the sum is split into whole and
    /// half stars. For example, ordinals 2, 2, 1 and 0 give 3 + 3 + 2 + 1 = 9, which is 4 full
    /// stars and 1 half star.
    /// </summary>
    public void CategoryStars(out int fullStars, out int halfStars)
    {
        var sum = body == null ? 0 : (int)body.titanPart.titanCategory + 1;
        sum += legs == null ? 0 : (int)legs.titanPart.titanCategory + 1;
        sum += arm_right == null ? 0 : (int)arm_right.titanPart.titanCategory + 1;
        sum += arm_left == null ? 0 : (int)arm_left.titanPart.titanCategory + 1;

        fullStars = Mathf.FloorToInt(sum / 2f);
        halfStars = sum % 2;
    }

    public int ComparePilotsName(PlayerPilot a, PlayerPilot b)
    {
        // Uses string.CompareTo, which compares with the current culture.
        return a.name.CompareTo(b.name);
    }

    /// <summary>
    /// Assigns this titan to the first free pilot of the same class in name order; at most one
    /// pilot is linked, and nothing changes when none is free.
    /// </summary>
    public void CheckFreePilot()
    {
        List<PlayerPilot> ordered = new List<PlayerPilot>();
        foreach (var value in PlayerManager.Instance.player.pilots.Values)
        {
            ordered.Add(value);
        }

        ordered.Sort(ComparePilotsName);

        foreach (var value in ordered)
        {
            if (value.pilotData.titanClass == this.titanClass &&
                value.titan == null)
            {
                value.titan = this;
                return;
            }
        }
    }


    /// <summary>
    /// Same all-modifications-match test that CheckBonuses uses for its modification key.
    /// </summary>
    public bool IsHero()
    {
        if (!HasAllPieces()) return false;

        return body.titanPart.partModification == legs.titanPart.partModification &&
               body.titanPart.partModification == arm_right.titanPart.partModification &&
               body.titanPart.partModification == arm_left.titanPart.partModification;
    }

    /// <summary>
    /// Works on a clone of the titan that basePtp is attached to, not on this instance. It swaps in
    /// newPtp for whichever slot holds a part with the same uid; when no slot matches, the clone
    /// keeps its parts and is only recomputed. All four slots must be filled.
    /// </summary>
    public Titan FusedTitan(PlayerTitanPart basePtp, PlayerTitanPart newPtp)
    {
        var fusedTitan = basePtp.titan.Clone();

        if (fusedTitan.arm_left.uid == newPtp.uid)
            fusedTitan.arm_left = newPtp;
        else if (fusedTitan.arm_right.uid == newPtp.uid)
            fusedTitan.arm_right = newPtp;
        else if (fusedTitan.legs.uid == newPtp.uid)
            fusedTitan.legs = newPtp;
        else if (fusedTitan.body.uid == newPtp.uid)
            fusedTitan.body = newPtp;

        fusedTitan.CheckBonuses();
        fusedTitan.CalculateStats();
        fusedTitan.CalculatePower();
        fusedTitan.CalculateCost();
        return fusedTitan;
    }

    public Titan StartAssembling()
    {
        // For a titan already stored under this uid, the stored parts are detached first and this
        // object's parts are attached afterwards, so a part kept in both ends up attached again.
        // The stored instance takes the part references, while the timer uses this object's cost,
        // and the stored instance is returned.
        if (originalTitan != null)
        {
            originalTitan.legs.titan = null;
            originalTitan.arm_left.titan = null;
            originalTitan.arm_right.titan = null;
            originalTitan.body.titan = null;

            var titan = PlayerManager.Instance.player.titans[uid];
            legs.titan = titan;
            arm_left.titan = titan;
            arm_right.titan = titan;
            body.titan = titan;

            titan.legs = legs;
            titan.arm_left = arm_left;
            titan.arm_right = arm_right;
            titan.body = body;
            titan.collect = Utils.GetTimestamp() + (cost[3]);
            titan.collected = false;
            titan.CheckBonuses();
            return titan;
        }
        else
        {
            // For a titan not yet stored, only this object gets the timer, and null is returned.
            collect = Utils.GetTimestamp() + (cost[3]);
            collected = false;
            return null;
        }
    }

    public void SpeedupAssembler()
    {
        // Moves collect into the past by the assembly time, for example to now minus 600 when
        // cost[3] is 600, so the timer reads as finished.
        collect = Utils.GetTimestamp() - cost[3];
    }

    /// <summary>
    /// Clears both timers, restores full armor and stores this object under its uid, replacing any
    /// earlier instance. A free pilot of the same class is then linked, chosen by the smallest key
    /// in ordinal string order, so "10" comes before "9", unlike CheckFreePilot, which orders by
    /// name.
    /// </summary>
    public void ClaimAssembled()
    {
        endRepairTs = 0;
        collect = -1;
        collected = true;
        armor = stats.armor;

        if (PlayerManager.Instance.player.titans.ContainsKey(uid))
        {
            PlayerManager.Instance.player.titans[uid] = this;
        }
        else
        {
            PlayerManager.Instance.player.titans.Add(uid, this);
        }

        List<String> pilotsIds = new List<string>();
        foreach (var pair in PlayerManager.Instance.player.pilots)
        {
            if (pair.Value.pilotData.titanClass == this.titanClass && pair.Value.titan == null)
            {
                pilotsIds.Add(pair.Key);
            }
        }

        pilotsIds.Sort();

        if (pilotsIds.Count > 0)
        {
            PlayerManager.Instance.player.pilots[pilotsIds[0]].titan = this;
        }
    }

    /// <summary>
    /// Sets level to the key of the first level2xp entry, in the table's own order, whose value is
    /// above xp. For example, with {"1":100,"2":250,"3":500}, an xp of 180 gives level 2. If no
    /// value is above xp, the level becomes level_max, which also happens for an empty table. Keys
    /// must parse as uint.
    /// </summary>
    public void SetLevelForXP()
    {
        uint maxXp = 0;
        foreach (var item in GameDataManager.Instance.objFuse["level2xp"].AsObject)
        {
            var value = item.Value.asUInt;
            if (value > maxXp)
            {
                maxXp = value;
            }

            if (this.xp < value)
            {
                this.level = uint.Parse(item.Key);
                SetRank();
                return;
            }
        }

        if (this.xp >= maxXp)
        {
            this.level = GameDataManager.Instance.objFuse["const"].AsObject["level_max"].asUInt;
            SetRank();
        }
    }

    /// <summary>
    /// At the maximum level the rank comes from rank_max and maxLevel is left as it was; otherwise
    /// both come from Tools.
    /// </summary>
    public void SetRank()
    {
        if (this.level == GameDataManager.Instance.objFuse["const"].AsObject["level_max"].AsInt)
        {
            this.rank = GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
        }
        else
        {
            this.rank = Tools.GetRank((int)this.level);
            this.maxLevel = (uint)Tools.GetMaxLevel((int)this.level);
        }
    }

    /// <summary>
    /// Previews or applies fusing materials into the titan stored under this uid. Each non-null
    /// material is looked up by the key "&lt;titan category&gt;_&lt;material category&gt;" in
    /// xp2base, adds its "t" and "u" values to the clone's fuseCost, and gives round(material xp /
    /// divisor) xp; for example, 300 xp with a divisor of 4 gives 75.
    /// </summary>
    public Titan Fuse(List<PlayerTitanPart> materials, Boolean save)
    {
        uint gainedXp = 0;
        Titan titan = PlayerManager.Instance.player.titans[uid];
        Titan fused = titan.Clone();
        foreach (var material in materials)
        {
            if (material != null)
            {
                String mKey = "";
                mKey += titan.titanData.category.ToString().ToLower() + "_" + material.titanPart.titanCategory.ToString().ToLower();
                var divisor = GameDataManager.Instance.objFuse["xp2base"].AsObject[mKey].AsObject["divisor"].AsFloat;
                var americano = GameDataManager.Instance.objFuse["xp2base"].AsObject[mKey].AsObject["t"].AsInt;
                var chatarra = GameDataManager.Instance.objFuse["xp2base"].AsObject[mKey].AsObject["u"].AsInt;
                fused.fuseCost[0] += americano;
                fused.fuseCost[1] += chatarra;
                var gained = (uint)Mathf.RoundToInt((float)((uint)material.xp / (float)divisor));
                gainedXp += gained;
            }
        }

        // The base xp is this instance's xp, while the clone was made from the stored titan.
        fused._xp = xp + gainedXp;

        //nuevo XP MAX EN TABLA RANGOS
        ObmelorDictionary<int, int> rank = new ObmelorDictionary<int, int>();
        foreach (var c in GameDataManager.Instance.objFuse["const"].AsObject)
        {
            String rankKey = c.Key;
            if (rankKey != null)
            {
                // Built once and shared across calls; it maps each "rank_N_max" key to a switch
                // case.
                if (lp == null)
                {
                    Dictionary<String, int> dictionary = new Dictionary<string, int>(4);
                    dictionary.Add("rank_1_max", 0);
                    dictionary.Add("rank_2_max", 1);
                    dictionary.Add("rank_3_max", 2);
                    dictionary.Add("rank_4_max", 3);
                    lp = dictionary;
                }

                int num;
                if (lp.TryGetValue(rankKey, out num))
                {
                    switch (num)
                    {
                        case 0:
                            rank.Add(1, c.Value.AsInt);
                            continue;
                        case 1:
                            rank.Add(2, c.Value.AsInt);
                            continue;
                        case 2:
                            rank.Add(3, c.Value.AsInt);
                            continue;
                        case 3:
                            // break here leaves only the switch, so it moves on to the next const
                            // entry just as continue does in the other cases.
                            rank.Add(4, c.Value.AsInt);
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        // The indexer uses the rank field; the local dictionary named rank shadows it only as a
        // variable.
        var maxValue = rank[this.rank];

        JSONClass obj = GameDataManager.Instance.objFuse["level2xp"].AsObject;
        // Caps xp at the level2xp value for one level below the rank's maximum level. For example,
        // a rank_2_max of 20 reads level2xp["19"].
        var maxXp = obj[(maxValue - 1).ToString()].asUInt;

        if (fused._xp > maxXp)
        {
            fused._xp = maxXp;
        }

        fused.SetLevelForXP();
        fused.CalculateStats();

        if (save)
        {
            // A titan at full armor stays full after its maximum changes; a damaged titan keeps
            // its current armor, clamped by the getter.
            Boolean armorFull = titan.armor == titan.stats.armor;
            titan._xp = fused.xp;
            titan.SetLevelForXP();
            titan.CalculateStats();
            if (armorFull)
            {
                titan.armor = titan.stats.armor;
            }

            // Materials leave the inventory only when the result is saved; a preview returns the
            // clone and changes nothing stored.
            foreach (var material in materials)
            {
                if (material != null)
                    PlayerManager.Instance.player.RemoveTitanPart(material.uid);
            }

            return titan;
        }
        else
        {
            return fused;
        }
    }

    public Titan RankUp(Boolean save)
    {
        Titan titan = PlayerManager.Instance.player.titans[uid];
        Titan rankUpped = titan.Clone();
        // Sets xp one above the threshold stored for the current level, so SetLevelForXP moves to
        // the next level whose threshold is above that value. For example, level 19 with
        // level2xp["19"] = 5000 gives 5001.
        rankUpped._xp = GameDataManager.Instance.objFuse["level2xp"].AsObject[this.level.ToString()].asUInt + 1;
        rankUpped.SetLevelForXP();
        rankUpped.CalculateStats();

        if (save)
        {
            Boolean armorFull = titan.armor == titan.stats.armor;
            titan._xp = rankUpped.xp;
            titan.SetLevelForXP();
            titan.CalculateStats();
            if (armorFull)
            {
                titan.armor = titan.stats.armor;
            }

            return titan;
        }
        else
        {
            return rankUpped;
        }
    }

}
