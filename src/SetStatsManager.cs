/*
 * Copies combat stats onto the StatsControl components of battle objects before a fight. For a
 * defense, armor, DPS, range and bonus each pick their source by mode: the alliance map state or
 * shared defense data in alliance play, shared game data in campaign (with tutorial overrides and
 * level multipliers), the enemy player in PvP, or the local player otherwise.
 * initSetStatsToAllObjects walks grid layers 0, 2 and 3 and then sets the door. For a mech,
 * setStatsToThisTitan sets armor, damage and speed, then calls loadPilot, which builds the skill
 * list and sorts it through KurczeSorttoWKoncu; the two share currentPilot, so it must be set
 * before sorting.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetStatsManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the manager that woke last is the one other code reaches.
	/// </summary>
	public static SetStatsManager instance;
	/// <summary>
	/// Name of the pilot whose skills loadPilot is sorting; KurczeSorttoWKoncu reads it because a
	/// comparer receives only the two pairs.
	/// </summary>
	private string currentPilot = string.Empty;

    /// <summary>
    /// When true, loadPilot ignores the skills the player owns and gives the pilot every skill
    /// GetSkillsForPilot returns, with no inactive list.
    /// </summary>
    public static bool ADD_ALL_SKILLS = false;
    

    void OnDestroy()
    {
        // Cleared only if it still points here, so destroying an older manager does not wipe a
        // newer one.
        if (instance == this)
        {
            instance = null;
        }
    }

	void Awake()
	{
		instance=this;
	}
	
	/// <summary>
	/// Each stat has its own if-chain over the same mode tests, so sources can differ per stat: in
	/// alliance war, armor comes from the map state while DPS, range and bonus come from shared
	/// defense data.
	/// </summary>
	public void SetStatstoThisDefense(GameObject d, bool useBoss=false){
		StatsControl sc = d.GetComponent<StatsControl>();
		string nn = DefenseEditorManager.getDefenseNameBasedOnID(d.GetComponent<ObjectID>().myID);
		// IDs with no defense name leave the object's stats unchanged.
		if (nn == string.Empty) 
			return;
		
		// Unlike the later chains, this test also covers alliance defense outside initial editing,
		// not only war battles.
		if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE || 
            (!MegaManagerAllianceDefense.INITIAL_EDITING && GlobalVariables.Defense.GO_TO_ALLIANCES))
        {
			SetAllianceMapStatsToThisStats(sc);
		}
		else if(!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP)
        {
			// Campaign battle: the tutorial forces a fixed armor. Whichever value is chosen is
			// scaled again by the level armor multiplier at the end of this method.
			sc.armor = TutorialManager.instance.active ? 1200f : GameDataManager.Instance.defensesStats[nn].GetArmor ();
		}
		else if(!GridControl.instance.isDefenseEditor && MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest){
			// Attacking another player, so the values come from the enemy player. A self-defense
			// test falls through to the local player instead.
			sc.armor = GlobalVariables.PvP.ENEMY_PLAYER.GetDefenseArmor(nn);
			
		}
		else
        {
			// Defense editor or self-defense test: the local player's own values are used.
			Player p = PlayerManager.Instance.player;
			sc.armor = p.GetDefenseArmor(nn);
			
		}

		if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
        {
			sc.energyDPS = GameDataManager.Instance.defensesStats[nn].GetDPS();
		}
        else if (!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP)
        {
			sc.energyDPS = GameDataManager.Instance.defensesStats[nn].GetDPS();
		}
		else if(!GridControl.instance.isDefenseEditor && MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest){
			
			sc.energyDPS = GlobalVariables.PvP.ENEMY_PLAYER.GetDefenseDamage(nn);
		}
		else
        {
			Player p = PlayerManager.Instance.player;
			sc.energyDPS = p.GetDefenseDamage(nn);
		}
		if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
        {
			sc.energyRange = GameDataManager.Instance.defensesStats[nn].energyRange;
		}
        else if (!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP)
        {
			sc.energyRange = TutorialManager.instance.active ? 8f : 
                GameDataManager.Instance.defensesStats[nn].energyRange;
		}
		else if(!GridControl.instance.isDefenseEditor && MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest){
			sc.energyRange = GlobalVariables.PvP.ENEMY_PLAYER.GetDefenseRange(nn);
		}
		else
        {
			Player p = PlayerManager.Instance.player;
			sc.energyRange = p.GetDefenseRange(nn);
		}
		if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
        {
			sc.bonus = GameDataManager.Instance.defensesStats[nn].GetBonus();
		}
        else if (!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP)
        {
			sc.bonus = GameDataManager.Instance.defensesStats[nn].GetBonus();
		}
		else if(!GridControl.instance.isDefenseEditor && MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest){
			sc.bonus = GlobalVariables.PvP.ENEMY_PLAYER.GetDefenseBonus(nn);
		}
		else
        {
			Player p = PlayerManager.Instance.player;
			sc.bonus = p.GetDefenseBonus(nn);
		}

		// These stats come from shared data in every mode.
		sc.cadency = GameDataManager.Instance.defensesStats[nn].cadency;
		sc.shield = GameDataManager.Instance.defensesStats[nn].shield;
		sc.canAttackThroughObstacles = GameDataManager.Instance.defensesStats[nn].canAttackThroughObstacles;
		sc.canAttackWithAirBomb = GameDataManager.Instance.defensesStats[nn].canAttackWithAirBomb;
		sc.areaDamageOfAirBomb = GameDataManager.Instance.defensesStats[nn].areaDamageOfAirBomb;
		// A shield of zero or less becomes -1, the same value doors and mechs get.
		if(GameDataManager.Instance.defensesStats[nn].shield <= 0f)sc.shield = -1f;

		// Outside the editor and PvP, armor and DPS are scaled by the level generator data for the
		// current PvE mode and level type. For example, 1000 armor with armorMultiplier 1.5 gives
		// 1500. This runs after the tutorial override, so the fixed tutorial armor is scaled too.
		if(!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP){
			sc.armor = sc.armor*GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].
				armorMultiplier;
			sc.energyDPS = sc.energyDPS*GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE]
				.dpsMultiplier;
		}

	
	}

    /// <summary>
    /// Reads the alliance map state, keyed by the object's uniqueId. Armor is set from
    /// "&lt;id&gt;_total_armor" first, and then the "&lt;id&gt;_armor" value is passed to SetArmor.
    /// </summary>
    private void SetAllianceMapStatsToThisStats(StatsControl stats)
    {
        stats.armor = MegaManagerBattle.ALLIANCE_MAP_STATUS["state"].AsObject[stats.myBattleComponent._myObjectID.uniqueId.ToString() + "_total_armor"].AsFloat;
        stats.SetArmor(MegaManagerBattle.ALLIANCE_MAP_STATUS["state"].AsObject[stats.myBattleComponent._myObjectID.uniqueId.ToString() + "_armor"].AsFloat);
    }

	/// <summary>
	/// Covers columns 0 to 29 and every row. Layer 0 objects get the full SetStatstoThisDefense,
	/// layer 2 objects get only DPS and range, and layer 3 objects get only bonus. The door is set
	/// last.
	/// </summary>
	public void initSetStatsToAllObjects(){
		bool isBossWithDoorDefense = !GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP && 
            GlobalVariables.ruinLevelGenerationData.isBoss;
        // On boss campaign levels and in destroyAllMode, InitForBoss runs on the door before any
        // stats are set.
        if (isBossWithDoorDefense ||
            (MegaManagerBattle.instance != null && MegaManagerBattle.instance.destroyAllMode))
        {
			GridControl.instance.doorObject.GetComponent<DoorsControl>().InitForBoss();
		}
        for (int i = 0; i < 30; i++){
			for (int j = 0; j < GridControl.WORLD_HEIGHT; j++){
                // Layer 0 cells holding 777 or 0, cells with no object, and objects whose name
                // contains "Grid" are skipped.
                if (GridControl.instance.gridIDs[0, i, j] != 777 && GridControl.instance.gridIDs[0, i, j] != 0 && GridControl.instance.gridGameObjects[0, i, j] != null){
                    if (!GridControl.instance.gridGameObjects[0, i, j].name.Contains("Grid"))
                    {
                        SetStatstoThisDefense(GridControl.instance.gridGameObjects[0, i, j], isBossWithDoorDefense);
                    }
                }
				if(GridControl.instance.gridIDs[2,i,j] != 0 && GridControl.instance.gridGameObjects[2,i,j] != null){
					StatsControl sc = GridControl.instance.gridGameObjects[2,i,j].GetComponent<StatsControl>();
					string nn = DefenseEditorManager.getDefenseNameBasedOnID(GridControl.instance.gridIDs[2,i,j]);
					// The continue also skips the layer 3 check for this cell.
					if(nn == string.Empty)continue;
					if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
                    {
						sc.energyDPS = GameDataManager.Instance.defensesStats[nn].GetDPS();
					}
                    else if (!GridControl.instance.isDefenseEditor && !MegaManagerBattle.instance.isPvP)
                    {
						sc.energyDPS = GameDataManager.Instance.defensesStats[nn].GetDPS();
					}
					else if(!GridControl.instance.isDefenseEditor && MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest){
                        sc.energyDPS = GlobalVariables.PvP.ENEMY_PLAYER.GetDefenseDamage(nn);
					}
					else{
						Player p = PlayerManager.Instance.player;
						sc.energyDPS = p.GetDefenseDamage(nn);
					}
					// Here range always uses the shared value, whatever the mode, unlike layer 0
					// defenses.
					sc.energyRange = GameDataManager.Instance.defensesStats[nn].energyRange;
				}

				if(GridControl.instance.gridIDs[3,i,j] != 0 && GridControl.instance.gridGameObjects[3,i,j] != null){
					StatsControl sc = GridControl.instance.gridGameObjects[3,i,j].GetComponent<StatsControl>();
					string nn = DefenseEditorManager.getDefenseNameBasedOnID(GridControl.instance.gridIDs[3,i,j]);
					if(nn == string.Empty)continue;
					// Bonus comes from shared data in every mode.
					sc.bonus = GameDataManager.Instance.defensesStats[nn].GetBonus();
				}
			}

		}
		// Door armor comes from the alliance map state in alliance wars (IS_ALLIANCE_WARS, not
		// ALLIANCE_WAR_BATTLE), from the defense building data for the PvP LEVEL in PvP, and from
		// the level generator data otherwise. The door's shield is always -1.
		if(!GridControl.instance.isDefenseEditor){
            if (GlobalVariables.PvP.IS_ALLIANCE_WARS)
            {
                SetAllianceMapStatsToThisStats(GridControl.instance.doorObject.GetComponent<StatsControl>());
            }
            else if (MegaManagerBattle.instance.isPvP)
            {
                GridControl.instance.doorObject.GetComponent<StatsControl>().armor =
                    GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
            }
            else
            {
                GridControl.instance.doorObject.GetComponent<StatsControl>().armor = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;

            }
            GridControl.instance.doorObject.GetComponent<StatsControl>().shield = -1f;
        }
			
	}
	
	/// <summary>
	/// AI mechs have armor scaled by clone multiplier index 1 and both damages by index 0; for
	/// example, armor 500 with multiplier 1.2 gives 600. Player mechs keep raw values. The pilot
	/// name is stored on stats before loadPilot, which reads it from there.
	/// </summary>
	public void setStatsToThisTitan(StatsControl stats, Titan t, bool aiTitan = false, PlayerPilot pp = null )
	{ 
		if (aiTitan) {
			stats.armor = ((float)t.stats.armor)*(float)GameDataManager.Instance.damageAndArmorAndPilotLevelTitanCloneMultipiers[1];
            Debug.Log("t.stats.armor: " + t.stats.armor);
			// If scaling gives zero or less, the raw armor is used instead.
			if(stats.armor <= 0f)stats.armor = (float)t.stats.armor;
			stats.AssignArmorTitanAI();
            // An AI mech with no current armor starts destroyed. The alliance map state, when it
            // applies, then overwrites armor.
            if (stats.getCurrentArmor() <= 0f) stats.MakeDestroyed();
			if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE || (GlobalVariables.Defense.GO_TO_ALLIANCES && !MegaManagerAllianceDefense.INITIAL_EDITING))
            {
				SetAllianceMapStatsToThisStats(stats);
			}
		}
		else{
			stats.armor = (float)t.stats.armor;
			stats.AssignArmorTitan();
		}
		if (aiTitan) {
			// A damage of zero or less gives -1 instead of being multiplied; for example, melee
			// damage 0 gives explosionDPS -1.
			stats.explosionDPS = ((float)t.stats.meleeDamage>0f)?((float)t.stats.meleeDamage)*
				(float)GameDataManager.Instance.damageAndArmorAndPilotLevelTitanCloneMultipiers[0]
				:-1f;
			stats.energyDPS = ((float)t.stats.rangeDamage>0f)?((float)t.stats.rangeDamage)*
				(float)GameDataManager.Instance.damageAndArmorAndPilotLevelTitanCloneMultipiers[0]
				:-1f;
		} else {
			stats.explosionDPS = ((float)t.stats.meleeDamage>0f)?((float)t.stats.meleeDamage):-1f;
			stats.energyDPS = ((float)t.stats.rangeDamage>0f)?((float)t.stats.rangeDamage):-1f;
		}
		stats.movementSpeed = ((float)t.stats.movementSpeed);
		stats.shield = -1f;

		// Cadency and ranges come from the class base stats and are never scaled by the clone
		// multipliers.
		stats.cadency = t.baseStatsByClass.cadency;
		stats.meleeCadency = t.baseStatsByClass.melee_cadency;
		stats.energyRange = t.baseStatsByClass.distance;
		stats.explosionRange = t.baseStatsByClass.melee_distance;

		if(pp == null) pp = t.pilot;

        Debug.Log(stats);
        Debug.Log(pp.name);
		stats.pilotName = pp.name;
		loadPilot(stats.GetComponent<TitansPilotComponent>(), stats, t, pp);

	}

    /// <summary>
    /// Orders two owned skills by the level at which the current pilot's data unlocks them, lowest
    /// first. For example, a skill at level 5 against one at level 10 returns -1. A skill absent
    /// from the data counts as level 0, and if a name sits under several levels, the last one found
    /// wins.
    /// </summary>
    private int KurczeSorttoWKoncu(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        PilotData p = GameDataManager.Instance.pilots[currentPilot];
        int unlockLevelA = 0;
        int unlockLevelB = 0;
        foreach (var pair in p.skills)
        {
            foreach (var skill in pair.Value)
            {
                if (skill == a.Key)
                {
                    unlockLevelA = pair.Key;
                }
                if (skill == b.Key)
                {
                    unlockLevelB = pair.Key;
                }
            }
        }
        if (unlockLevelA > unlockLevelB)
        {
            return 1;
        }
        else if (unlockLevelA < unlockLevelB)
        {
            return -1;
        }
        return 0;
    }

	/// <summary>
	/// Builds a new Pilot and attaches it to tpc. Owned skills keep their owned levels. In the
	/// tutorial they are ordered by pp.SortSkills; otherwise they are sorted by unlock level.
	/// Skills the pilot data lists but pp lacks go into skillsInActive with their unlock level.
	/// </summary>
	public void loadPilot(TitansPilotComponent tpc, StatsControl sc, Titan t, PlayerPilot pp = null )
	{
		Pilot pilot = new Pilot ();
		pilot.name = sc.pilotName;
        // Must happen before the Sort below, whose comparer reads currentPilot.
        currentPilot = pilot.name;
        if (!ADD_ALL_SKILLS)
        {
            if (pp == null)
            {
                // With no PlayerPilot given, the local player's pilot of this name is used.
                pp = PlayerManager.Instance.player.pilots[sc.pilotName];
            }

            if (TutorialManager.instance.active)
            {
                pp.SortSkills();
                foreach (var pair in pp.skills)
                {
                    pilot.skills.Add(SkillsManager.getTheSkill(pair.Key, pair.Value));
                }
            }
            else
            {
                // Owned skills are copied into a list because the comparer works on name-level
                // pairs. List.Sort is not stable, so skills with equal unlock levels can come out
                // in any order.
                List<KeyValuePair<string, int>> sortiert = new List<KeyValuePair<string, int>>();
                foreach (var pair in pp.skills)
                {
                    sortiert.Add(new KeyValuePair<string, int>(pair.Key, pair.Value));
                }
                sortiert.Sort(KurczeSorttoWKoncu);
                foreach (var pair in sortiert)
                {
                    pilot.skills.Add(SkillsManager.getTheSkill(pair.Key, pair.Value));
                }
            }
            // Any listed skill not found among pp's owned skills by name is added as inactive.
            foreach (var v in GameDataManager.Instance.GetSkillsForPilot(pilot.name, 99))
            {
                bool isContains = false;
                foreach (var pair in pp.skills)
                {
                    if (v == pair.Key)
                    {
                        isContains = true;
                        break;
                    }
                }
                if (!isContains)
                {
                    pilot.skillsInActive.Add(SkillsManager.getTheSkill(v, 1), GameDataManager.Instance.GetSkillUnlockLevel(pilot.name, v));
                }
            }
        }
        else
        {
            // for debugging
            foreach (var v in GameDataManager.Instance.GetSkillsForPilot(pilot.name, 99))
            {
                pilot.skills.Add(SkillsManager.getTheSkill(v, 1));
            }
        }
		tpc.myPilot = pilot;

		// Only skills with effectType 4 run at load, in list order, so in the sorted case
		// lower-unlock skills run first.
		foreach(Skill nn in tpc.myPilot.skills){
			if(nn.effectType == 4){
				tpc.executeSkill(nn);
			}
		}

	}

	/// <summary>
	/// Sets the BattleComponent's attack flags from each arm part's attackType. NONE clears both
	/// flags for that side, MELEE sets only melee and RANGED sets only range. Any other value
	/// leaves that side's flags as they were.
	/// </summary>
	public void prepareArmsForTitan(GameObject obj, Titan t){
		BattleComponent bc = obj.GetComponent<BattleComponent>();
		if (t.arm_left.titanPart.attackType == AttackType.NONE) {
			bc.attackWithLeftMelee = false;
			bc.attackWithLeftRange = false;
		} else if (t.arm_left.titanPart.attackType == AttackType.MELEE) {
			bc.attackWithLeftMelee = true;
			bc.attackWithLeftRange = false;
		} else if (t.arm_left.titanPart.attackType == AttackType.RANGED) {
			bc.attackWithLeftMelee = false;
			bc.attackWithLeftRange = true;
		}
		if (t.arm_right.titanPart.attackType == AttackType.NONE) {
			bc.attackWithRightMelee = false;
			bc.attackWithRightRange = false;
		} else if (t.arm_right.titanPart.attackType == AttackType.MELEE) {
			bc.attackWithRightMelee = true;
			bc.attackWithRightRange = false;
		} else if (t.arm_right.titanPart.attackType == AttackType.RANGED) {
			bc.attackWithRightMelee = false;
			bc.attackWithRightRange = true;
		}
	}
}
