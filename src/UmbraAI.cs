/*
 * An attack titan AI that wanders at random. Start stores its laser beam, frenzy and invisibility
 * skills by type code. It also keeps the first defense carrying a TsaAI, to request shields from.
 * While standing still and unblocked, it fires the laser at the closest enemy in range, or else
 * starts frenzy after three or more attack counts. Being hit tries invisibility first, then asks
 * the TsaAI for a shield if its own shield is empty, and repositions the way TsaAI does.
 */
using UnityEngine;

public class UmbraAI : TitanAIBase
{
    private Skill _laserBeamSkill;
    private Skill _frenzySkill;
    private Skill _invisibilitySkill;

    protected override void Start()
    {
        for (int i = 0; i < _myTitanPilotComponent.myPilot.skills.Count; i++)
        {
            Skill skill = _myTitanPilotComponent.myPilot.skills[i];
            switch (skill.type)
            {
                case 8:
                    _laserBeamSkill = skill;
                    break;
                case 7:
                    _frenzySkill = skill;
                    break;
                case 20:
                    _invisibilitySkill = skill;
                    break;
            }
        }
        // Null entries and entries without an object are skipped. Only the first defense with a
        // TsaAI is kept, and if none exists _tsaAi is not set here.
        foreach (var defense in ObjectCreationManager.ALL_DEFENSES)
        {
            if (defense != null && defense.obj != null && defense.obj.GetComponent<TsaAI>() != null)
            {
                _tsaAi = defense.obj.GetComponent<TsaAI>();
                break;
            }
        }
    }

    protected override void UpdateMove()
    {
        MoveRandom();
    }

    protected override void UpdateSkills()
    {
        if(_myMoveComponent.moving)
            return;

        // A blocked object ID ends the update before the laser and before frenzy, so no skill is
        // used.
        if (_laserBeamSkill == null || _myObjectID.blocked)
            return;
        
        if (GetNumberOfEnemiesInRange() > 0)
        {
            var obj = GetClossestEnemyInRange();
            // A laser that fires ends this update. One that cannot fire, because it is active,
            // blocked or cooling down, falls through to frenzy.
            if (obj != null && TurnLaserBeamSkill(obj))
            {
                return;
            }
        }
        
        if(_frenzySkill == null)
            return;
        // The frenzy threshold is read from the battle component's attack counter, at 3 or more.
        if (_myBattleComponent.countTimeAttacking >= 3)
        {
            TurnFrenzySkill();
        }
    }

    public override void WasHit(GameObject attacker)
    {
        _lastAttacker = attacker;
        // The shield request runs only when invisibility did not fire and the shield is at or
        // below zero. The TsaAI still skips it if this titan lies beyond its energy range.
        if (!TurnInvisibilitySkill() && _tsaAi != null && _myStatsControl.getCurrentShield() <= 0)
        {
            _tsaAi.TurnShieldFriendlySkill(gameObject);
        }
        
        // Player titans under the KILLEMALL flag count enemies within a fixed range of 200. All
        // others use their current energy range.
        float inEnergyRange = isPlayerTitan && GlobalVariables.AI.KILLEMALL ? 200 : _myBattleComponent.getCurrentEnergyRange();
        
        if (GetNumberOfEnemiesInRange(inEnergyRange, !isPlayerTitan) == 0)
        {
            GoToAttacker(attacker);
        }
        else
        {
            GoToRangeDistanceFromAttacker(attacker);
        }
    }

    /// <summary>
    /// Returns true only when invisibility was executed. It sets no currentSkill and calls no
    /// SkillsManager method.
    /// </summary>
    bool TurnInvisibilitySkill()
    {
        if (_invisibilitySkill != null && !_invisibilitySkill.active && !_invisibilitySkill.blocked &&
            _invisibilitySkill.countCooldown <= 0)
        {
            _myTitanPilotComponent.executeSkill(_invisibilitySkill);
            return true;
        }

        return false;
    }

    bool TurnLaserBeamSkill(GameObject target)
    {
        if (_laserBeamSkill != null && !_laserBeamSkill.active && !_laserBeamSkill.blocked &&
            _laserBeamSkill.countCooldown <= 0)
        {
            _myTitanPilotComponent.executeSkill(_laserBeamSkill);
            _myBattleComponent.currentSkill = _laserBeamSkill;
            SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = _myBattleComponent;
            SkillsManager.instance.applyLaserBeamSkillToThisObject(target);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Frenzy, like invisibility, goes only through executeSkill, with no SkillsManager target.
    /// </summary>
    void TurnFrenzySkill()
    {
        if (_frenzySkill != null && !_frenzySkill.active && !_frenzySkill.blocked && _frenzySkill.countCooldown <= 0)
        {
            _myTitanPilotComponent.executeSkill(_frenzySkill);
        }
    }
}
