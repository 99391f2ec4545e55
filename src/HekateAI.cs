/*
 * Drives a titan that wanders at random and uses three pilot skills, picked out in Start, against
 * nearby enemies or when struck. The base class calls UpdateMove and UpdateSkills on its timed
 * tick, and WasHit runs on each hit. Each helper fires a skill only when it exists, is not active,
 * is not blocked and its cooldown has reached zero. Start fills the skill fields and the TsaAI
 * reference that the other methods read.
 */
using UnityEngine;

public class HekateAI : TitanAIBase
{
    /// <summary>
    /// Each skill field stays null when the pilot has no skill with the matching type code, and
    /// every use checks for that.
    /// </summary>
    private Skill _godmodeSkill;

    private Skill _vibrationSkill;

    private Skill _teleportSkill;

    public HekateAI()
    {
    }

    protected override void Start()
    {
        foreach (Skill skill in this._myTitanPilotComponent.myPilot.skills)
        {
            if ((int)skill.type == 12)
            {
                this._godmodeSkill = skill;
            }
            else if ((int)skill.type == 23)
            {
                this._vibrationSkill = skill;
            }
            else if ((int)skill.type == 17)
            {
                this._teleportSkill = skill;
            }
        }

        // Only the first defence whose object has a TsaAI is kept; if none has one, _tsaAi stays
        // null and no shield request is ever made.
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
        this.MoveRandom();
    }

    protected override void UpdateSkills()
    {
        if (!this._myMoveComponent.moving)
        {
            if (this._vibrationSkill != null)
            {
                // Passing 0 makes the count use the current energy range.
                if (this.GetNumberOfEnemiesInRange(0f, true) > 0)
                {
                    GameObject clossestEnemyInRange = this.GetClossestEnemyInRange();
                    if (clossestEnemyInRange)
                    {
                        this.TurnVibrationSkill(clossestEnemyInRange);
                    }
                }
            }
        }
    }

    public override void WasHit(GameObject attacker)
    {
        this._lastAttacker = attacker;
        // TurnGodModeSkill is always called first for its side effect. The TsaAI shield is
        // requested only when that skill did not fire, a TsaAI exists and this titan's shield is
        // at or below zero.
        if ((this.TurnGodModeSkill() || !this._tsaAi ? false : this._myStatsControl.getCurrentShield() <= 0f))
        {
            this._tsaAi.TurnShieldFriendlySkill(base.gameObject);
        }
        // A player titan with KILLEMALL on looks out to 200; every other case uses the energy
        // range.
        float currentEnergyRange = (!this.isPlayerTitan ? false : GlobalVariables.AI.KILLEMALL) ? 200f : this._myBattleComponent.getCurrentEnergyRange();
        // With an enemy in that range the titan tries to keep range distance from the attacker;
        // otherwise it closes in.
        if (this.GetNumberOfEnemiesInRange(currentEnergyRange, !this.isPlayerTitan) != 0)
        {
            this.GoToRangeDistanceFromAttacker(attacker);
        }
        else
        {
            this.GoToAttacker(attacker);
        }
    }

    private bool TurnGodModeSkill()
    {
        bool flag;
        if (this._godmodeSkill != null)
        {
            // An active skill with duration left that the battle component no longer lists among
            // its current skills is reset, so it can be fired again.
            if ((!this._godmodeSkill.active ? false : this._godmodeSkill.countDuration > 0f))
            {
                if (!this._myBattleComponent.currentSkills.Contains(this._godmodeSkill))
                {
                    this._godmodeSkill.active = false;
                    this._godmodeSkill.countDuration = 0f;
                }
            }
            if ((this._godmodeSkill.active || this._godmodeSkill.blocked ? false : this._godmodeSkill.countCooldown <= 0f))
            {
                this._myTitanPilotComponent.executeSkill(this._godmodeSkill);
                flag = true;
                return flag;
            }
        }
        flag = false;
        return flag;
    }

    private void TurnVibrationSkill(GameObject target)
    {
        if ((this._vibrationSkill == null || this._vibrationSkill.active ? false : !this._vibrationSkill.blocked))
        {
            if (this._vibrationSkill.countCooldown <= 0f)
            {
                // The target is rounded to a tile. Example: x 4.6 and z 2.5 give tile (5, 2),
                // since RoundToInt rounds halves to even.
                Vector3 position = target.transform.position;
                int x = Mathf.RoundToInt(position.x);
                int z = Mathf.RoundToInt(target.transform.position.z);
                this._myTitanPilotComponent.executeSkill(this._vibrationSkill);
                this._myBattleComponent.currentSkill = this._vibrationSkill;
                // The shared static is set just before the tile call, so at that moment it names
                // this titan's battle component.
                SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this._myBattleComponent;
                SkillsManager.instance.applyVibrationSkillToThisTile(x, z);
            }
        }
    }
}
