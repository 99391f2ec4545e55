/*
 * Turns a player's chosen target into a skill use for the titan whose battle component is stored
 * in the static field CURRNET_BATTLE_COMPONENT_FOR_SKILL. Skill-button code is expected to set
 * that field first. The apply methods then check the tile or object against the skill's range.
 * Each ends in one of three ways: it queues a USE_SKILL action when battle mode 5 is paused, it
 * fires the skill now, or it queues travel into range. Every path ends by clearing the shared
 * field, either directly or through clearAllSkillsInits, which also removes auras, arrows and the
 * active skill button. getTheSkill builds Skill values from GameDataManager data for a given
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Placed on a scene object, and reached through the static instance set in Awake. The apply
/// methods are instance methods but read and write mostly static state shared with BattleComponent,
/// MoveAndSelectComponent and TitansPilotComponent.
/// </summary>
public class SkillsManager : MonoBehaviour {
    // Skill kinds (Skill.type) by the names the battle code uses.
    public const int SK_CHARGE_ID = Skill.TYPE_CHARGE_ID, SK_MISSLE_RAIN_ID = Skill.TYPE_MISSILE_RAIN_ID, SK_LASER_BEAM_ID = Skill.TYPE_LASER_BEAM_ID;
    public const int SK_RAPIR_ID = Skill.TYPE_RAPAIR_ID, SK_REPAIR_ARMOR_ID = Skill.TYPE_HELPDESK_ID, SK_SHIELD_FRIENDLY_ID = Skill.TYPE_FRIENDLY_SHIELD_ID;
    public const int SK_SHIELD_OUTSIDE_ID = Skill.TYPE_SHIELD_RAPAIR_ID, SK_MAGIC_ARMOR_ID = Skill.TYPE_PROTECTION_ID, SK_GOD_MODE_ID = Skill.TYPE_IMMUNITY_ID;
    public const int SK_FRANZY_ID = Skill.TYPE_FRENZY_MULTIPLE_DPS_ID, SK_TELEPORT_ID = Skill.TYPE_TELEPORT_ID, SK_TAUNT_ID = Skill.TYPE_TAUNT_ID;
    public const int SK_LIFEFORM_ID = Skill.TYPE_LIFEFORM_ID, SK_INVISILITY_ID = Skill.TYPE_INVISIBILITY_ID, SK_GRACE_SHOT_ID = Skill.TYPE_GRACESHOT_ID;
    public const int SK_VIBRATION_ID = Skill.TYPE_VIBRETION_ID, SK_TRUMBLE_ID = Skill.TYPE_TRUMBLE_ID, SK_LEECHER_ID = Skill.TYPE_LEECHER_ID, SK_CANALIZER_ID = Skill.TYPE_CANALIZER_ID;
    public const int SK_ADD_RANGE = Skill.TYPE_RANGE_DAMAGE_DPS_INCREASE_ID, SK_ADD_MELEE = Skill.TYPE_MELEE_DAMAGE_DPS_INCREASE_ID;
    public const int SK_ADD_MELEE_HUNGRINESS = Skill.TYPE_MELEE_DAMAGE_DPS_INCREASE_SUPPORT_ID, SK_ADD_RANGE_HUNGRINESS = Skill.TYPE_HUNGRINESS_ID;


    /// <summary>
    /// The battle component whose skill is waiting for a target. Every apply method dereferences it
    /// without a null check, so it must be set before any of them runs. Each of them sets it back
    /// to null before returning.
    /// </summary>
    public static BattleComponent CURRNET_BATTLE_COMPONENT_FOR_SKILL;

    public GameObject skillIconPrefab;

    /// <summary>
    /// Keyed by the selected titan's GameObject. Each list holds the ground marker planes created
    /// while the game is paused, so they can be tied to that titan's queued skill orders.
    /// </summary>
    public ObmelorDictionary<GameObject, List<GameObject>> skillsObjects;

    /// <summary>
    /// Last-awakened SkillsManager; the apply methods reach skillsObjects through this static
    /// rather than through this.
    /// </summary>
    public static SkillsManager instance;

    void OnDestroy() {
        skillIconPrefab = null;

        // Only clears the static when it still points at this component, so destroying an older
        // copy does not wipe a newer instance that has already registered in Awake.
        if (instance == this) instance = null;
    }

    /// <summary>
    /// Each Awake overwrites the static instance and starts with an empty marker dictionary.
    /// </summary>
    void Awake() {
        instance = this;
        skillsObjects = new ObmelorDictionary<GameObject, List<GameObject>>();
    }

    /// <summary>
    /// Reads the type id from the skill data for the given name; the name must already be a key in
    /// GameDataManager.Instance.skills.
    /// </summary>
    public static int getSkillIDBasedOnName(string name) {
        return GameDataManager.Instance.skills[name].type;
    }

    /// <summary>
    /// Builds a fresh Skill for one level. Duration, cooldown, range and value come from the
    /// level-aware getters of the stored skill data, so the same name at two levels can give two
    /// different ranges that the apply methods later compare against.
    /// </summary>
    public static Skill getTheSkill(string name, int level) {
        Skill skill = new Skill();

        skill.type = getSkillIDBasedOnName(name);

        skill.name = name;
        skill.duration = GameDataManager.Instance.skills[name].getDuration(level);
        skill.coolDown = GameDataManager.Instance.skills[name].getCoolDown(level);
        skill.range = GameDataManager.Instance.skills[name].getRange(level);
        skill.value = GameDataManager.Instance.skills[name].getEffect(level);

        // Type 21 always gets effectType 3, whatever type_effect the data holds. For example, a
        // skill whose data type is 21 and type_effect is 1 still ends up with effectType 3; any
        // other type copies type_effect as is.
        skill.effectType = skill.type != 21 ? GameDataManager.Instance.skills[name].type_effect : 3;

        return skill;
    }

    /// <summary>
    /// True only when a skill of the given type is pending on an attacker and that attacker is also
    /// the currently selected object. A pending skill on an unselected titan returns false.
    /// </summary>
    public static bool testIfSkillActive(int skillID) {
        if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.attacker && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.type == skillID)
            if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject == MoveAndSelectComponent.SELECTED_OBJECT.obj)
                return true;

        return false;
    }

    /// <summary>
    /// Unlike testIfSkillActive, this ignores both the skill type and the selection: any pending
    /// skill on an attacker counts.
    /// </summary>
    public static bool testIf_ANY_SkillActive() {
        if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.attacker && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null)
            return true;

        return false;
    }

    /// <summary>
    /// Casts from the scene camera through the screen point, up to 100 units. It returns the grid
    /// object at the first layer-11 hit, or null when nothing on that layer is hit.
    /// </summary>
    public GameObject testIfDefenseHitBelowTitan(Vector2 tapPoint) {
        Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(tapPoint);

        // RaycastAll does not sort its hits by distance, so "first" here means the first in array
        // order.
        RaycastHit[] hitInfo = Physics.RaycastAll(ray, 100);

        foreach (RaycastHit hit in hitInfo)
            if (hit.collider.gameObject.layer == 11) {
                // Hit points are rounded to the nearest tile index. For example, a hit at (3.4, 0,
                // 7.6) reads grid cell [0, 3, 8].
                int x = Mathf.RoundToInt(hit.point.x);
                int z = Mathf.RoundToInt(hit.point.z);

                return GridControl.instance.gridGameObjects[0, x, z];
            }

        return null;
    }

    /// <summary>
    /// Cancels skill targeting: clears attack arrows, resets the skill button, destroys the aura
    /// and resets the pending skill by type, then always nulls the shared battle-component field.
    /// The apply methods call it on every path that does not fire the skill at once.
    /// </summary>
    public void clearAllSkillsInits(bool fromSkillButton = false) {
        UIManager.instance.ClearAttackArrows();

        TitansPilotComponent.resetCurrentSkillButton();

        // The aura and per-type reset only run when a skill is actually pending. Arrows and the
        // skill button are reset either way.
        if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null) {
            if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

            // Types 17, 4, 23, 24, 8, 10 and 15 only call resetSkill. Types 2, 7 and 11, and any
            // type not listed, leave the skill untouched apart from the aura.
            switch (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.type) {
            case 17:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            case 4:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            case 23:
            case 24:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            // Type 3 first drops the charging flag that applyChargeSkillToThisObject sets, then
            // resets.
            case 3:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.charging = false;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();

                // Only a cancel coming from the skill button drops the pending type-3 skill
                // itself. Other callers keep currentSkill on the component.
                if (fromSkillButton)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill = null;
                break;
            case 8:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            case 10:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            case 15:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();
                break;
            case 2:
            case 7:
            case 11:
                break;
            }
        }

        // Runs even when nothing was pending, so after this call no skill is awaiting a target.
        CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
    }

    /// <summary>
    /// Re-runs the target search or range display for the pending skill, for example after the
    /// titan has moved. Types 8, 10, 3 and 15 each go to their own init method; other types are
    /// left as they are.
    /// </summary>
    public void updateSkillsRangeAndTargets() {
        if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null) {
            switch (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.type) {
            case 8: //LaserBeam
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.initFindTargetForLaserBeam();
                break;
            case 10:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.initRapirSkill();
                break;
            case 3:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.initFindTargetForCharge();
                break;
            case 15:
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.initShieldFriendlySkill();
                break;
            }
        }
    }

    /// <summary>
    /// Tile-targeted skill. In paused mode 5 the use is queued. Otherwise it starts at once when
    /// the tile is in range, or the titan is sent to travel into range.
    /// </summary>
    public void applyTrumbleSkillToThisTile(int x, int z) {
        // Paused mode 5 records the order through TaskManager instead of acting. A ground marker
        // is placed on the tile and stored under the selected titan so the pending order stays
        // visible.
        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            // The marker sits at height 0.05 on the tile centre, keeping the prefab's own
            // rotation.
            GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

            if (GlobalVariables.PAUSE)
                instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

            clearAllSkillsInits();
        } else {
            // Distance uses the tile-based measure from the titan's position to the target tile on
            // the ground plane. Equality counts as in range: distance 4 with range 4 fires.
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x, 0, z));

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                // In mode 3 the pause button control gets startStopPause(false) before the skill
                // fires.
                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                // Clears the target-waiting state and hides the button's "select target" text
                // before the effect starts. Skills with no button control skip the text.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;
                // The effect is started while currentSkill is still set. The null check below
                // guards reading it again afterwards.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.startTrumble(x, z);

                // Cooldown is only registered when the skill has a pilot component to track it.
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null  && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                // The fired path nulls the shared field directly rather than calling
                // clearAllSkillsInits, so arrows and the skill button are left as they are.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                // Out of range: TaskManager is given the target tile and the skill's range to move
                // the titan until the skill can be used. The marker is kept while paused, and
                // targeting is then cancelled.
                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

                if (GlobalVariables.PAUSE)
                    instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Same flow as applyTrumbleSkillToThisTile, but the in-range path calls startVibration.
    /// </summary>
    public void applyVibrationSkillToThisTile(int x, int z) {
        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

            if (GlobalVariables.PAUSE)
                instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

            clearAllSkillsInits();
        } else {
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x, 0, z));

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;

                // myButtonControl is tested through Unity's object-to-bool conversion, which is
                // false for null or destroyed objects.
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.startVibration(x, z);

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

                if (GlobalVariables.PAUSE)
                    instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Teleport first tries to register the titan on the target grid cell. A refused registration
    /// cancels targeting and returns false. Every other path, including queued and travel orders,
    /// returns true.
    /// </summary>
    public bool applyTeleportSkillToThisTile(int x, int z) {
        // Registration happens before the mode and range checks, so the cell is claimed even when
        // the teleport is only queued or the titan must travel first.
        if (!GridControl.instance.registerMeOnGrid(CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<ObjectID>().myID, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, x, z, true, CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<StatsControl>())) {
            clearAllSkillsInits();

            return false;
        }

        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

            if (GlobalVariables.PAUSE)
                instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

            clearAllSkillsInits();
        } else {
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x, 0, z));

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;
                // teleportHere moves the titan to the tile registered above.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.teleportHere(x, z);

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

                if (GlobalVariables.PAUSE)
                    instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

                clearAllSkillsInits();
            }
        }

        return true;
    }

    /// <summary>
    /// Same three-way flow as the other tile skills; the in-range path calls
    /// createMissleRainIntoTile.
    /// </summary>
    public void applyMissileRainSkillToThisTile(int x, int z) {
        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, null, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

            if (GlobalVariables.PAUSE)
                instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

            clearAllSkillsInits();
        } else {
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, new Vector3(x, 0, z));

            // In the tutorial the range is overwritten on the skill object itself. From here on
            // every check on this skill uses 10, even after this call returns.
            if (TutorialManager.instance.active)
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range = 10;

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.createMissleRainIntoTile(x, z);

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, new int[] { x, z }, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                GameObject missilePrefab3 = ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z), EffectsManager.instance.missileRainPlanePrefab.transform.rotation);

                if (GlobalVariables.PAUSE)
                    instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(missilePrefab3);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Object-targeted repair-type skill: a null target just cancels targeting. Otherwise the skill
    /// is queued, applied in range, or turned into a travel order.
    /// </summary>
    public void applyRapirSkillToThisObject(GameObject obj) {
        if (obj == null) {
            clearAllSkillsInits();

            return;
        }

        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            // Marks the target with the type-10 icon before queuing, so the queued order is
            // visible on the target.
            UIManager.instance.createIconToThisDefenseTarget(obj, 10);

            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            clearAllSkillsInits();
        } else {
            if (obj == CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.sender) {
                //Get here if user select the titan him self as target fro rapir skill.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.senderSetHimSelfAsTarget = true;
            }

            // Distance here is to the target object's position, not a tile.
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                // The target receives the result of clone(), not currentSkill itself, through its
                // own TitansPilotComponent. The icon uses that same clone, while the sender's
                // skill is changed below. The target must have a TitansPilotComponent.
                Skill skillTemp = CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.clone();
                obj.GetComponent<TitansPilotComponent>().executeSkillFromExternal(skillTemp);

                UIManager.instance.CreateIconToThisTitan(obj, skillTemp);

                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                // Effect spawned 0.9 units above the target and parented to it, so it follows the
                // target while it moves.
                GameObject repearEffect = ObjectsInstantiator.LoadObject(EffectsManager.instance.repairEffect, obj.transform.position + Vector3.up * 0.9f, EffectsManager.instance.repairEffect.transform.rotation);
                repearEffect.transform.SetParent(obj.transform);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;
                // A skill with no button control is treated as computer-driven. Such a skill
                // leaves the shared range plane and the attack arrows in place at the end.
                bool fromComputer = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);
                else
                    fromComputer = true;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.senderSetHimSelfAsTarget = false;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;

                // Duration counting restarts at 0 on the sender's skill once it is used.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.countDuration = 0;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                // playRapairAnim runs after cooldown registration. The null check below allows
                // currentSkill to have changed during it.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.playRapairAnim();

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);
            
                // Only a player-driven use removes BattleComponent.MY_RANGE_PLANE and the attack
                // arrows.
                if (!fromComputer)
                    Destroy(BattleComponent.MY_RANGE_PLANE);

                if (!fromComputer)
                    UIManager.instance.ClearAttackArrows();

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                UIManager.instance.createIconToThisDefenseTarget(obj, 10);

                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Same flow as applyRapirSkillToThisObject, using icon type 15. It differs in that the clone
    /// is handed to the target after the repair effect and button text are handled, and no titan
    /// icon is created.
    /// </summary>
    public void applyFriendlyShieldSkillToThisObject(GameObject obj) {
        if (obj == null) {
            clearAllSkillsInits();

            return;
        }

        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            UIManager.instance.createIconToThisDefenseTarget(obj, 15);

            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            clearAllSkillsInits();
        } else {
            if (obj == CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.sender) {
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.senderSetHimSelfAsTarget = true;
            }

            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                GameObject repearEffect = ObjectsInstantiator.LoadObject(EffectsManager.instance.repairEffect, obj.transform.position + Vector3.up * 0.9f, EffectsManager.instance.repairEffect.transform.rotation);
                repearEffect.transform.SetParent(obj.transform);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;
                bool fromComputer = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);
                else
                    fromComputer = true;

                // The target receives clone() of the pending skill, while the sender's own skill
                // is reset below.
                obj.GetComponent<TitansPilotComponent>().executeSkillFromExternal(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.clone());

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.senderSetHimSelfAsTarget = false;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.countDuration = 0;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.playRapairAnim();

                // Both the field and the skill are checked again after playRapairAnim before
                // wasActivated is set.
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                if (!fromComputer)
                    Destroy(BattleComponent.MY_RANGE_PLANE);

                if (!fromComputer)
                    UIManager.instance.ClearAttackArrows();

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                UIManager.instance.createIconToThisDefenseTarget(obj, 15);

                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Object-targeted beam. It fires only when the target is in range and the line between caster
    /// and target is clear.
    /// </summary>
    public void applyLaserBeamSkillToThisObject(GameObject obj) {
        if (obj == null) {
            clearAllSkillsInits();

            return;
        }

        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            UIManager.instance.createIconToThisDefenseTarget(obj, 8);

            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            clearAllSkillsInits();
        } else {
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);

            // A clear line is required in addition to range. The obstacle test is called with 0.2,
            // so a blocked target that is in range still goes to the travel branch below.
            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range && !Tools.FindIfObstaclesBeetweenObjects(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform, 0.2f)) {
                UIManager.instance.createIconToThisDefenseTarget(obj, 8);

                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                // Unlike the repair skills, cooldown is registered before the button text is
                // hidden and before the shot animation plays.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.active = false;
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                bool fromComputer = false;
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);
                else
                    fromComputer = true;

                // The beam is aimed by passing the target's transform to the shot animation.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.playAnimtionShootLaserBeam(obj.transform);
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                if (!fromComputer)
                    Destroy(BattleComponent.MY_RANGE_PLANE);

                if (!fromComputer)
                    UIManager.instance.ClearAttackArrows();

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                // The travel branch keeps waitingForTarget set to true, so the skill is still
                // marked as awaiting its target while the titan travels.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = true;
                UIManager.instance.createIconToThisDefenseTarget(obj, 8);

                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                clearAllSkillsInits();
            }
        }
    }

    /// <summary>
    /// Object-targeted charge. In range, the titan is put into charging state. A target already in
    /// melee range gets the finishing animation directly. Otherwise the target's OnMouseUp handler
    /// is triggered as if the charging titan had been selected.
    /// </summary>
    public void applyChargeSkillToThisObject(GameObject obj) {
        if (obj == null) {
            clearAllSkillsInits();

            return;
        }

        if (GlobalVariables.CURRENT_BATTLE_MODE == 5 && GlobalVariables.PAUSE) {
            UIManager.instance.createIconToThisDefenseTarget(obj, 3);

            TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, null, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

            clearAllSkillsInits();
        } else {
            float distToSkillTile = Tools.GetTileBasedDistance(CURRNET_BATTLE_COMPONENT_FOR_SKILL.transform.position, obj.transform.position);

            if (distToSkillTile <= CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range) {
                UIManager.instance.createIconToThisDefenseTarget(obj, 3);

                // Stores the chosen target on the component, apart from the skill, before the
                // melee test.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.reallyLastTargetForCharge = obj.transform;

                bool alsoAttack = false;

                // Within melee range there is no run-up. alsoAttack then skips the OnMouseUp
                // dispatch below.
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.checkIfTargetInMeleeRange(obj.transform)) {
                    alsoAttack = true;

                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.startFinishChargeAnimation(obj.transform);
                }

                if (GlobalVariables.CURRENT_BATTLE_MODE == 3)
                    UIBattlePauseButtonControl.instance.startStopPause(false);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.waitingForTarget = false;

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myButtonControl.mySellectTargetTextObject.SetActive(false);

                // charging stays true until clearAllSkillsInits handles type 3 and clears it.
                CURRNET_BATTLE_COMPONENT_FOR_SKILL.charging = true;

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.resetSkill();

                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent != null)
                    CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.myTitanPilotComponent.AddToCoolingDown(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.wasActivated = true;

                // Selection is temporarily switched to the charging titan so that the target's
                // OnMouseUp handler reads it as the selected object. The previous selection is
                // restored right after, even when no message is sent.
                GameObject tempCurrentObj = MoveAndSelectComponent.SELECTED_OBJECT.obj;
                MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject);

                // SendMessage calls the handler synchronously. DontRequireReceiver means a target
                // with no OnMouseUp method gives no error.
                if (!alsoAttack)
                    obj.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);

                MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(tempCurrentObj);

                // The shared field is checked again because OnMouseUp code ran in between.
                if (CURRNET_BATTLE_COMPONENT_FOR_SKILL != null && CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura != null)
                    Destroy(CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkillAura);

                CURRNET_BATTLE_COMPONENT_FOR_SKILL = null;
            } else {
                // Out of range, the charge target is marked and travel into range is queued before
                // targeting is cancelled.
                UIManager.instance.createIconToThisDefenseTarget(obj, 3);

                TaskManager.instance.addTravelingToSkillRangeTitan(CURRNET_BATTLE_COMPONENT_FOR_SKILL.gameObject, obj, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill.range, CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill);

                clearAllSkillsInits();
            }
        }
    }
}
