using System.Collections.Generic;
using UnityEngine;

// A shell that flies along a parabola (p0 to p2 through p1) in the given time and, where it lands, damages
// the enemies within the shooter's blast area (half a tile when it has none).
public class ParabolicProjectileComponent : MonoBehaviour
{
	public float damage;
	public GameObject shootingObject;
	public bool attacker;

	private float _duration;
	private float _time;
	private Vector3 _p0, _p1, _p2;
	private bool _flying;

	public void Init(float time, Vector3 p0, Vector3 p1, Vector3 p2)
	{
		_duration = time;
		_time = 0f;
		_p0 = p0;
		_p1 = p1;
		_p2 = p2;
		_flying = true;
		transform.position = p0;
	}

	void Update()
	{
		if (!_flying)
			return;
		_time += Time.deltaTime;
		float t = _duration > 0f ? Mathf.Min(_time / _duration, 1f) : 1f;
		float u = 1f - t;
		transform.position = _p0 * (u * u) + _p1 * (2f * u * t) + _p2 * (t * t);
		if (t < 1f)
			return;
		_flying = false;
		float area = 0.5f;
		if (shootingObject != null)
		{
			StatsControl shooter = shootingObject.GetComponent<StatsControl>();
			if (shooter != null && shooter.areaDamageOfAirBomb > 0f)
				area = shooter.areaDamageOfAirBomb;
		}
		List<BattleObject> hit = Tools.GetDefensesInRange(attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID, _p2, area);
		foreach (BattleObject bo in hit)
			bo.statsControl.PerformDamage(damage, true, shootingObject, false, false, true);
		PrefabsToGameObjectsPool.ReleaseObject(gameObject);
	}
}
