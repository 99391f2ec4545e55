/*
 * Runs a titan with shield, charge and trumble skills. It wanders at random except while the
 * battle component reports charging. On each base tick, if it stands still, is not charging and
 * owns a charge skill, it tries charge and then trumble on the closest enemy in range. A hit fires
 * the shield skill when it is ready and may ask the first defence's TsaAI for a shield. Start
 * fills every field the other methods read.
 */
using UnityEngine;

public class SandorAI : TitanAIBase
{
    /// <summary>
    /// Each skill field stays null unless the pilot owns a skill with its type code; a later match
    /// of the same code overwrites an earlier one.
    /// </summary>
    private Skill _chargeSkill;

    private Skill _shiledSkill;

    private Skill _trumbleSkill;

    public SandorAI()
    {
    }

    private bool TurnChargeSkill(GameObject target)
    {
        return false;
    }

    protected override void Start()
    {
        foreach (Skill skill in this._myTitanPilotComponent.myPilot.skills)
        {
            if ((int)skill.type == 2)
            {
                this._shiledSkill = skill;
            }
            else if ((int)skill.type == 24)
            {
                this._trumbleSkill = skill;
            }
            else if ((int)skill.type == 3)
            {
                this._chargeSkill = skill;
            }
        }

        foreach (BattleObject defense in ObjectCreationManager.ALL_DEFENSES)
        {
            if ((defense == null || !defense.obj ? false : defense.obj.GetComponent<TsaAI>()))
            {
                this._tsaAi = defense.obj.GetComponent<TsaAI>();
                break;
            }
        }
    }

    protected override void UpdateMove()
    {
        if (!this._myBattleComponent.charging)
        {
            this.MoveRandom();
        }
    }

    protected override void UpdateSkills()
    {
        if (!this._myMoveComponent.moving)
        {
            // Trumble is tried only inside this check, so a pilot without a charge skill uses no
            // skill on its tick.
            if ((this._chargeSkill == null || this._myBattleComponent.charging ? false : true))
            {
                // While the object is blocked, no skill is tried and the move component is told to
                // stop.
                if (!this._myObjectID.blocked)
                {
                    if (this.GetNumberOfEnemiesInRange(0f, true) > 0)
                    {
                        GameObject clossestEnemyInRange = this.GetClossestEnemyInRange();
                        if ((!clossestEnemyInRange ? false : this.TurnChargeSkill(clossestEnemyInRange)))
                        {
                            return;
                        }
                    }
                    // This is reached when the charge attempt did not return. The enemy count runs
                    // again here and can overwrite _lastAttacker as a side effect.
                    if (this._trumbleSkill != null)
                    {
                        if (this.GetNumberOfEnemiesInRange(0f, true) > 0)
                        {
                            GameObject trumbleTarget = this.GetClossestEnemyInRange();
                            if (trumbleTarget)
                            {
                                this.TurnTrumbleSkill(trumbleTarget);
                            }
                        }
                    }
                }
                else
                {
                    this._myMoveComponent.stopMoving(true, true);
                }
            }
        }
    }

    public override void WasHit(GameObject attacker)
    {
        this._lastAttacker = attacker;
        // TurnShieldSkill runs on every hit. The TsaAI helps only when that skill did not fire, a
        // TsaAI exists and the shield is at or below zero.
        if ((this.TurnShieldSkill() || !this._tsaAi ? false : this._myStatsControl.getCurrentShield() <= 0f))
        {
            this._tsaAi.TurnShieldFriendlySkill(base.gameObject);
        }
        float currentEnergyRange = (!this.isPlayerTitan ? false : GlobalVariables.AI.KILLEMALL) ? 200f : this._myBattleComponent.getCurrentEnergyRange();
        if (this.GetNumberOfEnemiesInRange(currentEnergyRange, !this.isPlayerTitan) != 0)
        {
            this.GoToRangeDistanceFromAttacker(attacker);
        }
        else
        {
            this.GoToAttacker(attacker);
        }
    }

    private bool TurnShieldSkill()
    {
        bool flag;
        if ((this._shiledSkill == null || this._shiledSkill.active || this._shiledSkill.blocked ? false : this._shiledSkill.countCooldown <= 0f))
        {
            this._myTitanPilotComponent.executeSkill(this._shiledSkill);
            flag = true;
        }
        else
        {
            flag = false;
        }
        return flag;
    }

    private void TurnTrumbleSkill(GameObject target)
    {
        // Fires only when the skill exists, is not active, not blocked and its cooldown has
        // reached zero. The tile passed on is the target's rounded x and z.
        if ((this._trumbleSkill == null || this._trumbleSkill.active || this._trumbleSkill.blocked ? false : this._trumbleSkill.countCooldown <= 0f))
        {
            Vector3 position = target.transform.position;
            int x = Mathf.RoundToInt(position.x);
            int z = Mathf.RoundToInt(target.transform.position.z);
            this._myTitanPilotComponent.executeSkill(this._trumbleSkill);
            this._myBattleComponent.currentSkill = this._trumbleSkill;
            SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this._myBattleComponent;
            SkillsManager.instance.applyTrumbleSkillToThisTile(x, z);
        }
    }
}
