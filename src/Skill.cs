/*
 * Describes one pilot skill: numeric kind and effect ids, timing, range and state flags, plus
 * links to a button and to the component that owns it. Setting waitingForTarget also shows or
 * hides the button's select-target text. clone makes a fresh copy of the configuration.
 * removeThisSkill hands the skill to its owner component for removal.
 */
using UnityEngine;

public class Skill
{
	public delegate void CallBackOnFinishedSkill();

	/// <summary>
	/// Kind ids stored in type. Each value is distinct, and 13 is declared between 9 and 10.
	/// </summary>
	public const int TYPE_INCREASE_SPEED_ID = 1;
	public const int TYPE_SHIELD_RAPAIR_ID = 2;
	public const int TYPE_CHARGE_ID = 3;
	public const int TYPE_MISSILE_RAIN_ID = 4;
	public const int TYPE_ARMOR_ICREASE_ID = 5;
	public const int TYPE_RANGE_DAMAGE_DPS_INCREASE_ID = 6;
	public const int TYPE_FRENZY_MULTIPLE_DPS_ID = 7;
	public const int TYPE_LASER_BEAM_ID = 8;
	public const int TYPE_MELEE_DAMAGE_DPS_INCREASE_ID = 9;
	public const int TYPE_MELEE_DAMAGE_DPS_INCREASE_SUPPORT_ID = 13;
	public const int TYPE_RAPAIR_ID = 10;
	public const int TYPE_EMP_CHARGE_ID = 11;
	public const int TYPE_IMMUNITY_ID = 12;
	
	public const int TYPE_HELPDESK_ID = 14;
	public const int TYPE_FRIENDLY_SHIELD_ID = 15;
	public const int TYPE_PROTECTION_ID = 16;
	public const int TYPE_TELEPORT_ID = 17;
	public const int TYPE_TAUNT_ID = 18;
	public const int TYPE_LIFEFORM_ID = 19;
	public const int TYPE_INVISIBILITY_ID = 20;
	public const int TYPE_REVEAL_ID = 21;
	public const int TYPE_GRACESHOT_ID = 22;
	public const int TYPE_VIBRETION_ID = 23;
	public const int TYPE_TRUMBLE_ID = 24;
	public const int TYPE_HUNGRINESS_ID = 25;
	public const int TYPE_LEECHER_ID = 26;
	public const int TYPE_SACRIFIZE_ID = 27;
	public const int TYPE_CANALIZER_ID = 28;
	// The same kinds by the names the skill buttons and TaskManager use.
	public const int CHARGE_SKILL_ID = TYPE_CHARGE_ID, MISSILE_RAIN_SKILL_ID = TYPE_MISSILE_RAIN_ID, LASER_BEAM_SKILL_ID = TYPE_LASER_BEAM_ID;
	public const int RAPIR_SKILL_ID = TYPE_RAPAIR_ID, FRIENDLY_SHIELD_SKILL_ID = TYPE_FRIENDLY_SHIELD_ID, ENEMY_SHIELD_SKILL_ID = TYPE_SHIELD_RAPAIR_ID;
	public const int TELEPORT_SKILL_ID = TYPE_TELEPORT_ID, VIBRATION_SKILL_ID = TYPE_VIBRETION_ID, TRUMBLE_SKILL_ID = TYPE_TRUMBLE_ID;
	public const int SMART_OPEN = TYPE_CHARGE_ID, SNEAK_STRIKE = TYPE_GRACESHOT_ID, STUN = TYPE_TRUMBLE_ID, DISABLE_EPK = TYPE_EMP_CHARGE_ID;
	public const int TIME_WARP = TYPE_VIBRETION_ID, BEHIND_COVER = TYPE_FRIENDLY_SHIELD_ID, TACTICAL_TELEPORT = TYPE_TELEPORT_ID, PHOTON_TORPEDO_STRIKE = TYPE_LASER_BEAM_ID;
	public const int BARRIER = TYPE_SHIELD_RAPAIR_ID, DEPLOY_METEOR = TYPE_MISSILE_RAIN_ID, SHIELD_OVERCHARGE = TYPE_IMMUNITY_ID, REPAIR_MODULES = TYPE_HELPDESK_ID, LAUNCH_DEFLECTOR = TYPE_PROTECTION_ID;

	/// <summary>
	/// Ids for effectType, kept apart from the kind ids above.
	/// </summary>
	public const int EFFECT_TYPE_OWN_ID = 1;
	public const int EFFECT_TYPE_FRIENDLY_ID = 2;
	public const int EFFECT_TYPE_AREA_ID = 3;
	public const int EFFECT_TYPE_PASSIVE_ID = 4;
	public bool wasActivated;
    public string name;
    public int type;
    public int effectType;
    public float duration;
    public float coolDown;
    public float value;
    public float range;
    bool _active;
    bool _waitingForTarget;
    /// <summary>
    /// Running counters, separate from the configured duration and coolDown; clone leaves them at
    /// zero.
    /// </summary>
    public float countDuration;
    public float countCooldown;
    public GameObject sender = null;
    public bool blocked = false;
    public bool withInitialEffectOnButton = false;
    public UITitanSkillButton myButtonControl
    {
        get
        {
            return _myButtonControl;
        }
        set
        {
            _myButtonControl = value;
        }
    }
    UITitanSkillButton _myButtonControl;
    public bool active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;          
        }
    }
    public bool waitingForTarget
    {
        get
        {
            return _waitingForTarget;
        }
        // Keeps the button's select-target text object visible exactly while the skill waits for a
        // target; with no button attached, only the flag changes.
        set
        {
            _waitingForTarget = value;
            if (myButtonControl != null)
            {
                myButtonControl.mySellectTargetTextObject.SetActive(_waitingForTarget);
            }
        }
    }

	public bool senderSetHimSelfAsTarget = false;

	public TitansPilotComponent myTitanPilotComponent = null;

	public CallBackOnFinishedSkill callBackWhenFinished = null;

	public bool thatSkillStopsTime = false;

    /// <summary>
    /// Returns a new Skill with the configuration copied. active, waitingForTarget, the counters,
    /// the button, the callback and withInitialEffectOnButton start at their defaults. sender and
    /// myTitanPilotComponent refer to the same objects as the source.
    /// </summary>
    public Skill clone()
    {
        Skill s = new Skill();
		s.wasActivated = this.wasActivated;
        s.name = this.name;
        s.type = this.type;
        s.effectType = this.effectType;
        s.duration = this.duration;
        s.coolDown = this.coolDown;
        s.value = this.value;
        s.range = this.range;
        s.sender = this.sender;
        s.blocked = this.blocked;
		s.senderSetHimSelfAsTarget = senderSetHimSelfAsTarget;
		s.thatSkillStopsTime = this.thatSkillStopsTime;
		s.myTitanPilotComponent = this.myTitanPilotComponent;
        return s;
    }

    
    /// <summary>
    /// Needs myTitanPilotComponent set, otherwise the call throws NullReferenceException; passes
    /// wasActivated along with the skill.
    /// </summary>
    public void removeThisSkill()
    {
        myTitanPilotComponent.removeSkill(this,wasActivated);
    }
}
