/*
 * Controls a titan with one shield skill, fired only when hit, since there is no UpdateSkills
 * override. A non-player titan of this kind never wanders, because UpdateMove moves only the
 * player's titan. Start fills the skill field and the first defence's TsaAI that WasHit reads.
 */
using UnityEngine;

public class MinosAI : TitanAIBase
{
    private Skill _shiledSkill;

    public MinosAI()
    {
    }

    protected override void Start()
    {
        foreach (Skill skill in this._myTitanPilotComponent.myPilot.skills)
        {
            if ((int)skill.type == 2)
            {
                this._shiledSkill = skill;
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

    public override void WasHit(GameObject attacker)
    {
        this._lastAttacker = attacker;
        // The shield skill is tried on every hit. The TsaAI is asked to shield this titan only
        // when that skill did not fire, a TsaAI exists and the shield is at or below zero.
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
}
