/*
 * Handles a tap on one titan's skill button. After guards on game end, pause, tactical mode, death
 * and deployment, it either starts the skill, queuing it with the task manager when the game is
 * paused, or cancels targeting if the skill is already waiting for a target. Tapping a locked
 * button shows a notice, which a coroutine hides after 1.5 seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITitanSkillButton : MonoBehaviour
{
    public GameObject lockedInfo;
    public Text lockedText;

    public Text myCoolDownText;

    public GameObject mySellectTargetTextObject;
    
    public Button myButton;

    public Image myCoolDownImage;
    public Image mySkillImageMain;
    public Image mySkillImageCoolDown;

    public GameObject locked;

    public Skill skill;
    public TitansPilotComponent myTitansPilotComponent;

    public StatsControl myStatsControl;

    public MoveAndSelectComponent myMoveControl;
    public BattleComponent myBattleComponent;
    public ObjectID myObjectID;

    public bool blocked;

    void Awake()
    {
    }

    public void OnPointerDown(){
    }

    public void OnClick()
    {
        if (GlobalVariables.GAME_FINISHED)
            return;
		
		// In PvE a paused game ignores skill taps. In any mode an unpaused game in tactical mode
		// ignores them too.
		if (GlobalVariables.CURRENT_BATTLE_MODE == (int)BattleMode.BM_PVE && GlobalVariables.PAUSE)
			return;
		if (!GlobalVariables.PAUSE && MegaManagerBattle.instance.tacticalMode)
			return;
        
        if (myStatsControl.isDead)
            return;

        if (!myTitansPilotComponent.myTitanButton.titanDeployed)
            return;

        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        // The button is attached to the skill before the blocked and locked checks, so the skill
        // keeps this reference even when those checks return.
        skill.myButtonControl = this;

		if (GlobalVariables.CURRENT_BATTLE_MODE == (int)BattleMode.BM_PVP && !GlobalVariables.PAUSE)
		{
			// In unpaused PvP, actions already queued for this titan are removed first.
			TaskManager.instance.removeActionsForThisTitan(myBattleComponent.gameObject);
		}
        if ((skill.blocked) || (TitansPilotComponent.blockSkill01 && skill.type == Skill.SMART_OPEN))
        {
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        if (locked.activeSelf)
        {
            lockedInfo.SetActive(true);
            // Stopping by name and restarting resets the 1.5 second timer on repeated taps.
            // StopCoroutine with a string only stops coroutines started with the string overload.
            StopCoroutine("TurnOffLocked");
            StartCoroutine("TurnOffLocked");

            SoundManager.instance.PlayClick(ButtonClicks.ERROR);

            return;
        }

        // A skill starts only when it is inactive, not waiting for a target, and its cooldown is
        // at or below zero. The aura spawned slightly above the pilot is parented to it and
        // removed after 1.5 seconds.
        if (!skill.active && !skill.waitingForTarget && skill.countCooldown <= 0)
        {
            StartCoroutine(TitansPilotComponent.ResetThePopingButton());
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            SkillsManager.instance.clearAllSkillsInits(false);
            myBattleComponent.currentSkillAura = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillAura,
                                                                                myTitansPilotComponent.transform.position +
                                                                                Vector3.up*0.14f,
                                                                                EffectsManager.instance.skillAura.transform.rotation);
            myBattleComponent.currentSkillAura.transform.parent = myTitansPilotComponent.transform;
            myBattleComponent.currentSkillAura.AddComponent<DestroyAfterSeconds>().destroyAfterSeconds = 1.5f;
			
            // Targeted types set waitingForTarget and stop the titan before executeSkill. The
            // other groups are queued as USE_SKILL actions when paused and return before
            // executeSkill. Only the BARRIER group also stops movement.
            switch (skill.type)
            {
                case Skill.SMART_OPEN:
                case Skill.SNEAK_STRIKE:
                case Skill.STUN:
				case Skill.DISABLE_EPK:
				case Skill.TIME_WARP:
                case Skill.BEHIND_COVER:
                case Skill.TACTICAL_TELEPORT:
                case Skill.PHOTON_TORPEDO_STRIKE:
                    skill.waitingForTarget = true;

                    myMoveControl.stopMoving(false, false);
                    break;
                case Skill.BARRIER:
                case Skill.DEPLOY_METEOR:
                case Skill.SHIELD_OVERCHARGE:
                case Skill.REPAIR_MODULES:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					else
					{
	                    myMoveControl.stopMoving(false, false);
	                    skill.waitingForTarget = false;
					}
	                break;
				case Skill.LAUNCH_DEFLECTOR:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					else
					{
						skill.waitingForTarget = false;
					}
                    break;
                default:
					if (GlobalVariables.PAUSE)
					{
						TaskManager.instance.addAction(TaskManager.TitanActionType.USE_SKILL, myTitansPilotComponent.gameObject, null, null, skill);
						return;
					}
					else
					{
						skill.waitingForTarget = false;
					}
                    break;
            }
            myTitansPilotComponent.executeSkill(skill);
        }
        else if (skill.waitingForTarget)
        {
            // A second tap while waiting for a target cancels it. In ruins mode the targeted types
            // also end the pause, then the current skill button is reset and skill inits are
            // cleared with true.
            SoundManager.instance.PlayClick(ButtonClicks.BACK);
            switch (skill.type)
            {
                case Skill.SMART_OPEN:
                case Skill.SNEAK_STRIKE:
				case Skill.PHOTON_TORPEDO_STRIKE:
                case Skill.STUN:
				case Skill.DISABLE_EPK:
				case Skill.TIME_WARP:
                case Skill.BEHIND_COVER:
                    if (GlobalVariables.CURRENT_BATTLE_MODE == (int)BattleMode.BM_RUINS)
                    {
                        UIBattlePauseButtonControl.instance.startStopPause(false);
                    }
                    break;
            }
            TitansPilotComponent.resetCurrentSkillButton();
            SkillsManager.instance.clearAllSkillsInits(true);
        }
    }
    IEnumerator TurnOffLocked()
    {

        // Waits 1.5 seconds through Tools.WaitForRealSeconds before hiding the locked notice.
        yield return StartCoroutine(Tools.WaitForRealSeconds(1.5f));
        lockedInfo.SetActive(false);
    }
}
