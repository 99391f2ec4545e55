/*
 * Provides shared battle behaviour for titan controllers: target search, wandering, chasing and
 * keeping distance, driven from Update every 0.2 seconds of unpaused play. On each tick with no
 * enemy in range, the titan wanders or chases a remembered attacker. Otherwise it makes the
 * in-range enemy with the least armour the battle component's target, and then subclasses get
 * UpdateSkills. isPlayerTitan swaps which global object list holds allies and which holds enemies.
 * Two flags block new chase or retreat moves until StopedMoving clears them, and
 * GetNumberOfEnemiesInRange rewrites _lastAttacker as a side effect, so call order matters.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TitanAIBase : MonoBehaviour
{
    protected ObjectID _myObjectID;

    protected StatsControl _myStatsControl;

    protected MoveAndSelectComponent _myMoveComponent;

    protected TitansPilotComponent _myTitanPilotComponent;

    protected BattleComponent _myBattleComponent;

    /// <summary>
    /// Seconds left until the next decision tick; Update resets it to 0.2 once it reaches zero.
    /// </summary>
    protected float _updateCount;

    /// <summary>
    /// Seconds left before a remembered attacker may be chased; set to a random 0.5 to 2 after each
    /// tick with enemies in range.
    /// </summary>
    protected float _followCount;

    /// <summary>
    /// Seconds MoveRandom waits before a new wander; set from GetMovePause when a move stops.
    /// </summary>
    protected float _pauseMove;

    /// <summary>
    /// Set by GoToAttacker and cleared only in StopedMoving. While this flag or
    /// _movingToDistanceFromAttacker is true, neither move helper starts a move, and
    /// GetNumberOfEnemiesInRange leaves _lastAttacker alone.
    /// </summary>
    protected bool _movingToAttacker;

    protected bool _movingToDistanceFromAttacker;

    protected TsaAI _tsaAi;

    /// <summary>
    /// Enemy to chase when none is in range; cleared once its armour reaches zero, or by a
    /// one-in-four roll in Update.
    /// </summary>
    protected GameObject _lastAttacker;

    /// <summary>
    /// When true, enemies come from ALL_DEFENSES and allies from ALL_TITANS_ON_GRID; when false the
    /// two lists swap roles.
    /// </summary>
    protected bool isPlayerTitan;

    protected TitanAIBase()
    {
    }

    /// <summary>
    /// Needs StatsControl, MoveAndSelectComponent, TitansPilotComponent, ObjectID and
    /// BattleComponent on the same object, and AutofightAIManager.instance already set. It runs
    /// before subclass Start, which relies on the cached pilot component.
    /// </summary>
    private void Awake()
    {
        this._myStatsControl = base.GetComponent<StatsControl>();
        this._myMoveComponent = base.GetComponent<MoveAndSelectComponent>();
        this._myTitanPilotComponent = base.GetComponent<TitansPilotComponent>();
        this._myObjectID = base.GetComponent<ObjectID>();
        this._myBattleComponent = base.GetComponent<BattleComponent>();
        this._myStatsControl.myTitanAIBaseComponent = this;
        AutofightAIManager.instance.aiControllers.Add(this);
    }

    public void SetTitanIsPlayerTitan(bool isOn)
    {
        this.isPlayerTitan = isOn;
    }

    protected virtual void Start()
    {
    }

    private void Update()
    {
        if (base.enabled)
        {
            if (!this._myStatsControl.isDead)
            {
                if (!GlobalVariables.GAME_FINISHED)
                {
                    // The tick proceeds when there is no IntroControl instance or when it is
                    // inactive.
                    if ((!IntroControl.instance ? true : !IntroControl.instance.active))
                    {
                        if (!GlobalVariables.PAUSE)
                        {
                            // All three timers drop on every unpaused frame, even between ticks,
                            // so they go below zero.
                            this._pauseMove -= Time.deltaTime;
                            this._updateCount -= Time.deltaTime;
                            this._followCount -= Time.deltaTime;
                            if (this._updateCount <= 0f)
                            {
                                this._updateCount = 0.2f;
                                // Passing 0 means the energy range. This count also points
                                // _lastAttacker at the last enemy counted when no chase or retreat
                                // is underway.
                                if (this.GetNumberOfEnemiesInRange(0f, true) <= 0)
                                {
                                    // With no enemy in range, both attack flags and the attack
                                    // time are reset.
                                    this._myBattleComponent.attackingMelee = false;
                                    this._myBattleComponent.attackingRange = false;
                                    this._myBattleComponent.countTimeAttacking = 0f;
                                    if ((!this._lastAttacker ? false : this._lastAttacker.GetComponent<StatsControl>().getCurrentArmor() <= 0f))
                                    {
                                        this._lastAttacker = null;
                                    }
                                    // Wander when there is no remembered attacker, a chase is
                                    // already underway or the follow timer is still running.
                                    if ((!this._lastAttacker || this._movingToAttacker ? true : this._followCount > 0f))
                                    {
                                        this.UpdateMove();
                                    }
                                    else if (UnityEngine.Random.Range(0, 4) <= 0)
                                    {
                                        this._lastAttacker = null;
                                        this.UpdateMove();
                                    }
                                    else
                                    {
                                        this.GoToAttacker(this._lastAttacker);
                                        return;
                                    }
                                }
                                else
                                {
                                    // With enemies in range, a walk is stopped unless the titan is
                                    // charging or already attacking in melee or at range.
                                    if ((!this._myMoveComponent.moving ? false : !this._myBattleComponent.charging))
                                    {
                                        if ((this._myBattleComponent.attackingMelee ? false : !this._myBattleComponent.attackingRange))
                                        {
                                            this._myMoveComponent.stopMoving(true, true);
                                        }
                                    }
                                    // Picks the lowest-armour visible enemy within energy range;
                                    // on ties the one listed first wins.
                                    GameObject enemyInRangeWithLessArmor = this.GetEnemyInRangeWithLessArmor();
                                    this._myBattleComponent.primeryTarget = enemyInRangeWithLessArmor.transform;
                                    if (!this._myBattleComponent.checkIfTargetInMeleeRange(enemyInRangeWithLessArmor.transform))
                                    {
                                        // Out of melee range, a titan with a left or right range
                                        // weapon flag sets forceRangeAttack instead of walking;
                                        // otherwise it walks to the target.
                                        if ((this._myBattleComponent.attackWithLeftRange ? true : this._myBattleComponent.attackWithRightRange))
                                        {
                                            this._myBattleComponent.forceRangeAttack = true;
                                        }
                                        else
                                        {
                                            this.GoToAttacker(enemyInRangeWithLessArmor);
                                        }
                                    }
                                    else
                                    {
                                        this._myBattleComponent.primeryMeeleTransformIfInMeeleRange = enemyInRangeWithLessArmor;
                                    }
                                    this._myBattleComponent._lastTarget = enemyInRangeWithLessArmor.transform;
                                    this._followCount = UnityEngine.Random.Range(0.5f, 2f);
                                }
                                this.UpdateSkills();
                            }
                        }
                    }
                }
            }
        }
    }

    protected virtual void UpdateMove()
    {
        this.MoveRandom();
    }

    protected virtual void UpdateSkills()
    {
    }

    protected void MoveRandom()
    {
        if (base.enabled)
        {
            if ((this._myMoveComponent.moving ? false : this._pauseMove <= 0f))
            {
                int x = Mathf.RoundToInt(base.transform.position.x);
                int z = Mathf.RoundToInt(base.transform.position.z);
                // Asks for the empty tiles around the current tile, passing 8 as the third
                // argument; with none, the titan stays put.
                List<int[]> emptyTilesAroundTile = Tools.GetEmptyTilesAroundTile(x, z, 8);
                if (emptyTilesAroundTile.Count != 0)
                {
                    // Non-player titans go to a uniformly random tile from the list.
                    int[] targetTile = emptyTilesAroundTile[UnityEngine.Random.Range(0, emptyTilesAroundTile.Count)];
                    if (this.isPlayerTitan)
                    {
                        // Player titans prefer the tiles with the greatest second coordinate (z).
                        // Example: z values 3, 5 and 5 give farthestRow 5 and a random pick from
                        // the two tiles at z 5. Because farthestRow starts at 0, if no tile has z
                        // above 0, the earlier random pick stays and its own row is used.
                        int farthestRow = 0;
                        List<int[]> farthestTiles = new List<int[]>();
                        foreach (int[] tile in emptyTilesAroundTile)
                        {
                            if (tile[1] > farthestRow)
                            {
                                targetTile = tile;
                                farthestRow = tile[1];
                            }
                        }
                        foreach (int[] tile in emptyTilesAroundTile)
                        {
                            if (tile[1] == targetTile[1])
                            {
                                farthestTiles.Add(tile);
                            }
                        }
                        targetTile = farthestTiles[UnityEngine.Random.Range(0, farthestTiles.Count)];
                        // When the chosen row equals the row of GridControl.DOORS_POSITION, that
                        // position itself becomes the target.
                        if (targetTile[1] == GridControl.DOORS_POSITION[1])
                        {
                            targetTile = GridControl.DOORS_POSITION;
                        }
                    }
                    this._myMoveComponent.initMove(new int[] { x, z }, targetTile, false, null, null, false, this);
                }
            }
        }
    }

    /// <summary>
    /// The base reaction to a hit closes in on the attacker only when no enemy is within energy
    /// range; the second argument is true for non-player titans.
    /// </summary>
    public virtual void WasHit(GameObject attacker)
    {
        if (base.enabled)
        {
            if (this.GetNumberOfEnemiesInRange(this._myBattleComponent.getCurrentEnergyRange(), !this.isPlayerTitan) == 0)
            {
                this.GoToAttacker(attacker);
            }
        }
    }

    protected void GoToAttacker(GameObject attacker)
    {
        if (base.enabled)
        {
            if (attacker)
            {
                // Ignored while a chase or retreat is underway; those flags clear only in
                // StopedMoving.
                if ((this._movingToAttacker ? false : !this._movingToDistanceFromAttacker))
                {
                    if (this._myMoveComponent.moving)
                    {
                        // A running move is stopped before a new one to the attacker's rounded
                        // tile starts. The third initMove argument is true here and false in the
                        // other moves.
                        this._myMoveComponent.stopMoving(true, false);
                    }
                    int x = Mathf.RoundToInt(base.transform.position.x);
                    int z = Mathf.RoundToInt(base.transform.position.z);
                    int[] attackerTile = new int[] { Mathf.RoundToInt(attacker.transform.position.x), Mathf.RoundToInt(attacker.transform.position.z) };
                    this._myMoveComponent.initMove(new int[] { x, z }, attackerTile, true, null, null, false, this);
                    this._movingToAttacker = true;
                }
            }
        }
    }

    protected void GoToRangeDistanceFromAttacker(GameObject attacker)
    {
        if (base.enabled)
        {
            if (attacker)
            {
                if ((this._movingToAttacker ? false : !this._movingToDistanceFromAttacker))
                {
                    // Unlike GoToAttacker, this never interrupts a running move.
                    if (!this._myMoveComponent.moving)
                    {
                        // A titan with explosion damage above zero and a melee weapon flag stays
                        // put while it is attacking in melee.
                        if ((this._myStatsControl.explosionDPS <= 0f ? false : (this._myBattleComponent.attackWithRightMelee ? true : this._myBattleComponent.attackWithLeftMelee)))
                        {
                            if (this._myBattleComponent.attackingMelee)
                            {
                                return;
                            }
                        }
                        // Random.Range(0, 3) gives 0 to 2, so a retreat is attempted on one call
                        // in three.
                        if (UnityEngine.Random.Range(0, 3) <= 0)
                        {
                            int x = Mathf.RoundToInt(base.transform.position.x);
                            int z = Mathf.RoundToInt(base.transform.position.z);
                            int attackerX = Mathf.RoundToInt(attacker.transform.position.x);
                            int attackerZ = Mathf.RoundToInt(attacker.transform.position.z);
                            int[] tileInRangeFarFromAttacker = Tools.GetTileInRangeFarFromAttacker(x, z, attackerX, attackerZ, this._myBattleComponent.getCurrentEnergyRange());
                            // An x of -1 means no such tile was returned, and nothing moves.
                            if (tileInRangeFarFromAttacker[0] != -1)
                            {
                                this._myMoveComponent.initMove(new int[] { x, z }, tileInRangeFarFromAttacker, false, null, null, false, this);
                                this._movingToDistanceFromAttacker = true;
                            }
                        }
                    }
                }
            }
        }
    }

    protected int GetNumberOfAliesInRange()
    {
        int count = 0;
        // Counts allies that have a titanClass and are within energy range, needing a clear line
        // unless canAttackThroughObstacles is set.
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj != null))
            {
                if (battleObject.objectId.titanClass != null)
                {
                    float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                    if (tileBasedDistance <= this._myBattleComponent.getCurrentEnergyRange())
                    {
                        if ((this._myStatsControl.canAttackThroughObstacles ? true : !Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f)))
                        {
                            count++;
                        }
                    }
                }
            }
        }
        return count;
    }

    protected List<GameObject> GetAllAliesInRange()
    {
        List<GameObject> allies = new List<GameObject>();
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj != null))
            {
                // Skips this titan's own object and objects without a titanClass.
                if ((battleObject.obj == base.gameObject ? false : battleObject.objectId.titanClass != null))
                {
                    float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                    if (tileBasedDistance <= this._myBattleComponent.getCurrentEnergyRange())
                    {
                        if ((this._myStatsControl.canAttackThroughObstacles ? true : !Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f)))
                        {
                            allies.Add(battleObject.obj);
                        }
                    }
                }
            }
        }
        return allies;
    }

    protected GameObject GetClossestAlieInRange()
    {
        // 777 is only the starting bound, so an ally must also be closer than that and inside
        // energy range; on ties the first one found wins.
        float closestDistance = 777f;
        GameObject closest = null;
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj != null))
            {
                if ((battleObject.obj == base.gameObject ? false : battleObject.objectId.titanClass != null))
                {
                    float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                    if ((tileBasedDistance > this._myBattleComponent.getCurrentEnergyRange() || tileBasedDistance >= closestDistance ? false : true))
                    {
                        // Unlike the counters, this always needs a clear line, even when
                        // canAttackThroughObstacles is set.
                        if (!Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f))
                        {
                            closestDistance = tileBasedDistance;
                            closest = battleObject.obj;
                        }
                    }
                }
            }
        }
        return closest;
    }

    protected GameObject GetClossestEnemyInRange()
    {
        float closestDistance = 777f;
        GameObject closest = null;
        // Invisible enemies are skipped; returns null when no enemy qualifies.
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj != null))
            {
                if (!battleObject.battleComponent.invisible)
                {
                    // For a player titan with KILLEMALL on, an enemy whose myID is 7 is considered
                    // only when at most one enemy lies within 200. That nested count can also
                    // overwrite _lastAttacker.
                    if ((!this.isPlayerTitan || !GlobalVariables.AI.KILLEMALL || battleObject.objectId.myID != 7 ? true : this.GetNumberOfEnemiesInRange(200f, true) <= 1))
                    {
                        float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                        float currentEnergyRange = (!this.isPlayerTitan ? false : GlobalVariables.AI.KILLEMALL) ? 200f : this._myBattleComponent.getCurrentEnergyRange();
                        if ((tileBasedDistance > currentEnergyRange || tileBasedDistance >= closestDistance ? false : true))
                        {
                            if (!Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f))
                            {
                                closestDistance = tileBasedDistance;
                                closest = battleObject.obj;
                            }
                        }
                    }
                }
            }
        }
        return closest;
    }

    /// <summary>
    /// Player titans never pause. Others pause 0 seconds half the time, since Random.Range(0, 2)
    /// gives 0 or 1, and otherwise a random 0 to 10 seconds.
    /// </summary>
    protected virtual float GetMovePause()
    {
        if (this.isPlayerTitan)
        {
            return 0f;
        }
        if (UnityEngine.Random.Range(0, 2) != 0)
        {
            return 0f;
        }
        return UnityEngine.Random.Range(0f, 10f);
    }

    protected int GetNumberOfEnemiesInRange(float customDistance = 0f, bool includeWalls = true)
    {
        int count = 0;
        // 0 stands for the current energy range, so a distance of exactly 0 can't be requested.
        if (customDistance == 0f)
        {
            customDistance = this._myBattleComponent.getCurrentEnergyRange();
        }
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj))
            {
                if (!battleObject.battleComponent.invisible)
                {
                    // With includeWalls false, objects whose myID is 1 are left out.
                    if (includeWalls || battleObject.objectId.myID != 1)
                    {
                        float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                        if (tileBasedDistance <= customDistance)
                        {
                            if ((this._myStatsControl.canAttackThroughObstacles ? true : !Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f)))
                            {
                                count++;
                                // Each counted enemy overwrites _lastAttacker unless a chase or
                                // retreat is underway, so it ends as the last one counted in list
                                // order.
                                if (!this._movingToAttacker)
                                {
                                    if (!this._movingToDistanceFromAttacker)
                                    {
                                        this._lastAttacker = battleObject.obj;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return count;
    }

    protected GameObject GetEnemyInRangeWithLessArmor()
    {
        // Starting at float.MaxValue lets the first eligible enemy be taken; returns null when
        // none is in range.
        float lowestArmor = 3.40282347E+38f;
        GameObject target = null;
        List<BattleObject> objects = (!this.isPlayerTitan ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES);
        foreach (BattleObject battleObject in objects)
        {
            if ((battleObject == null ? false : battleObject.obj))
            {
                if (!battleObject.battleComponent.invisible)
                {
                    float tileBasedDistance = Tools.GetTileBasedDistance(battleObject.transform.position, base.transform.position);
                    if (tileBasedDistance <= this._myBattleComponent.getCurrentEnergyRange())
                    {
                        float currentArmor = battleObject.statsControl.getCurrentArmor();
                        if ((currentArmor >= lowestArmor ? false : (this._myStatsControl.canAttackThroughObstacles ? true : !Tools.FindIfObstaclesBeetweenObjects(base.transform.position, battleObject.transform, 0.2f))))
                        {
                            lowestArmor = currentArmor;
                            target = battleObject.obj;
                        }
                    }
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Clears both move flags so new chase or retreat moves can start, and sets the wander pause.
    /// </summary>
    public void StopedMoving()
    {
        this._movingToAttacker = false;
        this._movingToDistanceFromAttacker = false;
        this._pauseMove = this.GetMovePause();
    }
}
