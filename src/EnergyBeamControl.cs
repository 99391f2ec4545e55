using UnityEngine;

// A beam between two objects: a tesla's shot (damages its target every cooldown), a power building's link
// (gives the linked defense its bonus: DPS or shield, while it lasts) or a laser wall's beam.
public class EnergyBeamControl : MonoBehaviour
{
	public Transform source;
	public Transform target;
	public DefensesBehaviour sourceDefense;
	public StatsControl targetStatsControl;
	public bool lineForLaserWall;
	public bool lineForPowertBuilding;
	public int powerBuildingType;
	public float valueForBeam;
	public float damageTime;
	public float cooldown;
	public GameObject colliderForLaserWall;

	private float _countCooldown;
	private bool _bonusGiven;

	void Update()
	{
		if (target == null)
			return;
		if (lineForPowertBuilding && !_bonusGiven)
		{
			_bonusGiven = true;
			if (IsShieldLink())
				target.GetComponent<StatsControl>().turnOnShield(valueForBeam, true, true);
			else
				target.GetComponent<BattleComponent>().setAddRangeDPSValue(valueForBeam, this);
		}
		if (targetStatsControl == null)
			return;
		_countCooldown -= Time.deltaTime;
		if (_countCooldown > 0f)
			return;
		_countCooldown = cooldown;
		targetStatsControl.PerformDamage(valueForBeam * damageTime, true, source != null ? source.root.gameObject : null, false, true, true);
	}

	private bool IsShieldLink()
	{
		return sourceDefense != null && sourceDefense.GetComponent<ObjectID>().myID == Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD;
	}

	// Sent by the beam's owner before it destroys the beam.
	void disable()
	{
		if (_bonusGiven && target != null)
		{
			if (IsShieldLink())
				target.GetComponent<StatsControl>().turnOnShield(0f, true, false);
			else
				target.GetComponent<BattleComponent>().setAddRangeDPSValue(0f, this);
		}
		_bonusGiven = false;
		if (colliderForLaserWall != null)
			Destroy(colliderForLaserWall);
	}
}
