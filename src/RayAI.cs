/*
 * Runs a titan with three skills. Missile rain and grace shot are tried on each base tick while
 * the titan stands still, and protection is tried whenever it is hit. Missile rain aims at the
 * closest enemy in range and, when it fires, ends that tick. Otherwise grace shot is used when
 * more than one enemy is in range, and it then locks itself for 1.8 seconds through a delayed
 * call. Start fills the skill fields and the TsaAI reference that the rest reads.
 */
using UnityEngine;

public class RayAI : TitanAIBase
{
    private Skill _protectionSkill;

    private Skill _graceShotSkill;

    private Skill _missleRainSkill;

    /// <summary>
    /// Set when grace shot fires and cleared by UnblockUsingSkills; only TurnGraceShootSkill reads
    /// it.
    /// </summary>
    private bool _skillBlocked;

    public RayAI()
    {
    }

    protected override void Start()
    {
        foreach (Skill skill in this._myTitanPilotComponent.myPilot.skills)
        {
            if ((int)skill.type == 16)
            {
                this._protectionSkill = skill;
            }
            else if ((int)skill.type == 22)
            {
                this._graceShotSkill = skill;
            }
            else if ((int)skill.type == 4)
            {
                this._missleRainSkill = skill;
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
        if (this.isPlayerTitan)
        {
            this.MoveRandom();
        }
    }

    protected override void UpdateSkills()
    {
        if (!this._myMoveComponent.moving)
        {
            // Grace shot is reached only inside this check, so a pilot without the missile rain
            // skill uses neither skill here.
            if (this._missleRainSkill != null)
            {
                if (this.GetNumberOfEnemiesInRange(0f, true) > 0)
                {
                    GameObject clossestEnemyInRange = this.GetClossestEnemyInRange();
                    if ((!clossestEnemyInRange ? false : this.TurnMissleSkill(clossestEnemyInRange)))
                    {
                        return;
                    }
                }
                if ((this._graceShotSkill == null || this._myObjectID.blocked ? false : this.GetNumberOfEnemiesInRange(0f, true) > 1))
                {
                    this.TurnGraceShootSkill();
                }
            }
        }
    }

    public override void WasHit(GameObject attacker)
    {
        this._lastAttacker = attacker;
        this.TurnProtectionSkill();
        // Here the shield request depends only on the TsaAI existing and the shield being at or
        // below zero, not on whether protection fired.
        if ((!this._tsaAi ? false : this._myStatsControl.getCurrentShield() <= 0f))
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

    private bool TurnMissleSkill(GameObject target)
    {
        bool flag;
        // Returns false without acting when the skill is missing, active, blocked or still cooling
        // down. True means it fired, and UpdateSkills then skips grace shot.
        if ((this._missleRainSkill == null || this._missleRainSkill.active || this._missleRainSkill.blocked ? true : this._missleRainSkill.countCooldown > 0f))
        {
            flag = false;
        }
        else
        {
            // The target's rounded x and z become the tile passed to SkillsManager, after the
            // battle component and shared static are pointed at this skill and titan.
            Vector3 position = target.transform.position;
            int x = Mathf.RoundToInt(position.x);
            int z = Mathf.RoundToInt(target.transform.position.z);
            this._myTitanPilotComponent.executeSkill(this._missleRainSkill);
            this._myBattleComponent.currentSkill = this._missleRainSkill;
            SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this._myBattleComponent;
            SkillsManager.instance.applyMissileRainSkillToThisTile(x, z);
            flag = true;
        }
        return flag;
    }

    private void TurnGraceShootSkill()
    {
        if ((this._skillBlocked || this._graceShotSkill == null || this._graceShotSkill.active || this._graceShotSkill.blocked ? false : this._graceShotSkill.countCooldown <= 0f))
        {
            this._myTitanPilotComponent.executeSkill(this._graceShotSkill);
            this._skillBlocked = true;
            // The method is named by string, so renaming UnblockUsingSkills would leave
            // _skillBlocked set after the first grace shot.
            base.Invoke("UnblockUsingSkills", 1.8f);
        }
    }

    private void TurnProtectionSkill()
    {
        if ((this._protectionSkill == null || this._protectionSkill.active || this._protectionSkill.blocked ? false : this._protectionSkill.countCooldown <= 0f))
        {
            this._myTitanPilotComponent.executeSkill(this._protectionSkill);
        }
    }

    private void UnblockUsingSkills()
    {
        this._skillBlocked = false;
    }
}
