/*
 * Fans game events out to several analytics back ends. Each public method builds a parameter
 * dictionary from its arguments and hands it to Unity Analytics and CalvenoAnalytics. It also
 * records an equivalent DeltaDNA GameEvent built separately, and for many events it sends the same
 * or a reshaped payload to the Kongregate analytics API. The class is a lazily created singleton;
 * the state its methods share lives outside it, in GlobalVariables and Kong. BattleStart and
 * BattleStart_PVP write GlobalVariables.LAST_BATTLE_ID, and the matching end methods read it as
 * play_id, so each start call must come before its end call. Register and Login likewise stamp
 * Kong.lastTs on their first step, and later steps take their load time from Kong.GetNextTime.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Analytics;
using DeltaDNA;

/// <summary>
/// Class that manages analytics, it sends gameplay, economy, tutorial and purchase events
/// to several analytics services. 
/// </summary>
public class AnalyticsManager
{
	// Instance Variables 
	string userId;

	/// <summary>
	/// Backing field for Instance; stays null until the first read of Instance.
	/// </summary>
	private static AnalyticsManager _instance;

	/// <summary>
	/// Private so that Instance is the only way to obtain an object of this class.
	/// </summary>
	private AnalyticsManager ()
	{
	}

	public static AnalyticsManager Instance {
		get {
			// First access creates the object; every later access returns that same object.
			if (_instance == null) {
				_instance = new AnalyticsManager ();
			}
			return _instance;
		}
	}

	public void SetUserId(string aUserId) {
	}

    public void SetAge(int age)
    {
        age = 13;
        DateTime bornIn = DateTime.Now.AddYears(-age);
        // Unity Analytics only receives a year here, derived by subtracting the age in years from
        // the current local date; for example an age of 13 gives the current year minus 13.
        UnityEngine.Analytics.Analytics.SetUserBirthYear(bornIn.Year);
        Dictionary<string, string> eventoTap = new Dictionary<string, string>();
        eventoTap["group"] = age.ToString();
    }
    #region Calveno Analytics
    /// <summary>
    /// Template followed by most event methods below. One dictionary feeds Unity Analytics,
    /// CalvenoAnalytics (with false as the third argument) and Kongregate. DeltaDNA gets its own
    /// GameEvent carrying the same values.
    /// </summary>
    public void PlayerLevelUp(int levelId)
    {
        Dictionary<string, object> evento;

        evento = new Dictionary<string, object> ();
		evento.Add("level", levelId);
		UnityEngine.Analytics.Analytics.CustomEvent ("player_levelup", evento);
		// Gameplay and economy events pass false as the last argument. The register, login,
		// purchase-funnel, intro and tutorial events pass true.
		CalvenoAnalytics.Instance.SendEvent ("player_levelup", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("player_levelup").AddParam("level", levelId);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("player_levelup", evento);
    }
    /// <summary>
    /// Sends collection_start; "new" carries the reassembled flag, which defaults to false, and
    /// power0 is the titan's power including its pilot.
    /// </summary>
    public void Assemble(Titan t, bool reassembled = false)
    {
        Dictionary<string, object> evento;

        evento = new Dictionary<string, object>();
        evento.Add("key", t.uid);
        evento.Add("power0", t.withPilotPower);
        evento.Add("new", reassembled);
        UnityEngine.Analytics.Analytics.CustomEvent("collection_start", evento);
        // The dictionary keeps t.uid as the raw string. The DeltaDNA event built next converts it
        // to an int.
        CalvenoAnalytics.Instance.SendEvent("collection_start", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("collection_start")
            .AddParam("key", int.Parse(t.uid))
            .AddParam("power0", t.withPilotPower)
            .AddParam("new", reassembled);
        // The GameEvent above runs int.Parse on t.uid. A non-numeric uid throws FormatException
        // there, after Unity and CalvenoAnalytics have already been sent, so neither DeltaDNA nor
        // Kongregate receives the event.
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("collection_start", evento);
    }
    /// <summary>
    /// Summarises an automatic battle: the titans' keys and powers by slot, plus how many titans
    /// ended damaged or destroyed.
    /// </summary>
    public void AutoBattle(int pveId, List<GameObject> titans, bool win, float completed)
    {
        IDictionary<string, object>     evento;
        // Room for exactly three titans. Fewer titans leave trailing slots at 0, and a fourth
        // titan would make key[idx] throw IndexOutOfRangeException.
        int[]                           key = new int[3];
        uint[]                          power = new uint[3];
        int                             damaged = 0;
        int                             destroyed = 0;
        int                             idx = 0;
        GameObject                      g;
        Titan                           t;

        // Each titan that took any damage is counted once: destroyed if its armor is at or below
        // 0, otherwise damaged. Untouched titans count in neither. For example, titans left
        // untouched, at 0 armor and at 50 armor give destroyed 1 and damaged 1.
        foreach (GameObject titan in titans)
        {
            g = titan;
            // Every GameObject in the list must carry an ObjectID component whose titanClass is
            // set, and a StatsControl component used just below.
            t = g.GetComponent<ObjectID>().titanClass;

            // int.Parse throws FormatException for a non-numeric uid before any event has been
            // sent.
            key[idx] = int.Parse(t.uid);
            power[idx] = t.withPilotPower;

            if (g.GetComponent<StatsControl>().didReciveAnyDamage())
            {
                if (g.GetComponent<StatsControl>().getCurrentArmor() <= 0)
                {
                    destroyed++;
                }
                else
                {
                    damaged++;
                }
            }

            idx++;
        }

        // Declared as IDictionary but built as a Dictionary. That is why the casts to Dictionary
        // for CalvenoAnalytics and Kongregate below succeed.
        evento = new Dictionary<string, object>
        {
            {"key", pveId},
            {"key0", key[0]},
            {"key1", key[1]},
            {"key2", key[2]},
            {"power0", power[0]},
            {"power1", power[1]},
            {"power2", power[2]},
            {"win", win},
            {"completed", completed},
            {"damaged", damaged},
            {"destroyed", destroyed}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("autobattle_end", evento);
        // The cast recovers the concrete Dictionary type that SendEvent takes.
        CalvenoAnalytics.Instance.SendEvent("autobattle_end", (Dictionary<string, object>)evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("autobattle_end")
            .AddParam("key", pveId)
            .AddParam("key0", key[0])
            .AddParam("key1", key[1])
            .AddParam("key2", key[2])
            .AddParam("power0", power[0])
            .AddParam("power1", power[1])
            .AddParam("power2", power[2])
            .AddParam("win", win)
            .AddParam("completed", completed)
            .AddParam("damaged", damaged)
            .AddParam("destroyed", destroyed);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("autobattle_end", (Dictionary<string, object>)evento);
    }

    /// <summary>
    /// Lowercases buildingId for both targets, so a null id throws NullReferenceException before
    /// anything is sent. DeltaDNA receives the id under "identification" instead of "id".
    /// </summary>
    public void BuildingUpgrade(string buildingId, int level)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"id", buildingId.ToLower()},
            {"level", level}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("building_upgrade", evento);
        CalvenoAnalytics.Instance.SendEvent("building_upgrade", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("building_upgrade")
            .AddParam("identification", buildingId.ToLower())
            .AddParam("level", level);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("building_upgrade", evento);
    }
    /// <summary>
    /// Judging by the DeltaDNA parameter names, t is titanium and u is uranium. The credits field
    /// "c" is always 0 for this kind of spend.
    /// </summary>
    public void ResourcesSpend(int t, int u, string reason, string genericReason)
    {        
        // Custom analytics
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "t", t },
            { "u", u },
            { "c", 0 },
            { "id", reason.ToLower() }
        };
        // Unity and CalvenoAnalytics get the short keys t/u/c/id, while DeltaDNA gets the same
        // numbers under long names.
        UnityEngine.Analytics.Analytics.CustomEvent("resources_spent", analytics);
        CalvenoAnalytics.Instance.SendEvent("resources_spent", analytics, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("resources_spent")
            .AddParam("titanium", t)
            .AddParam("uranium", u)
            .AddParam("credits", 0)
            .AddParam("identification", reason.ToLower());
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        analytics = new Dictionary<string, object>
        {
            { "type", genericReason.ToLower() },
            { "resources_summary", reason },
            { "hard_currency_change", 0 },
            { "soft_currency_change", -t },
            { "soft_currency_2_change", -u }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("economy_transactions", analytics);
    }

    /// <summary>
    /// Credits-only counterpart of ResourcesSpend: titanium and uranium are fixed at 0 and the
    /// amount goes to "c" and "credits".
    /// </summary>
    public void HardCurrencySpend(int ammount, string reason, string genericReason)
    {
        // Custom analytics
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "t", 0 },
            { "u", 0 },
            { "c", ammount },
            { "id", reason.ToLower() }
        };
        // Keeps the event name resources_spent, so the back ends see hard and soft spends as one
        // event told apart by which field is non-zero.
        UnityEngine.Analytics.Analytics.CustomEvent("resources_spent", analytics);
        CalvenoAnalytics.Instance.SendEvent("resources_spent", analytics, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("resources_spent")
            .AddParam("titanium", 0)
            .AddParam("uranium", 0)
            .AddParam("credits", ammount)
            .AddParam("identification", reason.ToLower());
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        KongregateAPI.GetAPI().Analytics.AddEvent("resources_spent", analytics);

        // The first dictionary has already been sent to Kongregate as resources_spent. This
        // reassignment builds the separate economy_transactions record, where the spend shows as a
        // negative hard_currency_change; for example ammount 30 becomes -30.
        analytics = new Dictionary<string, object>
        {
            { "type", genericReason.ToLower() },
            { "resources_summary", reason },
            { "hard_currency_change", -ammount },
            { "soft_currency_change", 0 },
            { "soft_currency_2_change", 0 }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("economy_transactions", analytics);
    }

    /// <summary>
    /// Mirror of the spend methods with positive amounts. For Kongregate, c maps to hard currency,
    /// t to soft currency and u to the second soft currency; for example t = 100, u = 0, c = 5
    /// gives +100, 0 and +5.
    /// </summary>
    public void ResourcesObtained(int t, int u, int c, string reason, string genericReason)
    {
        // Custom analytics
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "t", t },
            { "u", u },
            { "c", c },
            { "id", reason.ToLower() }
        };
        UnityEngine.Analytics.Analytics.CustomEvent("resources_obtained", analytics);
        CalvenoAnalytics.Instance.SendEvent("resources_obtained", analytics, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("resources_obtained")
            .AddParam("titanium", t)
            .AddParam("uranium", u)
            .AddParam("credits", c)
            .AddParam("identification", reason.ToLower());
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        analytics = new Dictionary<string, object>
        {
            { "type", genericReason.ToLower() },
            { "resources_summary", reason },
            { "hard_currency_change", c },
            { "soft_currency_change", t },
            { "soft_currency_2_change", u }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("economy_transactions", analytics);
    }
    /// <summary>
    /// Unlike the building and resource ids, reward is sent without lowercasing. forgeType travels
    /// as "key".
    /// </summary>
    public void Forge(int forgeType, string reward)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"id", reward},
            {"key", forgeType}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("forge_random", evento);
        CalvenoAnalytics.Instance.SendEvent("forge_random", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("forge_random")
            .AddParam("identification", reward)
            .AddParam("key", forgeType);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("forge_random", evento);
    }
    /// <summary>
    /// Goes to Unity, CalvenoAnalytics and DeltaDNA only; nothing is sent to Kongregate.
    /// </summary>
    public void ForgePackage(int forgeType)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"key", forgeType}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("forge_package", evento);
        CalvenoAnalytics.Instance.SendEvent("forge_package", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("forge_package")
            .AddParam("key", forgeType);
        DDNA.Instance.RecordEvent(gameEvent);
    }
    /// <summary>
    /// Uses titanData.id as the key, not the instance uid used by the battle events. Level is the
    /// titan's level at the time of the call. Kongregate is not notified.
    /// </summary>
    public void Fussion(Titan t)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"key", t.titanData.id},
            {"level", t.level}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("titan_fuse", evento);
        CalvenoAnalytics.Instance.SendEvent("titan_fuse", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("titan_fuse")
            .AddParam("level", t.level)
            .AddParam("key", t.titanData.id);
        DDNA.Instance.RecordEvent(gameEvent);
    }
    /// <summary>
    /// The level comes from the caller rather than from t.level, so the caller decides whether it
    /// is the rank before or after the change.
    /// </summary>
    public void RankUp(Titan t, int level)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"key", t.titanData.id},
            {"level", level}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("titan_rankup", evento);
        CalvenoAnalytics.Instance.SendEvent("titan_rankup", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("titan_rankup")
            .AddParam("level", level)
            .AddParam("key", t.titanData.id);
        DDNA.Instance.RecordEvent(gameEvent);
    }
    /// <summary>
    /// category travels as "id" (and "identification" for DeltaDNA), while the goal number travels
    /// as "key".
    /// </summary>
    public void GoalCompleted(string category, int id)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"id", category},
            {"key", id}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("goal_claim", evento);
        CalvenoAnalytics.Instance.SendEvent("goal_claim", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("goal_claim")
            .AddParam("identification", category)
            .AddParam("key", id);
        DDNA.Instance.RecordEvent(gameEvent);
    }
    /// <summary>
    /// Reports the end of a PvE battle to all back ends. It also closes the Kongregate play started
    /// by BattleStart, reusing the play_id that BattleStart stored.
    /// </summary>
    public void BattleEnd(int pveId, bool win, bool timedOut, float timeLeft, List<GameObject> titans, float towers, int t, int u)
    {
        IDictionary<string, object>     evento;
        int                             damaged = 0;
        int                             destroyed = 0;
        int                             idx = 0;
        GameObject                      g;

        // Same damaged/destroyed classification as AutoBattle, read from each titan's StatsControl
        // component.
        foreach (GameObject titan in titans)
        {
            g = titan;

            if (g.GetComponent<StatsControl>().didReciveAnyDamage())
            {
                if (g.GetComponent<StatsControl>().getCurrentArmor() <= 0)
                {
                    destroyed++;
                }
                else
                {
                    damaged++;
                }
            }
            idx++;
        }

        // towers and timeLeft go to Unity and CalvenoAnalytics as raw floats. DeltaDNA below
        // receives them scaled by 100 and rounded.
        evento = new Dictionary<string, object>
        {
            {"key", pveId},
            {"win", win},
            {"completed", towers},
            {"damaged", damaged},
            {"destroyed", destroyed},
            {"timeleft", timeLeft}
        };
        // Unity gets the IDictionary directly; only CalvenoAnalytics needs the cast.
        UnityEngine.Analytics.Analytics.CustomEvent("pve_end", evento);
        CalvenoAnalytics.Instance.SendEvent("pve_end", (Dictionary<string, object>)evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pve_end")
            .AddParam("key", pveId)
            .AddParam("win", win)
            .AddParam("completed", Mathf.RoundToInt(towers * 100))
            .AddParam("damaged", damaged)
            .AddParam("destroyed", destroyed)
            .AddParam("timeleft", Mathf.RoundToInt(100 * timeLeft));
        // With the scaling above, towers 0.75 is sent as 75 and timeLeft 42.5 as 4250.
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        string endType = string.Empty;
        // Checks win before timedOut, so a battle flagged both ways reports "win". It is "defeat"
        // only when neither flag is set.
        if (win) {
            endType = "win";
        } else if (timedOut) {
            endType = "timeOut";
        } else {
            endType = "defeat";
        }

        // Kongregate's resources_change is built as a SimpleJSON node from the titanium and
        // uranium gained.
        JSONArray resourcesChange = new JSONArray();
        resourcesChange["t"] = new JSONData(t);
        resourcesChange["u"] = new JSONData(u);

        // Elapsed seconds are the configured level time minus the time left, looked up only in the
        // NORMAL mode table. An unknown pveId gives 0. For example, a level time of 120 with 45.5
        // left gives 74.5, which becomes length_ms 74500.
        float timeSpent = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL].ContainsKey(pveId) ? 
            GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][pveId].time - timeLeft : 0;

        Debug.Log("timeSpent "+timeSpent);
        // play_id is whatever BattleStart last stored, so without a prior BattleStart this pairs
        // with an earlier battle's id.
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "play_id", GlobalVariables.LAST_BATTLE_ID },
            { "mode", "pve" },
            { "mission_number", pveId },
            { "pve_energy_used", 0 },
            { "length_ms", Mathf.RoundToInt( timeSpent * 1000 ) },
            { "end_type", endType },
            { "resources_change", resourcesChange }
        };

        KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", analytics);
    }
    /// <summary>
    /// Convenience overload that copies the list into an array and delegates to the array version.
    /// </summary>
    public void BattleStart(int pveId, List<Titan> titans, int numSlots)
    {
        BattleStart(pveId, titans.ToArray(), numSlots);
    }
    /// <summary>
    /// Here "damaged" means a titan entering the battle with current armor below its stat maximum,
    /// not damage taken during the fight.
    /// </summary>
    public void BattleStart(int pveId, Titan[] titans, int numSlots)
    {
        int[]                           key = new int[3];
        uint[]                          power = new uint[3];
        int                             damaged = 0;
        int                             idx = 0;
        uint                            force = 0;

        // Same three-slot layout as AutoBattle, so more than three titans throws
        // IndexOutOfRangeException and fewer leave zeros.
        foreach (Titan t in titans)
        {
            // A non-numeric uid throws FormatException here, before any event is sent.
            key[idx] = int.Parse(t.uid);
            power[idx] = t.withPilotPower;
            force += t.withPilotPower;
            if (t.armor < t.stats.armor)
            {
                damaged++;
            }
            idx++;
        }

        IDictionary<string, object>     evento;

        evento = new Dictionary<string, object>
        {
            {"key", pveId},
            {"key0", key[0]},
            {"key1", key[1]},
            {"key2", key[2]},
            {"power0", power[0]},
            {"power1", power[1]},
            {"power2", power[2]},
            {"damaged", damaged}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("pve_start", evento);
        CalvenoAnalytics.Instance.SendEvent("pve_start", (Dictionary<string, object>)evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pve_start")
            .AddParam("key", pveId)
            .AddParam("key0", key[0])
            .AddParam("key1", key[1])
            .AddParam("key2", key[2])
            .AddParam("power0", power[0])
            .AddParam("power1", power[1])
            .AddParam("power2", power[2])
            .AddParam("damaged", damaged);
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        GlobalVariables.LAST_BATTLE_ID = $"{ConnectionManager.userID}_{pveId}_{Utils.GetTimestamp()}";
        // The line above composes the play id from the user id, pveId and a timestamp. It is
        // stored globally so that BattleEnd can send the same play_id with play_ends.
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "play_id", GlobalVariables.LAST_BATTLE_ID },
            { "mode", "pve" },
            { "pve_energy_used", 0 },
            { "mission_number", pveId }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("play_starts", analytics);

    }

    /// <summary>
    /// PvP counterpart of BattleEnd. It adds rewards (artifacts, pieces, trophies) and both
    /// players' defense levels, and has no mission key.
    /// </summary>
    public void BattleEnd_PVP(bool win, bool timedOut, float timeLeft, List<GameObject> titans, float towers, int defenderDefenseLevel, int attackerDefenseLevel, int t, int u, int pieces, int artifacts, int trophies)
    {
        IDictionary<string, object>     evento;
        int                             damaged = 0;
        int                             destroyed = 0;
        int                             idx = 0;
        GameObject                      g;

        foreach (GameObject titan in titans)
        {
            g = titan;

            if (g.GetComponent<StatsControl>().didReciveAnyDamage())
            {
                if (g.GetComponent<StatsControl>().getCurrentArmor() <= 0)
                {
                    destroyed++;
                }
                else
                {
                    damaged++;
                }
            }
            idx++;
        }

        // The Unity/CalvenoAnalytics payload carries towers and timeLeft raw, while DeltaDNA below
        // gets them ×100 and rounded, as in BattleEnd.
        evento = new Dictionary<string, object>
        {
            {"artifacts", artifacts},
            {"pieces", pieces},
            {"trophies", trophies},
            {"win", win},
            {"completed", towers},
            {"destroyed", destroyed},
            {"timeleft", timeLeft},
            {"attacker", attackerDefenseLevel},
            {"defender", defenderDefenseLevel},
            {"damaged", damaged}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("pvp_end", evento);
        CalvenoAnalytics.Instance.SendEvent("pvp_end", (Dictionary<string, object>)evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pvp_end")
            .AddParam("artifacts", artifacts)
            .AddParam("pieces", pieces)
            .AddParam("trophies", trophies)
            .AddParam("win", win)
            .AddParam("completed", Mathf.RoundToInt(towers * 100))
            .AddParam("destroyed", destroyed)
            .AddParam("timeleft", Mathf.RoundToInt(100 * timeLeft))
            .AddParam("attacker", attackerDefenseLevel)
            .AddParam("defender", defenderDefenseLevel)
            .AddParam("damaged", damaged);
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        string endType = string.Empty;
        // Same precedence as the PvE end: win beats timedOut, and anything else is a defeat.
        if (win) {
            endType = "win";
        } else if (timedOut) {
            endType = "timeOut";
        } else {
            endType = "defeat";
        }

        JSONArray resourcesChange = new JSONArray();
        resourcesChange["t"] = new JSONData(t);
        resourcesChange["u"] = new JSONData(u);

        // Maximum battle time comes from pvpStartData at the current GlobalVariables.PvP.LEVEL.
        // Unlike the PvE path, the key's presence is not checked first.
        float battleMaxTime = GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].time;
        float timeSpent = battleMaxTime - timeLeft;

        // play_id is the one BattleStart_PVP stored, and defender_id is read from the same global
        // enemy id used when it was built.
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "play_id", GlobalVariables.LAST_BATTLE_ID },
            { "mode", "pvp" },
            { "pve_energy_used", 0 },
            { "defender_id", GlobalVariables.PvP.ENEMY_USER_ID },
            { "length_ms", Mathf.RoundToInt( timeSpent * 1000 ) },
            { "end_type", endType },
            { "resources_change", resourcesChange }
        };

        KongregateAPI.GetAPI().Analytics.AddEvent("play_ends", analytics);
    }

    /// <summary>
    /// PvP counterpart of BattleStart. fromRevange is reported as "revenge", and "damaged" again
    /// means titans entering with less than full armor.
    /// </summary>
    public void BattleStart_PVP(List<Titan> titans, bool fromRevange)
    {
        int[]                           key = new int[3];
        uint[]                          power = new uint[3];
        int                             damaged = 0;
        int                             idx = 0;
        uint                            force = 0;

        // Three fixed slots as in BattleStart, so a fourth titan throws IndexOutOfRangeException
        // and a non-numeric uid throws FormatException.
        foreach (Titan t in titans)
        {
            key[idx] = int.Parse(t.uid);
            power[idx] = t.withPilotPower;
            force += t.withPilotPower;
            if (t.armor < t.stats.armor)
            {
                damaged++;
            }
            idx++;
        }

        IDictionary<string, object>     evento;

        evento = new Dictionary<string, object>
        {
            {"key0", key[0]},
            {"key1", key[1]},
            {"key2", key[2]},
            {"power0", power[0]},
            {"power1", power[1]},
            {"power2", power[2]},
            {"damaged", damaged},
            {"revenge", fromRevange}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("pvp_start", evento);
        CalvenoAnalytics.Instance.SendEvent("pvp_start", (Dictionary<string, object>)evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pvp_start")
            .AddParam("key0", key[0])
            .AddParam("key1", key[1])
            .AddParam("key2", key[2])
            .AddParam("power0", power[0])
            .AddParam("power1", power[1])
            .AddParam("power2", power[2])
            .AddParam("damaged", damaged)
            .AddParam("revenge", fromRevange);
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        GlobalVariables.LAST_BATTLE_ID = $"{ConnectionManager.userID}_{GlobalVariables.PvP.ENEMY_USER_ID}_{Utils.GetTimestamp()}";
        // The line above builds the play id from this user's id, the enemy's id and a timestamp,
        // for BattleEnd_PVP to reuse.
        Dictionary<string, object> analytics = new Dictionary<string, object>
        {
            { "play_id", GlobalVariables.LAST_BATTLE_ID },
            { "mode", "pvp" },
            { "pve_energy_used", 0 },
            { "defender_id", GlobalVariables.PvP.ENEMY_USER_ID }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("play_starts", analytics);
    }

    /// <summary>
    /// skill travels as "id" (and "identification" for DeltaDNA); pilot and level keep their names
    /// on every target.
    /// </summary>
    public void SkillLevelUp(string pilot, string skill, int level)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"level", level},
            {"pilot", pilot},
            {"id", skill}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("skill_levelup", evento);
        CalvenoAnalytics.Instance.SendEvent("skill_levelup", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("skill_levelup")
            .AddParam("level", level)
            .AddParam("pilot", pilot)
            .AddParam("identification", skill);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("skill_levelup", evento);
    }
    /// <summary>
    /// Single-field event naming the unlocked pilot, sent to all four targets.
    /// </summary>
    public void UnlockPilot(string pilot)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"pilot", pilot}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("pilot_unlock", evento);
        CalvenoAnalytics.Instance.SendEvent("pilot_unlock", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pilot_unlock")
            .AddParam("pilot", pilot);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("pilot_unlock", evento);
    }
    /// <summary>
    /// Same shape as UnlockPilot, plus the medal level.
    /// </summary>
    public void PilotMedalUp(string pilot, int level) {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"pilot", pilot},
            {"level", level}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("pilot_medalup", evento);
        CalvenoAnalytics.Instance.SendEvent("pilot_medalup", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("pilot_medalup")
            .AddParam("pilot", pilot)
            .AddParam("level", level);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("pilot_medalup", evento);
    }
    /// <summary>
    /// reward is sent unmodified as "id"; DeltaDNA names it "identification".
    /// </summary>
    public void MarketClaim(string reward)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"id", reward}
        };
        UnityEngine.Analytics.Analytics.CustomEvent("market_claim", evento);
        CalvenoAnalytics.Instance.SendEvent("market_claim", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("market_claim")
            .AddParam("identification", reward);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("market_claim", evento);
    }
    // Register:
    public void StartRegister()
    {
    }
    public void EndRegister()
    {
    }

    // Login:
    public void StartLogin()
    {
    }
    public void EndLogin()
    {
    }

    /// <summary>
    /// Step events go to CalvenoAnalytics and DeltaDNA as the step's integer value. Kongregate
    /// instead gets a loading_ends record describing the stage that just finished.
    /// </summary>
    public void Register(REGISTER_EVENT step)
    {
		Dictionary<string, object>      evento;
        evento = new Dictionary<string, object>()
        {
            {"step", (int) step}
        };
        CalvenoAnalytics.Instance.SendEvent("register_v2", evento, true);

        // DDNA
        GameEvent gameEvent = new GameEvent("register_v2").AddParam("step", (int)step);
        DDNA.Instance.RecordEvent(gameEvent);

        //Kongregate
        string loadingType = string.Empty;
        double loadingTime = 0;

        // The first step measures load time from application start, in milliseconds, and stamps
        // Kong.lastTs as the reference for later steps.
        if ( step == REGISTER_EVENT.TRY_REGISTER)
        {
            loadingType = "app_init";
            loadingTime = Time.realtimeSinceStartup * 1000;

            // Current UTC time as milliseconds since the Unix epoch.
            Kong.lastTs = ( System.DateTime.Now.ToUniversalTime() - new System.DateTime( 1970, 1, 1 ) ).TotalMilliseconds;

        } else
        {
            // Later steps name the stage before this one by stepping the enum value back by one;
            // the step right after TRY_REGISTER is labelled "TRY_REGISTER". Enum ToString yields a
            // plain number if step - 1 is not a defined member.
            loadingType = (((REGISTER_EVENT) (step - 1))).ToString();
            loadingTime = Kong.GetNextTime();
        }

        evento = new Dictionary<string, object>
        {
            { "loading_type", loadingType },
            { "load_time_ms", loadingTime }
        };

        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("loading_ends", evento);
    }
    /// <summary>
    /// Opens a Kongregate purchase for one unit of the store product id, with no extra fields. Only
    /// Kongregate is told about it.
    /// </summary>
    public void StartPurchase (UnityEngine.Purchasing.Product product) {
        Dictionary<string, object> analyticsProducts = new Dictionary<string, object>();
        KongregateAPI kongregate = KongregateAPI.GetAPI();

        kongregate.Analytics.StartPurchase(product.definition.id, 1, analyticsProducts);
    }
    /// <summary>
    /// Closes the Kongregate purchase as "FAIL", keyed by the product's transaction id, with the
    /// failure reason as text.
    /// </summary>
    public void PurchaseFailed (UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason) {
        Dictionary<string, object> evento;
        KongregateAPI kongregate;

        evento = new Dictionary<string, object>
        {
            {"type", product.definition.id}, 
            {"reason", failureReason.ToString()}
        };

        kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.FinishPurchase("FAIL", product.transactionID, evento);
    }
    /// <summary>
    /// Used when the store reported a purchase but its receipt was rejected; this closes it as
    /// "RECEIPT_FAIL".
    /// </summary>
    public void PurchaseVerificationFailed (UnityEngine.Purchasing.Product product) {
        Dictionary<string, object> evento;
        KongregateAPI kongregate;

        evento = new Dictionary<string, object>
        {
            {"type", product.definition.id}
        };

        kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.FinishPurchase("RECEIPT_FAIL", product.transactionID, evento);
    }
    /// <summary>
    /// Funnel steps go to CalvenoAnalytics and DeltaDNA only, with the step as an integer.
    /// </summary>
    public void PurchaseFunnel(PURCHASE_FUNNEL step)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>()
        {
            {"step", (int) step}
        };
        CalvenoAnalytics.Instance.SendEvent("purchase_v2", evento, true);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("purchase_v2").AddParam("step", (int)step);
        DDNA.Instance.RecordEvent(gameEvent);
    }

    /// <summary>
    /// Same flow as Register. TRY_LOGIN measures load time from startup and resets Kong.lastTs;
    /// later steps report the previous LOGIN_EVENT member's name and Kong.GetNextTime.
    /// </summary>
    public void Login(LOGIN_EVENT step)
    {
        Dictionary<string, object>      evento;
		
		evento = new Dictionary<string, object>()
        {
            {"step", (int) step}
        };
        CalvenoAnalytics.Instance.SendEvent("login_v2", evento, true);

        // DDNA
        GameEvent gameEvent = new GameEvent("login_v2").AddParam("step", (int)step);
        DDNA.Instance.RecordEvent(gameEvent);

        // Kongregate
        string loadingType = string.Empty;
        double loadingTime = 0;

        if ( step == LOGIN_EVENT.TRY_LOGIN)
        {
            loadingType = "app_init";
            loadingTime = Time.realtimeSinceStartup * 1000;
            Kong.lastTs = ( System.DateTime.Now.ToUniversalTime() - new System.DateTime( 1970, 1, 1 ) ).TotalMilliseconds;
        } else
        {
            loadingType = (((LOGIN_EVENT) (step - 1))).ToString();
            loadingTime = Kong.GetNextTime();
        }

        evento = new Dictionary<string, object>
        {
            { "loading_type", loadingType },
            { "load_time_ms", loadingTime }
        };
        KongregateAPI kongregate = KongregateAPI.GetAPI();
        kongregate.Analytics.AddEvent("loading_ends", evento);
    }

    // Intro:
    public void IntroStart()
    {
	}
		
	/// <summary>
	/// Intro steps go to CalvenoAnalytics and DeltaDNA. Kongregate also gets a tutorial_step_ends
	/// record whose is_final is the finished flag, false by default.
	/// </summary>
	public void Intro(int step, bool finished = false)
    {
        Dictionary<string, object>      evento;
        evento = new Dictionary<string, object>()
        {
            {"step", step}
        };
        CalvenoAnalytics.Instance.SendEvent("intro_v2", evento, true);

        // DDNA
        GameEvent ddnaEvent = new GameEvent("intro_v2").AddParam("step", step);
        DDNA.Instance.RecordEvent(ddnaEvent);

        // Kongregate
        Dictionary<string, object> analytics = new Dictionary<string, object> 
        {
            { "tutorial_type", "intro_tutorial" },
            { "step_number", step },
            { "is_final", finished }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", analytics);
    }
		
	public void IntroEnd()
    {		
	}

	public void StartTutorial()
    {
	}
		
	public void EndTutorial()
    {
        Dictionary<string, string> eventoTap = new Dictionary<string, string>();
        eventoTap["Time"] = Utils.GetTimestamp().ToString();
	}

    /// <summary>
    /// The event name carries the tutorial version from tutorialConsts; for example a
    /// "tutorial_version" value of 3 gives "tutorial_v3". Kongregate is not notified.
    /// </summary>
    public void Tutorial(int step)
    {
        Dictionary<string, object>      evento;
        evento = new Dictionary<string, object>()
        {
            {"step", step}
        };
        CalvenoAnalytics.Instance.SendEvent("tutorial_v" + GameDataManager.Instance.tutorialConsts["tutorial_version"].Value, evento, true);

        //DeltaDNA
        string version = GameDataManager.Instance.tutorialConsts["tutorial_version"].Value;
        GameEvent ddnaEvent = new GameEvent("tutorial_v"+version).AddParam("step", step);
        DDNA.Instance.RecordEvent(ddnaEvent);
    }

	public void StartTutorial_Mini(int id)
    {
        Dictionary<string, string> eventoTap = new Dictionary<string, string>();
        eventoTap["Time"] = Utils.GetTimestamp().ToString();
    }
		
	public void EndTutorial_Mini(int id)
    {
	}

	public void Tutorial_Mini(int id, int step)
    {	
		Dictionary<string, object>      evento;

        // Custom Analytics
		evento = new Dictionary<string, object>()
		{
				{"step", step}
		};
		// The name combines the mini-tutorial id with the shared "minitut_version" constant; id 2
		// and version 1 give "minitutorial_2_v1".
		CalvenoAnalytics.Instance.SendEvent("minitutorial_" + id.ToString() + "_v" + GameDataManager.Instance.tutorialConsts["minitut_version"].Value, evento, true);

        // DDNA
        string version = GameDataManager.Instance.tutorialConsts["minitut_version"].Value;
        string strId = id.ToString();
		GameEvent ddnaEvent = new GameEvent("minitutorial_"+ strId +"_v"+ version).AddParam("step", step);
		DDNA.Instance.RecordEvent(ddnaEvent);

        // Kongregate
        evento = new Dictionary<string, object> 
        {
            { "tutorial_type", "intro_tutorial_" + id },
            { "step_number", step },
            { "is_final", false }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", evento);
    }
		
	/// <summary>
	/// Battle tutorials look up a version per id, and the final step is flagged through finished
	/// for Kongregate.
	/// </summary>
	public void BattleTutorial(int id, int step, bool finished)
    {
		Dictionary<string, object>      evento;

        // Custom Analytics
		evento = new Dictionary<string, object>()
		{
			{"step", step}
		};
		// The lookup key always puts a 0 before the id: id 1 reads "battle_01_tutorial_version",
		// while id 12 reads "battle_012_tutorial_version". The event name itself has no zero, as
		// in "battle_1_v" plus the version.
		CalvenoAnalytics.Instance.SendEvent("battle_" + id.ToString() + "_v" + GameDataManager.Instance.tutorialConsts["battle_0" + id.ToString() + "_tutorial_version"].Value, evento, true);

        // DDNA
        string version = GameDataManager.Instance.tutorialConsts["battle_0" + id.ToString() + "_tutorial_version"].Value;
        string strId = id.ToString();
        GameEvent ddnaEvent = new GameEvent("battle_"+ strId +"_v"+ version).AddParam("step", step);
        DDNA.Instance.RecordEvent(ddnaEvent);

        Debug.Log( "Analytics battle tutorial: " + id + " | " + step );

        // Kongregate
        evento = new Dictionary<string, object> 
        {
            { "tutorial_type", "battle_tutorial_" + id },
            { "step_number", step },
            { "is_final", finished }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", evento);
    }

    /// <summary>
    /// id serves both as the event name prefix and as the prefix of its version key; id "shop" with
    /// version 2 sends "shop_v2" and reads "shop_tutorial_version".
    /// </summary>
    public void ContextTutorial(string id, int step, bool finished) 
    {
        Dictionary<string, object>      evento;

        // Custom Analytics
        evento = new Dictionary<string, object>()
        {
            {"step", step}
        };
        CalvenoAnalytics.Instance.SendEvent(id + "_v" + GameDataManager.Instance.tutorialConsts[id + "_tutorial_version"].Value, evento, true);

        // DDNA
        string version = GameDataManager.Instance.tutorialConsts[id + "_tutorial_version"].Value;

        GameEvent ddnaEvent = new GameEvent(id + "_v" + version).AddParam("step", step);
        DDNA.Instance.RecordEvent(ddnaEvent);

        // Kongregate
        evento = new Dictionary<string, object> 
        {
            { "tutorial_type", "context_tutorial_" + id },
            { "step_number", step },
            { "is_final", finished }
        };
        KongregateAPI.GetAPI().Analytics.AddEvent("tutorial_step_ends", evento);
    }

	/// <summary>
	/// With the default onlyDDNA = true, only DeltaDNA's game-started event fires. Passing false
	/// also sends session_start, through ConnectionManager rather than CalvenoAnalytics.Instance.
	/// </summary>
	public void SessionStart(string sessionId, int ts, bool onlyDDNA = true)
	{
        if (!onlyDDNA)
        {
            Dictionary<string, object> evento;

            evento = new Dictionary<string, object>
            {
                {"key", sessionId},
                {"ts", ts}
            };
            ConnectionManager.Instance.SendCalvenoAnalytics("session_start", evento);
        }

		// DDNA
		DDNA.Instance.SetGameStartedEvent();
	}

	/// <summary>
	/// CalvenoAnalytics receives sessionId as a string. DeltaDNA needs it as an int, so a
	/// non-numeric id throws FormatException after the first send.
	/// </summary>
	public void SessionEnd(string sessionId, int ts, int duration)
    {
        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"key", sessionId},
            {"end_ts", ts},
            {"duration", duration}
        };
        CalvenoAnalytics.Instance.SendEvent("session_end", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("session_end")
            .AddParam("key", int.Parse(sessionId))
            .AddParam("end_ts", ts)
            .AddParam("duration", duration);
        DDNA.Instance.RecordEvent(gameEvent);
    }

	/// <summary>
	/// Attaches the active scene's name so the warning can be tied to where it happened.
	/// </summary>
	public void MemoryWarning(string message)
	{
		Scene scene = SceneManager.GetActiveScene();
	    string sceneName = scene.name;

        Dictionary<string, object>      evento;

        evento = new Dictionary<string, object>
        {
            {"message", message},
            {"scene", sceneName}
        };
        CalvenoAnalytics.Instance.SendEvent("memoryWarning", evento, false);

        //DeltaDNA
        GameEvent gameEvent = new GameEvent("memoryWarning")
            .AddParam("message", message)
            .AddParam("scene", sceneName);
        DDNA.Instance.RecordEvent(gameEvent);
	}

    /// <summary>
    /// Records a completed store purchase. res is the amount of premium virtual currency granted,
    /// and the price is in the store's local currency.
    /// </summary>
    public void Purchase(UnityEngine.Purchasing.Product product, int res)
    {
        Dictionary<string, object>      evento;

        // The receipt is parsed as JSON and its "Payload" field is extracted; that payload becomes
        // both the "trace" value and the DeltaDNA transaction receipt.
        JSONClass onlyPayload = JSONNode.Parse (product.receipt).AsObject;
        string payloadValue = onlyPayload ["Payload"].Value;

        decimal price = product.metadata.localizedPrice;

		// CalvenoAnalytics gets the price as the store's decimal, while DeltaDNA gets an integer
		// count of hundredths.
		evento = new Dictionary<string, object>
        {
            {"id", product.definition.id},
            {"price", price},
            {"currency", product.metadata.isoCurrencyCode},
            {"trace", payloadValue},
            {"token", product.transactionID},
        };

        CalvenoAnalytics.Instance.SendEvent("purchase", evento, false);

        //DeltaDNA
        GameEvent ddnaEvent = new GameEvent("purchase")
            .AddParam("identification", product.definition.id)
            .AddParam("price", decimal.ToInt32(price*100))
            .AddParam("currency", product.metadata.isoCurrencyCode)
            .AddParam("token", product.transactionID);

        // decimal.ToInt32 truncates toward zero, so 4.99 becomes 499 and 0.995 becomes 99. A value
        // outside the int range throws OverflowException.
        DDNA.Instance.RecordEvent(ddnaEvent);

        //DeltaDNA Transaction
        Transaction transaction = new Transaction(product.definition.id, "PURCHASE",
            new Product().AddVirtualCurrency(product.metadata.localizedTitle, "PREMIUM", res),
                new Product().SetRealCurrency(product.metadata.isoCurrencyCode, decimal.ToInt32(price*100)))
        .SetTransactionId(product.transactionID)
                .SetTransactorId(ConnectionManager.userID)
            .SetProductId(product.definition.id)
            .SetReceipt(payloadValue)
            .SetServer("APPLE");

        DDNA.Instance.RecordEvent(transaction);

        // appsflyer
        try {
            // Steps from here on are each wrapped in try/catch, so a failure is reported through
            // SendError and the remaining steps still run. The earlier CalvenoAnalytics and
            // DeltaDNA calls have no such guard.
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues.Add("af_currency", product.metadata.isoCurrencyCode);
            eventValues.Add("af_content_type", product.definition.id);
            // Revenue is sent as the decimal's ToString, which is formatted with the current
            // culture.
            eventValues.Add("af_revenue", product.metadata.localizedPrice.ToString());
            eventValues.Add("af_quantity", "1");
            AppsFlyer.trackRichEvent("af_purchase", eventValues);
        } catch (System.Exception ex) { ConnectionManager.Instance.SendError("AppsFlyerPurchase", ex.Message); }

        try
        {
            Dictionary<string, object> packEvent = new Dictionary<string, object>();
            packEvent["pack"] = product.definition.id;
        } catch (System.Exception ex) { ConnectionManager.Instance.SendError("FacebookPurchase", ex.Message); }

        //Kongregate
        try {
            KongregateAPI kongregate = KongregateAPI.GetAPI();
            evento = new Dictionary<string, object>
            {
                { "type", product.definition.id }
            };
            // Closes the purchase that StartPurchase opened, matched by transaction id, as a
            // success.
            kongregate.Analytics.FinishPurchase("SUCCESS", product.transactionID, evento);
        } catch (System.Exception ex) { ConnectionManager.Instance.SendError("KongPurchase", ex.Message); }
    }

	// Convert dictionary of <string, object> to dictionary of <string, string>, for standard analytics
	public static Dictionary<string, string> DicObject2String(Dictionary<string, object> dic)
	{
		// Each value is turned into a string with ToString, so a null value throws
		// NullReferenceException. Numbers are formatted with the current culture.
		Dictionary<string, string> standardEvent = new Dictionary<string, string>();
		foreach (var entry in dic)
			standardEvent[entry.Key] = entry.Value.ToString();
		
		return standardEvent;
	}
	
	#endregion
	
	#region Utils
	
	/// <summary>
	/// Turns a receipt file location into Base64 text of the file's bytes.
	/// </summary>
	public static string readIOSReceipt(string originalReceiptUrl)
	{
		string path = string.Empty;
		if (originalReceiptUrl.StartsWith("file://"))
			path = originalReceiptUrl.Substring(7);
		else
			path = originalReceiptUrl;
		
		// A missing file yields an empty string rather than an exception.
		if (File.Exists(path))
		{
			return Convert.ToBase64String(File.ReadAllBytes(path));
		}
		return string.Empty;
	}
	#endregion


}
