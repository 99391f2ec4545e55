/*
 * Moves a projectile from where it stands toward a target position, then damages the target's
 * stats once the movement ends and either returns the object to the pool or destroys it. Awake
 * caches the object and transform, which Init relies on.
 */
using UnityEngine;

public class BulletComponent : MonoBehaviour
{
    public StatsControl targetStatsControl;
    public float damage;
    public bool rangeAttack = true;
    public bool rangeIsEnergyShoot;
    public GameObject myAttackingObject;
    public bool isInPool;
    readonly LinearMovementComponent _linearMovement = new LinearMovementComponent();
    Transform _transform;
    GameObject _go;

    public void Awake()
    {
        _go = gameObject;
        _transform = transform;
    }

    public void Init(float damageDelay, Vector3 targetPosition, bool useMovement = true)
    {
        isInPool = true;
        // The movement starts from the bullet's current position.
        _linearMovement.Init(damageDelay, _transform.position, targetPosition);
    }

    void Update()
    {
        if (!_linearMovement.IsMoving())
            return;

        _linearMovement.Update(Time.deltaTime, _transform);

        // Checking again after the step means damage lands only on the frame the movement stops;
        // later frames return early above.
        if (!_linearMovement.IsMoving())
        {
            // Unity's bool check also treats a destroyed target as false, so damage is skipped.
            if (targetStatsControl)
                targetStatsControl.PerformDamage(damage, rangeAttack, myAttackingObject, false, rangeIsEnergyShoot, true);

            // Init always sets isInPool, so Destroy runs only for bullets never passed through
            // Init.
            if (isInPool)
                PrefabsToGameObjectsPool.ReleaseObject(_go);
            else
                Destroy(_go);
        }
    }
}
