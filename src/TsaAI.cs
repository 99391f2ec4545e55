/*
 * A support titan AI that wanders at random and spends its skills on healing and shielding. Start
 * picks the pilot's skills by type code. Each skill update, when the titan is standing still,
 * repairs one ally in range whose armor is at or below 80 percent. Being hit makes it shield and,
 * if worn, repair itself, then move toward the attacker or hold range. Every activation calls
 * executeSkill, sets currentSkill and the static SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL,
 * then calls the SkillsManager apply method.
 */
using UnityEngine;

public class TsaAI : TitanAIBase
{
    private Skill _repairSkill;
    private Skill _empShotSkill;
    private Skill _shieldFriendlySkill;

    protected override void Start()
    {
        // Skills whose type matches no case are ignored, and a later skill of the same type
        // replaces an earlier one. A field stays null when the pilot lacks that skill.
        for (int i = 0; i < _myTitanPilotComponent.myPilot.skills.Count; i++)
        {
            Skill skill = _myTitanPilotComponent.myPilot.skills[i];
            switch (skill.type)
            {
                case 10:
                    _repairSkill = skill;
                    break;
                case 11:
                    _empShotSkill = skill;
                    break;
                case 15:
                    _shieldFriendlySkill = skill;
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
        
        if (_repairSkill == null)
            return;

        // The scan stops at the first ally for which TurnRepairSkill returns true, so at most one
        // repair fires per update.
        if (GetNumberOfAliesInRange() > 0)
        {
            var objectsInRange = GetAllAliesInRange();
            if (objectsInRange.Count > 0)
            {
                foreach (var obj in objectsInRange)
                {
                    // The ratio is current armor over the armor value, so an ally qualifies once
                    // it is down to 80 percent or less of that value.
                    if ((obj.GetComponent<StatsControl>().getCurrentArmor() / obj.GetComponent<StatsControl>().armor <= 0.8f) && TurnRepairSkill(obj))
                    {
                        return;
                    }
                }
            }
        }
    }
    
    public override void WasHit(GameObject attacker)
    {
        _lastAttacker = attacker;

        // The self-shield is tried on every hit, whatever the armor. The target is this titan, so
        // the distance check in TurnShieldFriendlySkill passes.
        TurnShieldFriendlySkill(gameObject);
        
        if(_myStatsControl.getCurrentArmor() / _myStatsControl.armor <= 0.8f && TurnRepairSkill(gameObject))
            return;
        
        // Player titans under the KILLEMALL flag count enemies within a fixed range of 200. All
        // others use their current energy range.
        float inEnergyRange = isPlayerTitan && GlobalVariables.AI.KILLEMALL ? 200 : _myBattleComponent.getCurrentEnergyRange();
        
        // With no enemy in that range it closes on the attacker. Otherwise it moves to range
        // distance from it.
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
    /// This method is public, and UmbraAI also calls it to shield itself from this titan.
    /// </summary>
    public void TurnShieldFriendlySkill(GameObject target)
    {
        // A target beyond this titan's energy range, measured in tiles, is skipped silently.
        float localDist = Tools.GetTileBasedDistance(target.transform.position, transform.position);
        if (localDist > _myBattleComponent.getCurrentEnergyRange())
            return;
        
        if (_shieldFriendlySkill == null || _shieldFriendlySkill.active || _shieldFriendlySkill.blocked ||
            _shieldFriendlySkill.countCooldown > 0)
        {
            return;
        }
        _myTitanPilotComponent.executeSkill(_shieldFriendlySkill);
        _myBattleComponent.currentSkill = _shieldFriendlySkill;
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = _myBattleComponent;
        SkillsManager.instance.applyFriendlyShieldSkillToThisObject(target);
    }

    /// <summary>
    /// Returns true only when the repair actually fired, which lets callers stop after the first
    /// success.
    /// </summary>
    bool TurnRepairSkill(GameObject target)
    {
        if (_repairSkill == null || _repairSkill.active || _repairSkill.blocked || _repairSkill.countCooldown > 0)
        {
            return false;
        }
        
        _myTitanPilotComponent.executeSkill(_repairSkill);
        _myBattleComponent.currentSkill = _repairSkill;
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = _myBattleComponent;
        SkillsManager.instance.applyRapirSkillToThisObject(target);
        return true;
    }
}
