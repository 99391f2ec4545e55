/*
 * Represents one titan part owned by a player or an enemy. It pairs a TitanPart definition from
 * GameDataManager.partInfo with a rarity, an armor or damage value, xp, and the level and rank
 * derived from that xp. Parts are built in code, from two JSON shapes (a "ref" string, or separate
 * class, part, cat and mod fields), or as previews, and CreateJSONData writes them back to JSON.
 * Stats come from GameDataManager.pieceStats, keyed first by titan class, then by a
 * "type_cat_rarity" string, then by the part's modification. titanPart must be set before any
 * stat, key or JSON method runs, and titanUid is turned into titan later through SetTitan.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using NativeToolboxDemo;

/// <summary>
/// Player's titan part
/// </summary>
public class PlayerTitanPart 
{
    /// <summary>
    /// Amount of plating
    /// </summary>
    public uint armor;
    /// <summary>
    /// Damage dealt
    /// </summary>
    public uint damage;
    /// <summary>
    /// Unique id of the part
    /// </summary>
    public string uid;
    /// <summary>
    /// Read from JSON and written back under the same names "resb" and "rese"; nothing in this
    /// class derives them.
    /// </summary>
    public float resb;
    public float rese;
    /// <summary>
    /// The JSON readers clamp xp to at least 1, and level and rank are recomputed from xp by
    /// SetLevelForXP.
    /// </summary>
    public uint xp = 1;
    public uint level = 1;
    public int rank = 1;
    /// <summary>
    /// Only set by SetRank while level is below level_max; at level_max it keeps its previous
    /// value.
    /// </summary>
    public uint maxLevel;

    public TitanPart titanPart;
    public TitanSubCategory rarity;

    /// <summary>
    /// Uid of the owning titan as read from JSON, turned into the titan reference by the
    /// parameterless SetTitan overloads.
    /// </summary>
    public string titanUid;
    public Titan titan;
    public int[] fuseCost;

#region generating part methods
    public PlayerTitanPart() {}
    /// <summary>
    /// Builds a fresh part from code; minimum xp comes from the INITIAL_XP global, and the level
    /// follows from it at once.
    /// </summary>
    public PlayerTitanPart(TitanPart aTitanPart, TitanSubCategory aRarity, string aUID, bool generateUID, bool minRandomStats, bool fromFuse = false)
    {
        rarity = aRarity;
        xp = GameDataManager.Instance.GetGlobal(GLOBAL.INITIAL_XP).asUInt;
        SetLevelForXP();
        titanPart = aTitanPart;

        // A new piece id is drawn only when generateUID is set and no uid was passed; otherwise
        // aUID is kept as given, even if it is empty.
        if (generateUID && string.IsNullOrEmpty(aUID))
        {
            uid = PlayerManager.Instance.player.GetNextPieceID();
        }
        else
        {
            uid = aUID;
        }

        // Fused parts skip SetStats, so armor and damage stay 0 here; SetStats relies on
        // titanPart, which is assigned above.
        if (!fromFuse)
        {
            SetStats();
        }
    }

    /// <summary>
    /// Loads a saved part under a known uid; if aUid is empty, a new piece id is drawn. Note that
    /// the "ref" branch writes an "id" key into the caller's obj.
    /// </summary>
    public PlayerTitanPart(string aUid, JSONClass obj)
    {
        // A missing rarity defaults to "poor". The name is upper-cased to match the enum member,
        // and Enum.Parse throws if no member matches.
        string lRarity = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        rarity = (TitanSubCategory) Enum.Parse(typeof(TitanSubCategory), lRarity.ToUpper());
        if (obj.ContainsKey("ref"))
        {
            // "_"[0] is the underscore char, so the ref is split on every underscore.
            string[] data = obj["ref"].Value.Split("_"[0]);
            if (data.Length == 3)
            {
                // For three parts the first moves to the end: ref "a_b_c" with class "x" gives id
                // "x_b_c_a".
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[1], data[2], data[0]);
            }
            else
            {
                // For four parts the first two move to the end in reverse order: ref "a_b_c_d"
                // with class "x" gives "x_c_d_b_a".
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[2], data[3], data[1] + "_" + data[0]);
            }
            string id = obj["id"].Value;
            // In this branch armor and damage are not set and stay 0.
            titanPart = GameDataManager.Instance.partInfo[id];
        }
        else
        {
            TitanClass tc = Utils.GetClassByString(obj["class"].Value);
            TitanPartType tpt;
            AttackType tat;
            // One string yields both the part type and, for arms, the attack type.
            Utils.GetBodyPartByString(obj["part"].Value, out tpt, out tat);
            TitanCategory tcat = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification tpm = Utils.GetModificationByString(obj["mod"].Value);

            // Arm keys put the attack type before "arm"; the whole key is lowercased on the next
            // line.
            string part = tpt != TitanPartType.ARM ? tpt.ToString() : string.Format("{0}_{1}", tat.ToString(), tpt.ToString());
            string keyPart = string.Format("{0}_{1}_{2}_{3}", tc.ToString(), tcat.ToString(), tpm.ToString(), part).ToLower();

            titanPart = GameDataManager.Instance.partInfo[keyPart];

            // Builds the same stat key as SetStats, e.g. "arm_<attack>_<cat>_<rarity>" for arms or
            // "<part>_<cat>_<rarity>" otherwise.
            string Type = titanPart.partType != TitanPartType.ARM ? titanPart.partType.ToString().ToLower() : string.Format("arm_{0}", titanPart.attackType.ToString().ToLower());
            string Cat = titanPart.titanCategory.ToString().ToLower();
            string key = string.Format("{0}_{1}_{2}", Type, Cat, rarity.ToString().ToLower());

            ObmelorDictionary<TitanPartModification, uint> titanPartStats = GameDataManager.Instance.pieceStats[titanPart.titanClass][key];
            // Arms get only damage and other parts get only armor; the other stat stays 0.
            if (titanPart.partType == TitanPartType.ARM)
            {
                damage = titanPartStats[titanPart.partModification];
            }
            else
            {
                armor = titanPartStats[titanPart.partModification];
            }
        }

        // A missing xp reads as 0 and is raised to 1.
        xp = (uint) Mathf.Max(obj["xp"].AsInt, 1);
        resb = obj["resb"].AsFloat;
        rese = obj["rese"].AsFloat;
        SetLevelForXP();
        bool hasTitan = obj["titan"] != null;
        // titanUid is left empty when the check above finds no titan entry; SetTitan() then does
        // nothing.
        titanUid = hasTitan ? obj["titan"].Value : string.Empty;

        uid = string.IsNullOrEmpty(aUid) ? PlayerManager.Instance.player.GetNextPieceID() : aUid;
    }

    /// <summary>
    /// Loads a part without a uid: a new piece id is always drawn. Armor and damage are read from
    /// JSON in both shapes instead of from the stat table.
    /// </summary>
    public PlayerTitanPart(JSONClass obj)
    {
        string lRarity = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        rarity = (TitanSubCategory) Enum.Parse(typeof(TitanSubCategory), lRarity.ToUpper());
        if (obj.ContainsKey("ref"))
        {
            string[] data = obj["ref"].Value.Split("_"[0]);
            if (data.Length == 3)
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[1], data[2], data[0]);
            }
            else
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[2], data[3], data[1] + "_" + data[0]);
            }

            string id = obj["id"].Value;
            titanPart = GameDataManager.Instance.partInfo[id];

        }
        else
        {
            TitanClass tc = Utils.GetClassByString(obj["class"].Value);
            TitanPartType tpt;
            AttackType tat;
            Utils.GetBodyPartByString(obj["part"].Value, out tpt, out tat);
            TitanCategory tcat = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification tpm = Utils.GetModificationByString(obj["mod"].Value);
            string part = tpt != TitanPartType.ARM ? tpt.ToString().ToLower() : string.Format("{0}_{1}", tat.ToString().ToLower(),tpt.ToString().ToLower());
            string keyPart = string.Format("{0}_{1}_{2}_{3}", tc.ToString(), tcat.ToString(), tpm.ToString(), part).ToLower();

            titanPart = GameDataManager.Instance.partInfo[keyPart];
        }



        armor = obj["armor"].asUInt;
        damage = obj["dmg"].asUInt;
        xp = (uint) Mathf.Max(obj["xp"].AsInt, 1);
        resb = obj["resb"].AsFloat;
        rese = obj["rese"].AsFloat;
        // SetLevelForXP on the next line sets level again from xp.
        level = obj["level"].asUInt;
        SetLevelForXP();
        bool hasTitan = obj["titan"] != null;
        titanUid = hasTitan ? obj["titan"].Value : string.Empty;

        uid = PlayerManager.Instance.player.GetNextPieceID();
    }

    /// <summary>
    /// set stats on piece base on type, cat and rarity
    /// </summary>
    public void SetStats() {

        // The key matches getIdForMinMax, e.g. "arm_<attack>_<cat>_<rarity>"; the row is then
        // indexed by the part's modification.
        string Type = titanPart.partType != TitanPartType.ARM ? titanPart.partType.ToString().ToLower() : string.Format("arm_{0}", titanPart.attackType.ToString().ToLower());
        string Cat = titanPart.titanCategory.ToString().ToLower();
        string key = string.Format("{0}_{1}_{2}", Type, Cat, rarity.ToString().ToLower());

        ObmelorDictionary<TitanPartModification, uint> titanPartStats = GameDataManager.Instance.pieceStats[titanPart.titanClass][key];
        // Only one stat is written: damage for arms, armor for the rest. The other keeps its
        // current value.
        if (titanPart.partType == TitanPartType.ARM)
        {
            damage = titanPartStats[titanPart.partModification];
        }
        else
        {
            armor = titanPartStats[titanPart.partModification];
        }
    }

    /// <summary>
    /// Switches the part to LEGENDARY and reloads its single stat from the legendary row. The
    /// rarity change stays on the object.
    /// </summary>
    public void SetMaxStats()
    {
        string Type = titanPart.partType != TitanPartType.ARM ? titanPart.partType.ToString().ToLower() : string.Format("arm_{0}", titanPart.attackType.ToString().ToLower());
        string Cat = titanPart.titanCategory.ToString().ToLower();
        rarity = TitanSubCategory.LEGENDARY;
        string key = string.Format("{0}_{1}_{2}", Type, Cat, rarity.ToString().ToLower());

        Tools.GetMaxArmor(this, false);
        ObmelorDictionary<TitanPartModification, uint> titanPartStats = GameDataManager.Instance.pieceStats[titanPart.titanClass][key];
        if (titanPart.partType == TitanPartType.ARM)
        {
            damage = titanPartStats[titanPart.partModification];
        }
        else
        {
            armor = titanPartStats[titanPart.partModification];
        }
    }

    /// <summary>
    /// Creates a useless titan part used to display informations of a fused part before applying it
    /// </summary>
    public static PlayerTitanPart CreateUselessTitanPart(JSONClass obj)
    {
        PlayerTitanPart pp = new PlayerTitanPart();
        string lRarity = obj.ContainsKey("rarity") ? obj["rarity"].Value : "poor";
        pp.rarity = (TitanSubCategory) Enum.Parse(typeof(TitanSubCategory), lRarity.ToUpper());
        if (obj.ContainsKey("ref"))
        {
            string[] data = obj["ref"].Value.Split("_"[0]);
            if (data.Length == 3)
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[1], data[2], data[0]);
            }
            else
            {
                obj["id"] = string.Format("{0}_{1}_{2}_{3}", obj["class"].Value, data[2], data[3], data[1] + "_" + data[0]);
            }
            string id = obj["id"].Value;
            pp.titanPart = GameDataManager.Instance.partInfo[id];

        }
        else
        {
            TitanClass tc = Utils.GetClassByString(obj["class"].Value);
            TitanPartType tpt;
            AttackType tat;
            Utils.GetBodyPartByString(obj["part"].Value, out tpt, out tat);
            TitanCategory tcat = Utils.GetCategoryByString(obj["cat"].Value);
            TitanPartModification tpm = Utils.GetModificationByString(obj["mod"].Value);
            string part = tpt != TitanPartType.ARM ? tpt.ToString().ToLower() : string.Format("{0}_{1}", tat.ToString().ToLower(),tpt.ToString().ToLower());
            string keyPart = string.Format("{0}_{1}_{2}_{3}", tc.ToString(), tcat.ToString(), tpm.ToString(), part).ToLower();

            pp.titanPart = GameDataManager.Instance.partInfo[keyPart];
            string Type = pp.titanPart.partType != TitanPartType.ARM ? pp.titanPart.partType.ToString().ToLower() : string.Format("arm_{0}", pp.titanPart.attackType.ToString().ToLower());
            string Cat = pp.titanPart.titanCategory.ToString().ToLower();
            string key = string.Format("{0}_{1}_{2}", Type, Cat, pp.rarity.ToString().ToLower());

            ObmelorDictionary<TitanPartModification, uint> titanPartStats = GameDataManager.Instance.pieceStats[pp.titanPart.titanClass][key];
            if (pp.titanPart.partType == TitanPartType.ARM)
            {
                pp.damage = titanPartStats[pp.titanPart.partModification];
            }
            else
            {
                pp.armor = titanPartStats[pp.titanPart.partModification];
            }
        }
        pp.xp = (uint) Mathf.Max(obj["xp"].AsInt, 1);
        pp.resb = obj["resb"].AsFloat;
        pp.rese = obj["rese"].AsFloat;
        pp.SetLevelForXP();

        return pp;
    }

    /// <summary>
    /// Builds an unowned part with rarity at the enum's zero value, xp and level 1 and no uid, then
    /// loads its stat from that rarity's row. attackType is inserted as given, so it must already
    /// be in the lowercase form used by partInfo keys.
    /// </summary>
    public static PlayerTitanPart CreateCloudTitanPartMinStats(TitanPartType tpt, TitanClass tc, TitanPartModification tpm, TitanCategory tcat, string attackType)
    {
        PlayerTitanPart pp = new PlayerTitanPart();
        string key = string.Empty;
        if (tpt == TitanPartType.ARM)
        {
            key = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), attackType + "_" + tpt.ToString().ToLower());
        }
        else
        {
            key = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), tpt.ToString().ToLower());
        }
        pp.titanPart = GameDataManager.Instance.partInfo[key];
        pp.SetStats();
        return pp;
    }
    /// <summary>
    /// Builds the same partInfo key as the min-stats variant, but returns whatever object
    /// Tools.GetMaxArmor returns for the part.
    /// </summary>
    public static PlayerTitanPart CreateCloudTitanMaxStats(TitanPartType tpt, TitanClass tc, TitanPartModification tpm, TitanCategory tcat, string attackType)
    {
        PlayerTitanPart pp = new PlayerTitanPart();
        string key = string.Empty;
        if (tpt == TitanPartType.ARM)
        {
            key = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), attackType + "_" + tpt.ToString().ToLower());
        }
        else
        {
            key = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), tpt.ToString().ToLower());
        }
        pp.titanPart = GameDataManager.Instance.partInfo[key];
        pp = Tools.GetMaxArmor(pp, false);
        return pp;
    }

#endregion

    /// <summary>
    /// Copies stats, progress, rarity and the definition. titanUid, titan and fuseCost are not
    /// copied, and uid is shared unless newId draws a fresh one.
    /// </summary>
    public PlayerTitanPart Clone(bool newId)
    {
        PlayerTitanPart pt = new PlayerTitanPart();
        pt.armor = armor;
        pt.damage = damage;
        pt.uid = uid;
        pt.xp = xp;
        pt.resb = resb;
        pt.rese = rese;
        pt.level = level;
        pt.rank = rank;
        pt.maxLevel = maxLevel;
        pt.titanPart = titanPart;
        pt.rarity = rarity;
        if (newId)
        {
            pt.uid = PlayerManager.Instance.player.GetNextPieceID();
        }
        return pt;
    }

    /// <summary>
    /// Writes the part by category, class, modification and part name rather than a ref or id. Uid,
    /// level and titan are not written.
    /// </summary>
    public JSONClass CreateJSONData()
    {
        JSONClass obj = new JSONClass();

        obj["armor"] = new JSONData(armor);
        obj["cat"] = titanPart.titanCategory.ToString().ToLower();
        obj["class"] = titanPart.titanClass.ToString().ToLower();
        obj["dmg"] = new JSONData(damage);
        obj["mod"] = titanPart.partModification.ToString().ToLower();
        // Arms are written as "arm_" followed by the attack type, the same form used in stat keys.
        string Type = titanPart.partType != TitanPartType.ARM ? titanPart.partType.ToString().ToLower() : string.Format("{0}_{1}", titanPart.partType.ToString().ToLower(), titanPart.attackType.ToString().ToLower());
        obj["part"] = Type;
        obj["rarity"] = new JSONData(rarity.ToString().ToLower());
        // "res" is always written as 0.
        obj["res"] = new JSONData(0);
        obj["resb"] = new JSONData(resb);
        obj["rese"] = new JSONData(rese);
        obj["xp"] = new JSONData(xp);

        return obj;
    }

    /// <summary>
    /// Skips an empty titanUid and the literal text "null", both of which mean no titan.
    /// </summary>
    public void SetTitan()
    {
        if (!string.IsNullOrEmpty(titanUid) && titanUid != "null")
        {
            SetTitan(titanUid);
        }
    }

    public void SetTitan(EnemyPlayer enemyPlayer)
    {
        if (!string.IsNullOrEmpty(titanUid) && titanUid != "null")
        {
            SetTitan(titanUid, enemyPlayer);
        }
    }

    /// <summary>
    /// Looks the titan up among the local player's titans.
    /// </summary>
    public void SetTitan(string aTitanUID)
    {
        titan = PlayerManager.Instance.player.titans[aTitanUID];
    }

    public void SetTitan(string aTitanUID, EnemyPlayer enemyPlayer)
    {
        titan = enemyPlayer.titans[aTitanUID];
    }

    public void SetTitan(string aTitanUID, HangarBuilding ab, ObmelorDictionary<string, Titan> titans, bool setAssembling)
    {
        // "0" means no titan, and the current titan reference is left as it was.
        if ("0" != aTitanUID)
        {
            titan = titans[aTitanUID];
        }
    }

    public void SetTitan(Titan aTitan)
    {
        titan = aTitan;
    }


    /// <summary>
    /// Walks the level2xp entries in the order the object yields them and takes the key of the
    /// first threshold above xp. For example, with "2":100 and "3":250, xp 150 skips "2" and sets
    /// level 3.
    /// </summary>
    public void SetLevelForXP()
    {
        uint maxFuse2xp = 0;
        foreach (KeyValuePair<string, JSONNode> pair in GameDataManager.Instance.objFuse["level2xp"].AsObject)
        {			
            uint _xp = pair.Value.asUInt;
            if (_xp > maxFuse2xp)
            {
                maxFuse2xp = _xp;
            }

            if (xp < _xp)
            {
                level = uint.Parse(pair.Key);
                SetRank();
                return;
            }
        }
        // The loop only finishes when xp is at least every threshold, so this check then holds;
        // with an empty table the maximum stays 0 and it holds too, giving level_max.
        if (xp >= maxFuse2xp)
        {
            level = GameDataManager.Instance.objFuse["const"].AsObject["level_max"].asUInt;
            SetRank();
        }
    }

    /// <summary>
    /// At level_max the rank is rank_max and maxLevel is not touched; below it, both come from
    /// Tools.
    /// </summary>
    public void SetRank()
    {
        if (level == GameDataManager.Instance.objFuse["const"].AsObject["level_max"].AsInt)
        {
            rank = GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
        }
        else
        {
            rank = Tools.GetRank((int)level);
            maxLevel = (uint)Tools.GetMaxLevel((int)level);
        }
    }

    /// <summary>
    /// Returns the stat-table key used by SetStats, without reading the table.
    /// </summary>
    public string getIdForMinMax()
    {
        string Type = titanPart.partType != TitanPartType.ARM ? titanPart.partType.ToString().ToLower() : string.Format("arm_{0}", titanPart.attackType.ToString().ToLower());
        string Cat = titanPart.titanCategory.ToString().ToLower();
        string key = string.Format("{0}_{1}_{2}", Type, Cat, rarity.ToString().ToLower());
        return key;
    }
}
