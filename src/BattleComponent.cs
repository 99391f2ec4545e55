/*
 * Runs combat for one battlefield unit, either an attacking titan or a defense, on a per-frame
 * loop that only picks targets every 0.2 seconds. Update first checks global game state, then
 * applies active skills through updateSkills, then looks for the nearest enemy in melee reach,
 * then the nearest in energy range, and uses primeryTarget whenever it is still reachable. For
 * titans and the two-muzzle towers, attackMelee and attackRange only start cooldowns and
 * animations; the shot itself comes from the public shootRightRanged or shootLeftRanged, and these
 * read _lastTarget, so that field must be set first. Skills share the static MY_RANGE_PLANE and
 * register this component with SkillsManager. Most skill actions set ObjectID.blocked until a
 * coroutine or finisher clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleComponent : MonoBehaviour {

	/// <summary>
	/// Shared by every instance, so at most one skill range plane exists at a time. The init
	/// methods create it only when it is null, and resetSkill destroys it unconditionally, so one
	/// unit's reset also removes a plane that another unit created.
	/// </summary>
	public static GameObject MY_RANGE_PLANE;

	/// <summary>
	/// Picks the target pool: attackers search ObjectCreationManager.ALL_DEFENSES and defenders
	/// search ALL_TITANS_ON_GRID. It also decides how invisibility is shown: attackers get a
	/// material swap, defenders disappear.
	/// </summary>
	public bool attacker = false;
	/// <summary>
	/// When set, attacking units skip this object in every automatic target search in Update and
	/// testIfMeleeOnlyAndAttackNearbyDefense.
	/// </summary>
	public bool dontAttackMeByDefault = false;
	public bool doors = false;

	/// <summary>
	/// Hand permissions. attackRange and attackMelee alternate hands via _shootsWithRightHand only
	/// when both flags of a kind are set, use the single enabled hand otherwise, and play nothing
	/// when neither is set.
	/// </summary>
	public bool attackWithLeftRange = false;
	public bool attackWithRightRange = true;
	public bool attackWithLeftMelee = true;
	public bool attackWithRightMelee = false;
	/// <summary>
	/// Only blocks the melee-only auto approach in testIfMeleeOnlyAndAttackNearbyDefense; the
	/// normal targeting in Update still runs.
	/// </summary>
	public bool blockAutoAttack = false;

	/// <summary>
	/// Flipped by every ranged shot and melee hit. With both hands enabled, successive attacks
	/// therefore alternate between the right and left animation.
	/// </summary>
	private bool _shootsWithRightHand = true;

	/// <summary>
	/// When true, Update skips the melee search and never picks melee on the primary target, so the
	/// ranged search runs even if a melee target is present.
	/// </summary>
	private bool _forceRangeAttack = false;

	public bool forceRangeAttack {
		get {
			return _forceRangeAttack;
		}
		set {
			_forceRangeAttack = value;
		}
	}

	private Transform _primeryTarget = null;

	/// <summary>
	/// Assigning a non-null target clears _lastTarget. Code that needs both therefore assigns
	/// _lastTarget afterwards, as externalySetTheTargetForChargeSkill and
	/// startFinishChargeAnimation do.
	/// </summary>
	public Transform primeryTarget{
		get{
			return _primeryTarget;
		}
		set{
			_primeryTarget = value;
			if(_primeryTarget != null){
				_lastTarget = null;
			}
		}
	}

	private GameObject _primeryMeeleTransformIfInMeeleRange = null;
	
	/// <summary>
	/// A non-null assignment first sets _lastTarget to the object's transform, then assigns
	/// primeryTarget, whose setter clears _lastTarget again. The net result is: primeryTarget holds
	/// the object, _lastTarget is null, and forceRangeAttack is false. Assigning null only clears
	/// this field.
	/// </summary>
	public GameObject primeryMeeleTransformIfInMeeleRange{
		get{
			return _primeryMeeleTransformIfInMeeleRange;
		}
		set{
			_primeryMeeleTransformIfInMeeleRange = value;
			if(_primeryMeeleTransformIfInMeeleRange != null){
				_lastTarget = _primeryMeeleTransformIfInMeeleRange.transform;
				primeryTarget = _lastTarget;
				forceRangeAttack = false;
			}
		}
	}

	/// <summary>
	/// Skills attached to this unit. updateSkills walks the list every frame and reapplies each
	/// active entry; ShootGodModeCharge appends to it.
	/// </summary>
	public List<Skill> currentSkills;
	private Skill _currentSkill;
	private Skill _currentSkillValue = null;


	/// <summary>
	/// _currentSkillValue keeps the last non-null skill. After resetSkill sets currentSkill to
	/// null, shootLaserBeam, ShootMissleRain, startTrumble, unblockVib and finishChargeSkill can
	/// still read its value, range and duration.
	/// </summary>
	public Skill currentSkill {
		get{
			return _currentSkill;
		}
		set {
			_currentSkill = value;
			if(_currentSkill != null){
				_currentSkillValue = _currentSkill;
			}
		}
	}


	/// <summary>
	/// Set on a defense hit by an EMP charge. While its sender exists and countDuration is above
	/// zero, Update returns before doing anything else.
	/// </summary>
	public Skill currentEMPChargeSkill;

	/// <summary>
	/// Remembers each beam's bonus percentage so that setAddRangeDPSValue can subtract exactly that
	/// amount when the beam reports zero.
	/// </summary>
	public ObmelorDictionary<EnergyBeamControl, float> myDPSGeneratorsBeams = new ObmelorDictionary<EnergyBeamControl, float>();

	public bool _charging = false;
	
	/// <summary>
	/// While true, Update only applies the charge speed boost and returns.
	/// startFinishChargeAnimation sets it; finishChargeSkill clears it.
	/// </summary>
	public bool charging {
		get {
			return _charging;
		}
		set {
			_charging = value;
		}
	}

	/// <summary>
	/// Each slot is filled by updateSkills while the matching skill is active and cleared by the
	/// finish callback it installs. A set canalizerTitanSkill raises both DPS getters, and a set
	/// lifeformTitanSkill stops combat in Update.
	/// </summary>
	public Skill tauntTitanSkill;
	public Skill canalizerTitanSkill;
	public Skill leecherTitanSkill;
	public Skill lifeformTitanSkill;
	public Skill invisibilitySkill;

	private bool _invisible = false;

	public GameObject currentSkillAura;

	/// <summary>
	/// Shader work happens only when the state changes, so updateSkills can assign true every frame
	/// without rebuilding materials. The skill icon is created once per switch-on, and only for
	/// attackers.
	/// </summary>
	public bool invisible {
		get {
			return _invisible;
		}
		set {
			if(!_invisible && value != false){
				setTheInvisibleShader(true);
				if(attacker){
					UIManager.instance.CreateIconToThisTitan(gameObject, invisibilitySkill);
				}
			}else if(_invisible && !value){
				setTheInvisibleShader(false);
			}
			_invisible = value;
		}
	}

	private StatsControl _myStatsControl;
	private MoveAndSelectComponent _myMoveComponent;
	private TitansPilotComponent _myTitanPilotComponent;
	private TitansAnimationBase _myAnimationBaseControl;
	private TitanTankAnimationControl _myTankAnimationControl;
	private TitanRangedAnimationControl _myRangedAnimationControl;
	private TitanSupportAnimationControl _mySupportAnimationControl;
	private DefensesAnimationControl _myDefensesAnimationControl;

	/// <summary>
	/// Cooldown in seconds, reduced every frame in Update. Attacks set it to a cadency value and,
	/// while it is above zero, only turn the unit toward the target.
	/// </summary>
	private float _waitBeforeNextAttack = 0f;

	/// <summary>
	/// True when the last melee search found a target. It suppresses the ranged search in the same
	/// tick unless forceRangeAttack is set. It changes only when the melee search runs, so
	/// otherwise it keeps its previous value.
	/// </summary>
	private bool _explosionAttacking = false;
	
	private GameObject _bulletPrefab;
	private GameObject _parabolicProjectilePrefab;

	/// <summary>
	/// Throttle for targeting in Update. It is reset to 0.2 seconds whenever it reaches zero;
	/// resetTimeToUpdate sets it to zero so the next frame searches at once.
	/// </summary>
	private float _countTimeToUpdate = 0f;

	/// <summary>
	/// Records what the last targeting pass chose: 1 for melee, 0 for ranged, -1 when nothing was
	/// found.
	/// </summary>
	private int _lastWasAttack = -1;

	private Transform __lastTarget = null;

	/// <summary>
	/// The transform that shots, melee hits and skill finishers act on. ShootCannonBullet reads it
	/// for the damaged StatsControl and the flight distance, so it must be set before any bullet is
	/// fired.
	/// </summary>
	public Transform _lastTarget {
		get{
			return __lastTarget;
		}
		set{
			__lastTarget = value;
		}
	}

	/// <summary>
	/// Fallback target for finishChargeSkill when _lastTarget or currentSkill has been cleared
	/// before the charge ends.
	/// </summary>
	public Transform reallyLastTargetForCharge;

	private List<Transform> _lastTargets = null;

	public float countTimeAttacking = 0;

	public bool attackingMelee = false;
	public bool attackingRange = false;

	private Transform _myMesh = null;
	private Renderer _myRenderer = null;

	private GameObject _myChargeFinishShield = null;
	/// <summary>
	/// Filled on the first invisibility change with white-tinted copies of each eligible renderer's
	/// materials; attackers are restored from it when invisibility ends.
	/// </summary>
	private ObmelorDictionary<MeshRenderer, Material[]> _myOldMaterials = null;

	/// <summary>
	/// Bonus percentages. Each is applied as value/100 of the base stat, so 20 means +20% of the
	/// base.
	/// </summary>
	private float _currentAddRangeDamageDPSValue = 0f;
	private float _currentAddRangeDamageDPSHungrinessValue = 0f;
	private float _currentFranzyAddRangeDamageDPSValue = 0f;
	public float currentAddRangeDamageDistanceValue = 0f;
	private float _currentAddRangeDamageCadencyValue = 0f;
	
	private float _currentAddMeleeDamageDPSValue = 0f;
	private float _currentAddMeleeDamageDistanceValue = 0f;
	private float _currentAddMeleeDamageCadencyValue = 0f;

	/// <summary>
	/// Muzzle points. Titans use ShootRightDummy/ShootLeftDummy, defenses use
	/// Dummy_Shot_R/Dummy_Shot_L, and CheckDummies retries via the Mech shoulders when a shot finds
	/// none.
	/// </summary>
	private Transform _shootRightDummy;
	private Transform _shootLeftDummy;

	private GameObject _myEMPChargeEffect;
	private GameObject _myEMPDurationCount;

	public ObjectID _myObjectID = null;

	private DefensesBehaviour _myDefensesBehaviur = null;

	/// <summary>
	/// Copied onto every cannon bullet. Start sets it true only for the RANGED and SUPPORT titans.
	/// </summary>
	private bool _rangeIsEnergyShoot = false;

	/// <summary>
	/// Tile stored by createMissleRainIntoTile and read later by ShootMissleRain. It is -1 when a
	/// grace shot started the sequence.
	/// </summary>
	private int _lastMissleRainX;
	private int _lastMissleRainZ;

	/// <summary>
	/// Caches components and child transforms before Start runs. The child named mesh must exist
	/// because its Renderer is read immediately. The skill and target lists are created here so
	/// updateSkills can run from the first frame.
	/// </summary>
	void Awake () {
		_go = gameObject;
		_transform = transform;
		_parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectile");
		_myStatsControl = GetComponent<StatsControl>();
		_myMoveComponent = GetComponent<MoveAndSelectComponent>();
		_myTitanPilotComponent = GetComponent<TitansPilotComponent>();
		_myAnimationBaseControl = GetComponent<TitansAnimationBase>();
		_myTankAnimationControl = GetComponent<TitanTankAnimationControl>();
		_myRangedAnimationControl = GetComponent<TitanRangedAnimationControl>();
		_mySupportAnimationControl = GetComponent<TitanSupportAnimationControl>();
		_myMesh = transform.Find("mesh");
		_myRenderer = _myMesh.GetComponent<Renderer>();
		_shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
		_shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
		_myObjectID = GetComponent<ObjectID>();
		currentSkills = new List<Skill>();
		_lastTargets = new List<Transform>();
		_myDefensesBehaviur = GetComponent<DefensesBehaviour>();
	}

	/// <summary>
	/// Chooses the bullet prefab, muzzle points and energy flag by object ID. Titan types look up
	/// the shoot dummies again and apply the titan shader; the TANK also grabs its FX_Energy_Shield
	/// child for the charge finish. Defenses fetch DefensesAnimationControl and their Dummy_Shot
	/// points, and the mortars and the big arrow tower replace the parabolic prefab loaded in
	/// Awake. Unlisted IDs only get the default bullet.
	/// </summary>
	void Start(){
		switch(_myObjectID.myID){
		case ObjectID.TANK_ID:
			_shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
			_shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
			_myChargeFinishShield = transform.Find("FX_Energy_Shield").gameObject;
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			setTheTitanShader();
			break;
		case ObjectID.RANGED_ID:
			_shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
			_shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
			_rangeIsEnergyShoot = true;
			setTheTitanShader();
			break;
		case ObjectID.SUPPORT_ID:
			_shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
			_shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
			_rangeIsEnergyShoot = true;
			setTheTitanShader();
			break;
		case ObjectID.BIG_MORTAR_ID:
			_parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectileMortar_BIG");
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.MORTAR_ID:
			_parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectileMortar");
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.BIG_ARROW_TOWER_ID:
			_parabolicProjectilePrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("ParaboleProjectile_BIG");
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.BIG_SUPPORT_TOWER_ID:
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02_BIG");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.ARROW_TOWER_ID:
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet02");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.BIG_TANK_ID:
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet_BIG");
			_rangeIsEnergyShoot = false;
			break;
		case ObjectID.BIG_FLAK_ID:
		case ObjectID.SIEGE_ID:
		case ObjectID.SUPPORT_TOWER_ID:
		case ObjectID.BIG_MISSILE_ID:
		case ObjectID.TANK_ID_DEF:
		case ObjectID.MISSILE_ID:
		case ObjectID.BIG_SIEGE_ID:
		case ObjectID.FLAK_ID:
		case ObjectID.STEALTH_ID:
			_myDefensesAnimationControl = GetComponent<DefensesAnimationControl>();
			CheckDummiesForDefenses();
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			break;
		default:
			_bulletPrefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("bullet");
			_rangeIsEnergyShoot = false;
			break;
		}
	}

	[HideInInspector]
	public MeshRenderer[] mrs;

	/// <summary>
	/// Gives every material of each child mesh renderer the titan shader and a white colour. It
	/// skips renderers with the Unlit/Transparent shader, and the tank skill shield and range plane
	/// clones, so those overlays keep their own look.
	/// </summary>
	public void setTheTitanShader(){
		mrs = transform.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < mrs.Length; i++){
			if(mrs[i].material.shader.name == "Unlit/Transparent"){
				continue;
			}
			if(mrs[i].gameObject.name == "Tank_Skill_Shield(Clone)"){
				continue;
			}
			if(mrs[i].gameObject.name == "RangePlane(Clone)"){
				continue;
			}
			for(int j = 0; j < mrs[i].materials.Length; j++){
				mrs[i].materials[j].shader = EffectsManager.instance.titansShader;
				mrs[i].materials[j].color = Color.white;
			}
		}
	}


	/// <summary>
	/// On the first call, snapshots white-tinted copies of the materials of each eligible renderer,
	/// using the same exclusions as setTheTitanShader. Switching on makes defenders vanish: bars
	/// hidden, particles stopped, the mesh BoxCollider off, renderers disabled. Attackers instead
	/// have every material slot replaced by the invisibility material. Switching off reverses each
	/// of these steps.
	/// </summary>
	private void setTheInvisibleShader(bool isOn){
		if(_myOldMaterials == null){
			mrs = transform.GetComponentsInChildren<MeshRenderer>();
			_myOldMaterials = new ObmelorDictionary<MeshRenderer, Material[]>();
			foreach(MeshRenderer mr in mrs){
				if(mr.material.shader.name == "Unlit/Transparent"){
					continue;
				}
				if(mr.gameObject.name == "Tank_Skill_Shield(Clone)"){
					continue;
				}
				if(mr.gameObject.name == "RangePlane(Clone)"){
					continue;
				}
				_myOldMaterials.Add(mr, new Material[mr.materials.Length]);
				for(int j = 0; j < mr.materials.Length; j++){
					_myOldMaterials[mr][j] = new Material(mr.materials[j]);
					_myOldMaterials[mr][j].color = Color.white;
				}
			}
		}
		if(isOn){
			// Renderers are fetched again here, so any added after the snapshot are also hidden or
			// swapped.
			mrs = transform.GetComponentsInChildren<MeshRenderer>();
			if(!attacker){
				_myStatsControl.TurnOffOnBars(false);
				ParticleSystem[] pss = transform.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in pss){
					ps.Stop();
				}
				transform.Find("mesh").GetComponent<BoxCollider>().enabled = false;
			}
			foreach(MeshRenderer mr in mrs){
				if(mr.material.shader.name == "Unlit/Transparent"){
					continue;
				}
				if(mr.gameObject.name == "Tank_Skill_Shield(Clone)"){
					continue;
				}
				if(mr.gameObject.name == "RangePlane(Clone)"){
					continue;
				}
				if(!attacker){
					mr.enabled = false;
				}else{
					Material[] mt = new Material[mr.materials.Length];
					for(int j = 0; j < mr.materials.Length; j++){
						mt[j] = EffectsManager.instance.invisibilityMaterial;
						mt[j].color = Color.white;
					}
					mr.materials = mt;
				}
			}
		}else{
			if(!attacker){
				_myStatsControl.TurnOffOnBars(true);
				ParticleSystem[] pss = transform.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem ps in pss){
					ps.Play();
				}
				transform.Find("mesh").GetComponent<BoxCollider>().enabled = true;
			}
			// Only renderers captured in the first snapshot are restored. An attacker's renderer
			// added later keeps the invisibility material.
			foreach(KeyValuePair<MeshRenderer, Material[]> kv in _myOldMaterials){
				if(!attacker){
					kv.Key.enabled = true;
				}else{
					kv.Key.materials = kv.Value;
				}
			}
		}
	}

	/// <summary>
	/// Fallback muzzle lookup used when a shot finds none. It tries the named dummies anywhere
	/// under this transform first, then Dummy_Shot under the Mech's right or left shoulder. Either
	/// dummy stays null when no Mech is attached.
	/// </summary>
	private void CheckDummies(){
		_shootRightDummy = Tools.SearchTranformOfName(transform, "ShootRightDummy");
		if(_shootRightDummy == null){
			Mech mech = GetComponent<Mech>();
			if(mech != null){
				_shootRightDummy = Tools.SearchTranformOfName(mech.dummy_ShoulderR.transform, "Dummy_Shot");
			}
		}
		_shootLeftDummy = Tools.SearchTranformOfName(transform, "ShootLeftDummy");
		if(_shootLeftDummy == null){
			Mech mech = GetComponent<Mech>();
			if(mech != null){
				_shootLeftDummy = Tools.SearchTranformOfName(mech.dummy_ShoulderL.transform, "Dummy_Shot");
			}
		}
	}
	
	/// <summary>
	/// Defenses get a right muzzle only. ARROW_TOWER and BIG_SUPPORT_TOWER also get a left one,
	/// because their shots alternate sides.
	/// </summary>
	private void CheckDummiesForDefenses(){
		_shootRightDummy = Tools.SearchTranformOfName(transform, "Dummy_Shot_R");
		if(_myObjectID.myID == ObjectID.ARROW_TOWER_ID || _myObjectID.myID == ObjectID.BIG_SUPPORT_TOWER_ID){
			_shootLeftDummy = Tools.SearchTranformOfName(transform, "Dummy_Shot_L");
		}
	}

	/// <summary>
	/// May return null until CheckDummies or a shot has found the muzzle.
	/// </summary>
	public Transform getShootDummy(){
		return _shootRightDummy;
	}

	private GameObject _go;
	private Transform _transform;

	/// <summary>
	/// Auto approach for units without ranged damage (energyDPS at or below zero) that can strike
	/// in melee. When idle and the melee primary is missing or out of reach, it finds the nearest
	/// enemy within energy range with a clear line, makes it the melee primary and asks the mover
	/// for a path. It returns initMove's result; true makes Update skip this tick's attack search.
	/// </summary>
	bool testIfMeleeOnlyAndAttackNearbyDefense(){
		if(TutorialManager.instance.activeBattleTutorial != 0){
			return false;
		}
		if(blockAutoAttack){
			return false;
		}
		if(_myStatsControl.energyDPS <= 0){
			if(attackWithRightMelee || attackWithLeftMelee){
				if(!_myMoveComponent.moving){
					ObjectID primaryObjectID = primeryMeeleTransformIfInMeeleRange != null ? primeryMeeleTransformIfInMeeleRange.GetComponent<ObjectID>() : null;
					// Big defenses give 1.5 tiles of extra reach; with explosionRange 1 the
					// primary counts as reached up to 2.5 tiles away.
					float extraRangeIfPrimaryIsBigOne = primaryObjectID != null && Tools.IsTheIdDefenseBig(primaryObjectID.myID) ? 1.5f : 0;
					if(primeryMeeleTransformIfInMeeleRange == null || Tools.GetTileBasedDistance(primeryMeeleTransformIfInMeeleRange.transform.position, _transform.position) > _myStatsControl.explosionRange + extraRangeIfPrimaryIsBigOne){
						// A teleport still waiting for its tile must not be interrupted by an
						// automatic move, so the approach is abandoned.
						if(currentSkills.Count > 0){
							foreach(Skill sk in currentSkills){
								if(sk.type == SkillsManager.SK_TELEPORT_ID && sk.waitingForTarget){
									return false;
								}
							}
						}
						if(_myObjectID.blocked){
							return false;
						}
						// 777 is the starting value of the nearest-distance search; only a
						// candidate closer than it can become the target.
						float minDist = 777;
						GameObject theTarget = null;
						if(attacker){
							foreach(BattleObject bc in ObjectCreationManager.ALL_DEFENSES){
								if(bc != null && bc.obj != null){
									BattleComponent targetBattleComponent = bc.battleComponent;
									DefensesBehaviour targetDefenseBehaviour = bc.defenseBehaviour;
									if(targetBattleComponent != null && attacker && targetBattleComponent.dontAttackMeByDefault){
										continue;
									}
									if(targetDefenseBehaviour != null && attacker && !targetDefenseBehaviour.visible){
										continue;
									}
									if(targetBattleComponent != null && attacker && bc.statsControl.currentImmunity){
										continue;
									}
									// Outside a tutorial, ground bombs are never chosen by this
									// approach.
									if(!TutorialManager.instance.active && targetBattleComponent != null && bc.objectId.myID == ObjectID.BOMB_GROUND_ID){
										continue;
									}
									if(targetBattleComponent != null && targetBattleComponent.attacker != attacker){
										float dist = Tools.GetTileBasedDistance(bc.transform.position, transform.position);
										// Candidates are measured against the energy range, not
										// melee reach, and need a clear line between the two
										// units.
										if(dist <= getCurrentEnergyRange() && dist < minDist && !Tools.FindIfObstaclesBeetweenObjects(transform.position, bc.transform, 0.2f)){
											minDist = dist;
											theTarget = bc.obj;
										}
									}
								}
							}
						}else{
							// Defenders consider every titan that is not invisible, without the
							// dontAttackMeByDefault, visibility and immunity filters the attacker
							// side applies.
							foreach(BattleObject bc in ObjectCreationManager.ALL_TITANS_ON_GRID){
								if(bc != null && bc.obj != null && !bc.battleComponent.invisible){
									float dist = Tools.GetTileBasedDistance(bc.transform.position, transform.position);
									if(dist <= getCurrentEnergyRange() && dist < minDist && !Tools.FindIfObstaclesBeetweenObjects(transform.position, bc.transform, 0.2f)){
										minDist = dist;
										theTarget = bc.obj;
									}
								}
							}
						}
						if(theTarget != null){
							attackingMelee = true;
							attackingRange = false;
							// Both positions are rounded to whole grid tiles for the path request.
							int xbase = Mathf.RoundToInt(transform.position.x);
							int zbase = Mathf.RoundToInt(transform.position.z);
							int xtarget = Mathf.RoundToInt(theTarget.transform.position.x);
							int ztarget = Mathf.RoundToInt(theTarget.transform.position.z);
							// Through the property setter this also makes the target
							// primeryTarget, so the next throttled tick treats it as the primary.
							primeryMeeleTransformIfInMeeleRange = theTarget;
							return _myMoveComponent.initMove(new int[]{xbase, zbase}, new int[]{xtarget, ztarget}, true);
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Runs every frame and reapplies each active skill. Status skills fill a slot and install a
	/// finish callback that clears it. Targeted skills become currentSkill and call their init
	/// method, which therefore repeats each frame until the skill is deactivated; the init methods
	/// only create the shared plane when it is null. An entry present twice in the list is
	/// processed twice.
	/// </summary>
	void updateSkills(){
		if(currentSkills.Count > 0){
			for(int i = 0; i < currentSkills.Count; i++){
				Skill skill = currentSkills[i];
				if(skill.active){
					switch(skill.type){
					case SkillsManager.SK_TAUNT_ID:
						tauntTitanSkill = skill;
						skill.callBackWhenFinished = () => {
							tauntTitanSkill = null;
						};
						break;
					case SkillsManager.SK_CANALIZER_ID:
						canalizerTitanSkill = skill;
						skill.callBackWhenFinished = () => {
							canalizerTitanSkill = null;
						};
						break;
					case SkillsManager.SK_LEECHER_ID:
						leecherTitanSkill = skill;
						skill.callBackWhenFinished = () => {
							leecherTitanSkill = null;
						};
						break;
					case SkillsManager.SK_LIFEFORM_ID:
						lifeformTitanSkill = skill;
						skill.callBackWhenFinished = () => {
							lifeformTitanSkill = null;
						};
						break;
					case SkillsManager.SK_INVISILITY_ID:
						invisibilitySkill = skill;
						// Assigned every frame while active; the property only rebuilds materials
						// on the first true.
						invisible = true;
						skill.callBackWhenFinished = () => {
							invisible = false;
						};
						break;
					case SkillsManager.SK_CHARGE_ID:
						// A charge cannot start while the lifeform skill occupies its slot.
						if(lifeformTitanSkill == null){
							currentSkill = skill;
							initCharge();
						}
						break;
					case SkillsManager.SK_TELEPORT_ID:
						currentSkill = skill;
						initTeleport();
						break;
					case SkillsManager.SK_MISSLE_RAIN_ID:
						currentSkill = skill;
						initMissleRain();
						break;
					case SkillsManager.SK_VIBRATION_ID:
						currentSkill = skill;
						initVibretion();
						break;
					case SkillsManager.SK_TRUMBLE_ID:
						currentSkill = skill;
						initTrumble();
						break;
					case SkillsManager.SK_GRACE_SHOT_ID:
						currentSkill = skill;
						initGraceShot();
						break;
					case SkillsManager.SK_REPAIR_ARMOR_ID:
						_myStatsControl.currentRapairArmorSkill = skill;
						skill.callBackWhenFinished = () => {
							_myStatsControl.currentRapairArmorSkill = null;
						};
						break;
					case SkillsManager.SK_LASER_BEAM_ID:
						currentSkill = skill;
						initLaserBeam();
						break;
					case SkillsManager.SK_RAPIR_ID:
						// When another unit sent the skill, or the sender chose itself as target,
						// this unit is the recipient and only stores it in StatsControl. Otherwise
						// it is the caster and opens target selection, resetting when the skill
						// finishes.
						if((skill.sender != null && skill.sender != gameObject) || skill.senderSetHimSelfAsTarget){
							_myStatsControl.currentRapairArmorSkill = skill;
						}else{
							currentSkill = skill;
							initRapirSkill();
							skill.callBackWhenFinished = () => {
								resetSkill();
							};
						}
						break;
					case SkillsManager.SK_SHIELD_FRIENDLY_ID:
						if((skill.sender != null && skill.sender != gameObject) || skill.senderSetHimSelfAsTarget){
							_myStatsControl.currentRapairShieldSkill = skill;
							skill.callBackWhenFinished = () => {
								_myStatsControl.turnOffShieldSkill();
							};
						}else{
							currentSkill = skill;
							initShieldFriendlySkill();
							skill.callBackWhenFinished = () => {
								resetSkill();
							};
						}
						break;
					case SkillsManager.SK_SHIELD_OUTSIDE_ID:
						_myStatsControl.currentRapairShieldSkill = skill;
						skill.callBackWhenFinished = () => {
							_myStatsControl.turnOffShieldSkill();
						};
						break;
					case SkillsManager.SK_MAGIC_ARMOR_ID:
						_myStatsControl.currentProtectionSkill = skill;
						// The skill value becomes StatsControl's protection amount and drops to
						// zero when the skill finishes.
						_myStatsControl.currentProtectionValue = skill.value;
						skill.callBackWhenFinished = () => {
							_myStatsControl.currentProtectionValue = 0f;
						};
						break;
					case SkillsManager.SK_GOD_MODE_ID:
						_myStatsControl.currentImmunity = true;
						skill.callBackWhenFinished = () => {
							_myStatsControl.currentImmunity = false;
						};
						break;
					case SkillsManager.SK_FRANZY_ID:
						// This one value raises energy DPS, shortens ranged cadency and speeds up
						// the RANGED shot animation.
						_currentFranzyAddRangeDamageDPSValue = skill.value;
						skill.callBackWhenFinished = () => {
							_currentFranzyAddRangeDamageDPSValue = 0f;
						};
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns early, in this order, for: a finished game, not being in play mode, a pause
	/// (defenders only, so attackers keep acting), camera focus on a deployed titan, an info popup,
	/// death, and a drop action. After that, EMP, lifeform, defense AI, charging and the blocked
	/// flag can each end the frame before targeting starts.
	/// </summary>
	void Update () {
		if(GlobalVariables.GAME_FINISHED){
			return;
		}

		if(!GlobalVariables.IN_PLAY_MODE){
			return;
		}
		
		if(!attacker && GlobalVariables.PAUSE){
			return;
		}

		if(CameraControl.FOCUS_ON_DEPLOYED_TITAN){
			return;
		}

		if(InfoBattlePanelManager.INFO_POPUP_ON){
			return;
		}
		
		if(_myStatsControl.isDead){
			return;
		}

		if(_myStatsControl.inDropAction){
			return;
		}

		// An EMP whose sender still exists keeps the unit idle until countDuration runs out. Once
		// it has, or once the sender is gone, the effect and countdown label are destroyed and the
		// skill is dropped.
		if(currentEMPChargeSkill != null){
			if(currentEMPChargeSkill.sender != null){
				if(currentEMPChargeSkill.countDuration > 0){
					return;
				}else{
					if(_myEMPChargeEffect != null){
						Destroy(_myEMPChargeEffect);
					}
					if(_myEMPDurationCount != null){
						Destroy(_myEMPDurationCount);
					}
					currentEMPChargeSkill = null;
				}
			}else{
				if(_myEMPChargeEffect != null){
					Destroy(_myEMPChargeEffect);
				}
				if(_myEMPDurationCount != null){
					Destroy(_myEMPDurationCount);
				}
				currentEMPChargeSkill = null;
			}
		}

		// Skills are applied before the lifeform check, so a lifeform activated this frame already
		// stops combat.
		updateSkills();

		if(lifeformTitanSkill != null){
			return;
		}
		
		// Both timers run down every frame that reaches this point, including frames that return
		// early further below.
		_countTimeToUpdate -= Time.deltaTime;
		_waitBeforeNextAttack -= Time.deltaTime;

		if(_myDefensesBehaviur != null){
			if(_myDefensesBehaviur.UpdateAIAndTestToQuitUpdate()){
				return;
			}
		}
		
		// The speed boost is reapplied every frame once the throttle timer is at or below zero.
		// The timer is not reset on this path, so it stays there for the whole charge.
		if(charging){
			if(_countTimeToUpdate <= 0f){
				_myMoveComponent.currentIncreaseSpeedValue = 200f;
			}
			return;
		}

		if(_myObjectID.blocked){
			return;
		}

		// While a Rapir skill is current, SkillsManager's range and target update runs on each
		// throttled tick.
		if(_myMoveComponent != null && currentSkill != null && currentSkill.type == SkillsManager.SK_RAPIR_ID){
			if(_countTimeToUpdate <= 0f){
				SkillsManager.instance.updateSkillsRangeAndTargets();
			}
		}

		// Accumulates the time spent in either attack mode.
		if(attackingMelee || attackingRange){
			countTimeAttacking += Time.deltaTime;
		}

		// Targeting runs at most every 0.2 seconds, and never while the mover reports moving.
		if(_countTimeToUpdate <= 0f){
			_countTimeToUpdate = 0.2f;
			if(_myMoveComponent != null && _myMoveComponent.moving){
				return;
			}
			if(testIfMeleeOnlyAndAttackNearbyDefense()){
				return;
			}
			// The melee search runs when there is no primary, or when the unit is idle and the
			// primary is outside melee reach or, for units that cannot attack through obstacles,
			// behind one. It is skipped when forceRangeAttack is set or explosionDPS equals -1.
			if(primeryTarget == null || 
			   ((_myMoveComponent == null || !_myMoveComponent.moving) && 
			    (!checkIfTargetInMeleeRange(primeryTarget) || 
			 (!_myStatsControl.canAttackThroughObstacles && Tools.FindIfObstaclesBeetweenObjects(transform.position, primeryTarget, 0.2f))))){
				if(!forceRangeAttack && _myStatsControl.explosionDPS != -1f){
					float minDist = 777;
					GameObject theTarget = null;
					// Attackers search defenses and defenders search titans. Self, ground bombs,
					// same-side units and invisible units are excluded; attackers also skip
					// flagged, hidden and immune objects.
					List<BattleObject> allTargets = attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID;
					foreach(BattleObject bc in allTargets){
						if(bc != null && bc.obj != null && bc.obj != gameObject){
							BattleComponent targetBattleComponent = bc.battleComponent;
							DefensesBehaviour targetDefenseBehaviour = bc.defenseBehaviour;
							if(targetBattleComponent != null && attacker && targetBattleComponent.dontAttackMeByDefault){
								continue;
							}
							if(targetDefenseBehaviour != null && attacker && !targetDefenseBehaviour.visible){
								continue;
							}
							if(targetBattleComponent != null && attacker && bc.statsControl.currentImmunity){
								continue;
							}
							if(targetBattleComponent != null && bc.objectId.myID == ObjectID.BOMB_GROUND_ID){
								continue;
							}
							if(targetBattleComponent != null && targetBattleComponent.attacker != attacker && !targetBattleComponent.invisible){
								float dist = Tools.GetTileBasedDistance(bc.transform.position, transform.position);
								// The big-defense bonus comes from the candidate's own defense ID,
								// so it also applies to the melee-primary check just below.
								float extraRangeIfPrimaryIsBigOne = targetDefenseBehaviour != null && Tools.IsTheIdDefenseBig(targetDefenseBehaviour.myObjectID.myID) ? 1.5f : 0;
								if(dist <= _myStatsControl.explosionRange + extraRangeIfPrimaryIsBigOne && dist < minDist){
									if(_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, bc.transform, 0.2f)){
										minDist = dist;
										theTarget = bc.obj;
									}
								}
								// Inside the loop, the melee primary replaces the nearest
								// candidate whenever it is within reach and unobstructed. It
								// therefore wins over a closer enemy.
								if(primeryMeeleTransformIfInMeeleRange != null){
									float dist2 = Tools.GetTileBasedDistance(primeryMeeleTransformIfInMeeleRange.transform.position, transform.position);
									if(dist2 <= _myStatsControl.explosionRange + extraRangeIfPrimaryIsBigOne){
										if(_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, primeryMeeleTransformIfInMeeleRange.transform, 0.2f)){
											theTarget = primeryMeeleTransformIfInMeeleRange;
										}
									}
								}
							}
						}
					}
					// When no melee target is found, clearing _explosionAttacking allows the
					// ranged search below to run in this same tick.
					if(theTarget == null){
						_explosionAttacking = false;
						_lastWasAttack = -1;
					}else{
						DefensesBehaviour db = theTarget.GetComponent<DefensesBehaviour>();
						float extraRangeIfPrimaryIsBigOne = db != null && Tools.IsTheIdDefenseBig(db.myObjectID.myID) ? 1.5f : 0;
						_explosionAttacking = true;
						// If the mover reports moving, the target is only noted by
						// _explosionAttacking; no attack starts.
						if(_myMoveComponent != null && !_myMoveComponent.moving){
							_lastWasAttack = 1;
							attackMelee(theTarget.transform);
							_lastTarget = theTarget.transform;
						}
					}
				}
			}
			// This second check uses checkIfTargetInRange, which means melee or energy reach. When
			// it fails, a ranged search runs if forceRangeAttack is set, or if energyDPS is not -1
			// and no melee target was found. When it passes, the primary is attacked directly.
			if(primeryTarget == null || 
			   ((_myMoveComponent == null || !_myMoveComponent.moving) && 
			    (!checkIfTargetInRange(primeryTarget) || 
			 (!_myStatsControl.canAttackThroughObstacles && Tools.FindIfObstaclesBeetweenObjects(transform.position, primeryTarget, 0.2f))))){
				if(_myStatsControl.energyDPS != -1f && !_explosionAttacking || forceRangeAttack){
					float minDist = 777;
					GameObject theTarget = null;
					List<BattleObject> allTargets = attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID;
					foreach(BattleObject bc in allTargets){
						if(bc != null && bc.obj != null && bc.obj != gameObject){
							BattleComponent targetBattleComponent = bc.battleComponent;
							DefensesBehaviour targetDefenseBehaviour = bc.defenseBehaviour;
							if(targetBattleComponent != null && attacker && targetBattleComponent.dontAttackMeByDefault){
								continue;
							}
							if(targetDefenseBehaviour != null && attacker && !targetDefenseBehaviour.visible){
								continue;
							}
							if(targetBattleComponent != null && attacker && bc.statsControl.currentImmunity){
								continue;
							}
							if(targetBattleComponent != null && bc.objectId.myID == ObjectID.BOMB_GROUND_ID){
								continue;
							}
							if(targetBattleComponent != null && targetBattleComponent.attacker != attacker && !targetBattleComponent.invisible){
								float dist = Tools.GetTileBasedDistance(bc.transform.position, transform.position);
								if(dist <= getCurrentEnergyRange() && dist < minDist){
									if(_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, bc.transform, 0.2f)){
										minDist = dist;
										theTarget = bc.obj;
									}
								}
							}
						}
					}
					if(theTarget == null){
						_lastWasAttack = -1;
					}else{
						_lastWasAttack = 0;
						if(_myMoveComponent != null && !_myMoveComponent.moving){
							attackRange(theTarget.transform);
							_lastTarget = theTarget.transform;
						}
					}
				}
			}else{
				// The primary is reachable. Melee is chosen when range is not forced, the unit has
				// melee and the primary is within explosionRange plus the big-defense bonus;
				// otherwise a ranged attack is used if the primary is within
				// getCurrentEnergyRange. Both need a clear line unless canAttackThroughObstacles
				// is set.
				DefensesBehaviour primaryDB = primeryTarget.GetComponent<DefensesBehaviour>();
				BattleComponent thePrimaryBC = primeryTarget.GetComponent<BattleComponent>();
				float extraRangeIfPrimaryIsBigOne = primaryDB != null && Tools.IsTheIdDefenseBig(primaryDB.myObjectID.myID) ? 1.5f : 0;
				float distToTarget2 = Tools.GetTileBasedDistance(primeryTarget.transform.position, transform.position);
				if(!forceRangeAttack && _myStatsControl.explosionDPS != -1f && distToTarget2 <= _myStatsControl.explosionRange + extraRangeIfPrimaryIsBigOne){
					if(_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, primeryTarget, 0.2f)){
						if(_myMoveComponent != null && !_myMoveComponent.moving){
							attackMelee(primeryTarget);
							_lastTarget = primeryTarget;
						}
						_lastWasAttack = 1;
					}
				}else if(_myStatsControl.energyDPS != -1f && distToTarget2 <= getCurrentEnergyRange()){
					if(_myStatsControl.canAttackThroughObstacles || !Tools.FindIfObstaclesBeetweenObjects(transform.position, primeryTarget, 0.2f)){
						if(_myMoveComponent != null && !_myMoveComponent.moving){
							attackRange(primeryTarget);
							_lastTarget = primeryTarget;
						}
						_lastWasAttack = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Passive bonuses replace earlier values instead of adding to them; a second SK_ADD_RANGE
	/// overwrites the first. The melee and melee-hungriness types write the same field.
	/// </summary>
	public void applyAddPassiveSkill(Skill skill){
		switch(skill.type){
		case SkillsManager.SK_ADD_MELEE:
		case SkillsManager.SK_ADD_MELEE_HUNGRINESS:
			_currentAddMeleeDamageDPSValue = skill.value;
			break;
		case SkillsManager.SK_ADD_RANGE:
			_currentAddRangeDamageDPSValue = skill.value;
			break;
		case SkillsManager.SK_ADD_RANGE_HUNGRINESS:
			_currentAddRangeDamageDPSHungrinessValue = skill.value;
			break;
		}
	}

	/// <summary>
	/// Beams add a ranged DPS percentage, and a value of 0 means the beam stopped. For example,
	/// beam A adds 15 and beam B adds 10, giving 25; A then sending 0 subtracts its recorded 15 and
	/// leaves 10. A zero from an unrecorded beam changes nothing.
	/// </summary>
	public void setAddRangeDPSValue(float value, EnergyBeamControl beam){
		if(value == 0){
			if(myDPSGeneratorsBeams.ContainsKey(beam)){
				_currentAddRangeDamageDPSValue -= myDPSGeneratorsBeams[beam];
				myDPSGeneratorsBeams.Remove(beam);
			}
		}else{
			_currentAddRangeDamageDPSValue += value;
			myDPSGeneratorsBeams.Add(beam, value);
		}
	}

	/// <summary>
	/// Sets the targets for a charge chosen elsewhere. _lastTarget is assigned last because the two
	/// property setters leave it null.
	/// </summary>
	public void externalySetTheTargetForChargeSkill(GameObject target){
		_lastWasAttack = 1;
		primeryMeeleTransformIfInMeeleRange = target;
		primeryTarget = target.transform;
		_lastTarget = target.transform;
	}

	/// <summary>
	/// Only defenses react. The defense is disabled, an EMP effect is parented at ground height
	/// 0.417, and a countdown label is placed on the UI back panel, following this transform.
	/// Update removes both when the skill's duration ends.
	/// </summary>
	public void externalySetSkillEMPChargeForDefense(Skill skill){
		if(_myDefensesBehaviur == null){
			return;
		}
		currentEMPChargeSkill = skill;
		_myDefensesBehaviur.disableThisDefense();
		_myEMPChargeEffect = ObjectsInstantiator.LoadObject(EffectsManager.instance.electricEMPOnDefensesEffect, new Vector3(transform.position.x, 0.417f, transform.position.z),
		                                                    EffectsManager.instance.electricEMPOnDefensesEffect.transform.rotation);
		_myEMPChargeEffect.transform.SetParent(transform);
		_myEMPDurationCount = ObjectsInstantiator.LoadObject(UIManager.instance.empDurationText, Vector3.zero,Quaternion.identity);
		_myEMPDurationCount.transform.SetParent(UIManager.instance.panelBack.transform);
		_myEMPDurationCount.transform.localScale = Vector3.one;
		_myEMPDurationCount.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		_myEMPDurationCount.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);
		UISkillDurationControl cont = _myEMPDurationCount.GetComponent<UISkillDurationControl>();
		cont.target = transform;
		cont.updatePosition();
		cont.skill = currentEMPChargeSkill;
		
	}

	public void playAnimtionShieldTank(){
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Frenzy and invisibility casts stop the unit and block its actions and animations; unblock
	/// releases them after 0.6 seconds.
	/// </summary>
	public void playAnimtionFrenzy(){
		_myMoveComponent.stopMoving(true);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(unblock(0.6f));
	}

	public void playAnimtionInvisibility(){
		_myMoveComponent.stopMoving(true);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(unblock(0.6f));
	}

	/// <summary>
	/// Starts the laser cast. A unit without a ranged animation controller simply drops the skill.
	/// The target is stored in _lastTarget for shootLaserBeam, and the unit stays blocked until
	/// that method runs.
	/// </summary>
	public void playAnimtionShootLaserBeam(Transform target){
		if(_myRangedAnimationControl == null){
			resetSkill();
			return;
		}
		_myMoveComponent.stopMoving();
		_lastTarget = target;
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_LASER_SKILL_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
	}

	/// <summary>
	/// Spawns the charge-up effect halfway between the two muzzles, first retrying the muzzle
	/// lookup if needed.
	/// </summary>
	public void StartEnergyConcetration(){
		if(_shootRightDummy == null){
			CheckDummies();
			if(_shootRightDummy == null){
				return;
			}
		}
		ObjectsInstantiator.LoadObject(EffectsManager.instance.energyBeamConcentration, (_shootRightDummy.position + _shootLeftDummy.position)/2f, _shootRightDummy.rotation);
	}

	/// <summary>
	/// Fires the laser. It unblocks first, so even an early return leaves the unit able to act.
	/// With no target, it only releases the animation block and ends the action. Damage is the
	/// skill's flat value from _currentSkillValue, not a DPS figure. The bullet flies from between
	/// the muzzles to the target's mesh child, and afterwards the skill, the primary and the move
	/// flag are cleared.
	/// </summary>
	public void shootLaserBeam(){
		_myObjectID.blocked = false;
		if(GlobalVariables.GAME_FINISHED){
			return;
		}

		if(_shootRightDummy == null){
			CheckDummies();
			if(_shootRightDummy == null){
				return;
			}
		}
		if(_lastTarget == null){
			_myAnimationBaseControl.unBlockAnims();
			_myObjectID.finishAction();
			return;
		}
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		float laserBeamDamages = _currentSkillValue.value;
		Transform reallyTarget = _lastTarget.Find("mesh");
		ShootCannonBullet(EffectsManager.instance.laserBeamBullet,
		                  reallyTarget,
		                  (_shootRightDummy.position + _shootLeftDummy.position)*0.5f, _shootRightDummy.rotation, laserBeamDamages);
		resetSkill();
		primeryTarget = null;
		_myMoveComponent.moving = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Shows this unit's energy range until the next tap, except for a hidden defense, during the
	/// intro or in a tutorial. The plane is scaled by range times 0.21 on x and z, so range 10
	/// gives 2.1.
	/// </summary>
	public void showRange(){
		if(_myDefensesBehaviur != null){
			if(!_myDefensesBehaviur.visible){
				return;
			}
		}
		if(Intro.instance != null){
			if(Intro.instance.gameObject.activeSelf){
				return;
			}
		}
		if(TutorialManager.instance.active){
			return;
		}
		GameObject plane = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, 
			                                                 new Vector3(transform.position.x, 0.05f, transform.position.z), 
			                                                 UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
		plane.GetComponent<Renderer>().material.color = Color.white;
		plane.transform.localScale = new Vector3(getCurrentEnergyRange()*0.21f, 1f, getCurrentEnergyRange()*0.21f);
		plane.transform.parent = transform;
		RangePlaneDisapear rpd = plane.AddComponent<RangePlaneDisapear>();
		rpd.untilTap = true;
	}

	/// <summary>
	/// Sends show to every invisible tower and mine within the skill range and places a reveal
	/// effect 0.35 above each.
	/// </summary>
	public void revealDefenses(Skill skill){
		foreach(BattleObject bo in ObjectCreationManager.ALL_INVISIBLE_TOWERS){
			if(bo == null || bo.obj == null){
				continue;
			}
			float distToTarget2 = Tools.GetTileBasedDistance(bo.transform.position, transform.position);
			if(distToTarget2 <= skill.range){
				ObjectsInstantiator.LoadObject(EffectsManager.instance.revealFX, bo.transform.position + Vector3.up*0.35f, EffectsManager.instance.revealFX.transform.rotation);
				bo.obj.SendMessage("show");
			}
		}
		foreach(GameObject go in ObjectCreationManager.ALL_MINES){
			if(go != null){
				float distToTarget2 = Tools.GetTileBasedDistance(go.transform.position, transform.position);
				if(distToTarget2 <= skill.range){
					ObjectsInstantiator.LoadObject(EffectsManager.instance.revealFX, go.transform.position + Vector3.up*0.35f, EffectsManager.instance.revealFX.transform.rotation);
					go.SendMessage("show");
				}
			}
		}
	}

	private void initLaserBeam(){
		initFindTargetForLaserBeam();
	}

	/// <summary>
	/// Acts only for the selected unit, or when nothing is selected. It creates the shared plane at
	/// skill range, puts attack arrows on every titan on the grid, registers this component as
	/// SkillsManager's current caster, and pauses friendly and community multiplayer battles while
	/// the player chooses.
	/// </summary>
	public void initRapirSkill(){
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject){
			return;
		}
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f, 
		                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		List<GameObject> targets = new List<GameObject>();
		foreach(BattleObject bo in ObjectCreationManager.ALL_TITANS_ON_GRID){
			if(bo != null && bo.obj != null){
				targets.Add(bo.obj);
			}
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		UIManager.instance.CreateAttackArrowsForListOfObjects(targets);
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Same flow as initRapirSkill, for the friendly shield: the plane, arrows over all titans,
	/// caster registration and the multiplayer pause.
	/// </summary>
	public void initShieldFriendlySkill(){
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject){
			return;
		}
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f,
		                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		List<GameObject> targets = new List<GameObject>();
		foreach(BattleObject bo in ObjectCreationManager.ALL_TITANS_ON_GRID){
			if(bo != null && bo.obj != null){
				targets.Add(bo.obj);
			}
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		UIManager.instance.CreateAttackArrowsForListOfObjects(targets);
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Shows the range, then fires at once if any defense is within range. It passes -1 as the tile
	/// so no facing or marker is created; with no defense in range, the skill is removed instead.
	/// createMissleRainIntoTile deactivates the skill, which stops updateSkills from calling this
	/// again.
	/// </summary>
	private void initGraceShot(){
		showRangeForSkill(currentSkill);
		int xbase = Mathf.RoundToInt(transform.position.x);
		int zbase = Mathf.RoundToInt(transform.position.z);
		List<GameObject> gz = Tools.GetNumberOfDefensesInRange(3, _currentSkillValue.range, xbase, zbase, true, !attacker);
		if(gz.Count > 0){
			createMissleRainIntoTile(-1, -1);
		}else{
			_currentSkillValue.removeThisSkill();
		}
	}

	/// <summary>
	/// No plane or arrows here: it only registers this unit as caster and pauses multiplayer. The
	/// tile arrives later through startVibration.
	/// </summary>
	private void initVibretion(){
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Same as initVibretion; the tile arrives later through startTrumble.
	/// </summary>
	private void initTrumble(){
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Shows the shared plane at skill range and registers the caster; the tile arrives later
	/// through createMissleRainIntoTile.
	/// </summary>
	private void initMissleRain(){
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f,
				                                            UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Shows the shared plane and registers the caster; the destination arrives through
	/// teleportHere.
	/// </summary>
	private void initTeleport(){
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f,
		                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Candidates come from ALL_DEFENSES: entries with a titanClass, ground bombs, or defenses that
	/// are currently visible. Invisible defenses cannot be picked.
	/// </summary>
	public void initFindTargetForLaserBeam(){
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject){
			return;
		}
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f,
		                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		List<GameObject> targets = new List<GameObject>();
		foreach(BattleObject bo in ObjectCreationManager.ALL_DEFENSES){
			if(bo != null && bo.obj != null){
				DefensesBehaviour b = bo.defenseBehaviour;
				if(bo.objectId.titanClass != null || bo.objectId.myID == ObjectID.BOMB_GROUND_ID || (b != null && b.visible)){
					targets.Add(bo.obj);
				}
			}
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		UIManager.instance.CreateAttackArrowsForListOfObjects(targets);
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	private void initCharge(){
		initFindTargetForCharge();
	}

	/// <summary>
	/// Uses the same candidate rules as the laser, and does nothing while a charge is already
	/// running.
	/// </summary>
	public void initFindTargetForCharge(){
		if(MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != gameObject){
			return;
		}
		if(charging){
			return;
		}
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, transform.position + Vector3.up*0.05f,
		                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(currentSkill.range*0.21f, 1f, currentSkill.range*0.21f);
			MY_RANGE_PLANE.transform.parent = transform;
		}
		List<GameObject> targets = new List<GameObject>();
		foreach(BattleObject bo in ObjectCreationManager.ALL_DEFENSES){
			if(bo != null && bo.obj != null){
				DefensesBehaviour b = bo.defenseBehaviour;
				if(bo.objectId.titanClass != null || bo.objectId.myID == ObjectID.BOMB_GROUND_ID || (b != null && b.visible)){
					targets.Add(bo.obj);
				}
			}
		}
		SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = this;
		UIManager.instance.CreateAttackArrowsForListOfObjects(targets);
		if(GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_FRIENDLY_BATTLE_ID || GlobalVariables.CURRENT_BATTLE_MODE == GlobalVariables.MULTIPLAYER_COMUNITY_BATTLE_ID){
			UIBattlePauseButtonControl.instance.startStopPause(true);
		}
	}

	/// <summary>
	/// Commits to a charge target. It sets the melee primary, the primary and then _lastTarget, and
	/// marks charging so Update applies the speed boost. resetSkill then clears the arrows and
	/// plane but keeps currentSkill and, because charging is already true, the speed bonus.
	/// finishChargeSkill ends the charge.
	/// </summary>
	public void startFinishChargeAnimation(Transform target){
		primeryMeeleTransformIfInMeeleRange = target.gameObject;
		primeryTarget = target;
		_lastTarget = target;
		charging = true;
		currentSkill.waitingForTarget = false;
		resetSkill();
		SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SKILL_CHARGE_START_ANIM_ID);
	}

	/// <summary>
	/// The tile last previewed, kept so that repeated calls for the same tile return at once.
	/// </summary>
	public int[] lastTargetForEnergyRangePlane = null;

	/// <summary>
	/// Previews energy range and the automatic target from tile (x, z). It moves the shared plane,
	/// creating it at the tile if missing, and marks the nearest defense within
	/// getCurrentEnergyRange of that tile. Objects that are both immune and ground bombs are
	/// skipped, the rest follow the laser candidate rules, and units that cannot attack through
	/// obstacles need a clear line from the tile. The arrows are cleared when nothing qualifies.
	/// </summary>
	public void showEnergyRangePlaneWithAvailableTargtes(int x, int z){
		if(lastTargetForEnergyRangePlane != null && lastTargetForEnergyRangePlane.Length == 2 && lastTargetForEnergyRangePlane[0] == x && lastTargetForEnergyRangePlane[1] == z){
			return;
		}
		lastTargetForEnergyRangePlane = new int[2]{x, z};
		if(MY_RANGE_PLANE == null){
			MY_RANGE_PLANE = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, new Vector3(x, 0.05f, z),
			                                                UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
			MY_RANGE_PLANE.transform.localScale = new Vector3(getCurrentEnergyRange()*0.21f, 1f, getCurrentEnergyRange()*0.21f);
		}else{
			MY_RANGE_PLANE.transform.position = new Vector3(x, 0.011f, z);
		}
		List<GameObject> targets = new List<GameObject>();
		float minDist = 777;
		GameObject theTarget = null;
		foreach(BattleObject bo in ObjectCreationManager.ALL_DEFENSES){
			if(bo != null && bo.obj != null && bo.obj != gameObject){
				float dist = Tools.GetTileBasedDistance(bo.transform.position, new Vector3(x, 0f, z));
				if(dist <= getCurrentEnergyRange() && !(bo.statsControl.currentImmunity && bo.objectId.myID == ObjectID.BOMB_GROUND_ID)){
					if(dist < minDist){
						DefensesBehaviour b = bo.defenseBehaviour;
						if(bo.objectId.titanClass != null || bo.objectId.myID == ObjectID.BOMB_GROUND_ID || (b != null && b.visible)){
							if(!_myStatsControl.canAttackThroughObstacles){
								if(Tools.FindIfObstaclesBeetweenObjects(new Vector3(x, bo.transform.position.y, z), bo.transform, 0.2f)){
									continue;
								}
							}
							minDist = dist;
							theTarget = bo.obj;
						}
					}
				}
			}
		}
		if(theTarget != null){
			targets.Add(theTarget);
		}
		if(targets.Count > 0){
			UIManager.instance.CreateAttackArrowsForListOfObjects(targets);
		}else{
			UIManager.instance.ClearAttackArrows();
		}
	}

	/// <summary>
	/// Destroys the shared plane, then undoes state by skill type. Charge clears arrows and
	/// deactivates the skill but keeps currentSkill, and keeps the speed bonus while charging.
	/// Teleport, missile rain, vibration and trumble only drop currentSkill. Laser, Rapir and
	/// friendly shield also deactivate it and clear arrows; the last two also zero countDuration
	/// and the StatsControl slot.
	/// </summary>
	public void resetSkill(){
		Destroy(MY_RANGE_PLANE);
		if(currentSkill != null){
			switch(currentSkill.type){
			case SkillsManager.SK_CHARGE_ID:
				UIManager.instance.ClearAttackArrows();
				currentSkill.active = false;
				if(!charging){
					_myMoveComponent.currentIncreaseSpeedValue = 0f;
				}
				break;
			case SkillsManager.SK_TELEPORT_ID:
				currentSkill = null;
				break;
			case SkillsManager.SK_MISSLE_RAIN_ID:
				currentSkill = null;
				break;
			case SkillsManager.SK_VIBRATION_ID:
			case SkillsManager.SK_TRUMBLE_ID:
				currentSkill = null;
				break;
			case SkillsManager.SK_LASER_BEAM_ID:
				currentSkill.active = false;
				currentSkill = null;
				UIManager.instance.ClearAttackArrows();
				break;
			case SkillsManager.SK_RAPIR_ID:
				currentSkill.active = false;
				currentSkill.countDuration = 0;
				currentSkill = null;
				_myStatsControl.currentRapairArmorSkill = null;
				UIManager.instance.ClearAttackArrows();
				break;
			case SkillsManager.SK_SHIELD_FRIENDLY_ID:
				currentSkill.active = false;
				currentSkill.countDuration = 0;
				currentSkill = null;
				_myStatsControl.currentRapairShieldSkill = null;
				UIManager.instance.ClearAttackArrows();
				break;
			}
		}
	}

	public void resetTimeToUpdate(){
		_countTimeToUpdate = 0f;
	}

	/// <summary>
	/// Reach is explosionRange, plus its distance bonus percentage, plus 1.5 for big defenses. For
	/// example, 2 with a 50% bonus against a big defense gives 2 + 1 + 1.5 = 4.5.
	/// </summary>
	public bool checkIfTargetInMeleeRange(Transform target){
		DefensesBehaviour db = target.GetComponent<DefensesBehaviour>();
		float extraRangeIfPrimaryIsBigOne = db != null && Tools.IsTheIdDefenseBig(db.myObjectID.myID) ? 1.5f : 0;
		float meleeBonusAddRange = _myStatsControl.explosionRange*(_currentAddMeleeDamageDistanceValue/100f);
		float distToTarget2 = Tools.GetTileBasedDistance(target.transform.position, transform.position);
		if(distToTarget2 <= _myStatsControl.explosionRange + meleeBonusAddRange + extraRangeIfPrimaryIsBigOne){
			return true;
		}
		return false;
	}

	public bool CheckIfTargetInRangeRange(Transform target){
		float distToTarget2 = Tools.GetTileBasedDistance(target.transform.position, transform.position);
		if(distToTarget2 <= getCurrentEnergyRange()){
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the target is within melee reach, without the big-defense bonus, or within the
	/// current energy range.
	/// </summary>
	public bool checkIfTargetInRange(Transform target){
		float meleeBonusAddRange = _myStatsControl.explosionRange*(_currentAddMeleeDamageDistanceValue/100f);
		float distToTarget2 = Tools.GetTileBasedDistance(target.transform.position, transform.position);
		if(distToTarget2 <= _myStatsControl.explosionRange + meleeBonusAddRange){
			return true;
		}
		float distToTarget = Tools.GetTileBasedDistance(target.transform.position, transform.position);
		if(distToTarget <= getCurrentEnergyRange()){
			return true;
		}
		return false;
	}

	/// <summary>
	/// The distance bonus is a percentage of the base: energyRange 6 with a bonus of 50 gives 6 + 3
	/// = 9.
	/// </summary>
	public float getCurrentEnergyRange(){
		float rangeBonusAddRange = _myStatsControl.energyRange*(currentAddRangeDamageDistanceValue/100f);
		return _myStatsControl.energyRange + rangeBonusAddRange;
	}

	/// <summary>
	/// Every bonus is a percentage of the base energyDPS: add-range always, hungriness only at half
	/// armor or less, canalizer while active, and frenzy. For example, base 10, add 20, armor
	/// 40/100 with hungriness 30, and canalizer 10 gives 10 + 2 + 3 + 1 = 16.
	/// </summary>
	public float getCurrentEnergyDPS(){
		float energyDamages = _myStatsControl.energyDPS + _myStatsControl.energyDPS*(_currentAddRangeDamageDPSValue/100f);
		float armorPercentage = _myStatsControl.getCurrentArmor()/_myStatsControl.armor;
		if(armorPercentage <= 0.5f){
			energyDamages += _myStatsControl.energyDPS*(_currentAddRangeDamageDPSHungrinessValue/100f);
		}
		if(canalizerTitanSkill != null){
			energyDamages += _myStatsControl.energyDPS*(canalizerTitanSkill.value/100f);
		}
		energyDamages += _myStatsControl.energyDPS*(_currentFranzyAddRangeDamageDPSValue/100f);
		return energyDamages;
	}

	/// <summary>
	/// Damage per hit is explosionDPS plus percentage bonuses (add-melee, the range hungriness
	/// value at half armor or less, canalizer), multiplied by meleeCadency reduced by its cadency
	/// bonus. For example, explosionDPS 5 with add 20 gives 6, and with meleeCadency 1 the result
	/// is 6.
	/// </summary>
	public float getCurrentMeleeDPS(){
		float meleeDamage = _myStatsControl.explosionDPS*(_currentAddMeleeDamageDPSValue/100f);
		float armorPercentage = _myStatsControl.getCurrentArmor()/_myStatsControl.armor;
		if(armorPercentage <= 0.5f){
			meleeDamage += _myStatsControl.explosionDPS*(_currentAddRangeDamageDPSHungrinessValue/100f);
		}
		if(canalizerTitanSkill != null){
			meleeDamage += _myStatsControl.explosionDPS*(canalizerTitanSkill.value/100f);
		}
		float currentMeleeDamages = _myStatsControl.explosionDPS + meleeDamage;
		float currentMeleeCadency = _myStatsControl.meleeCadency - _myStatsControl.meleeCadency*(_currentAddMeleeDamageCadencyValue/100f);
		float meleeDPS = currentMeleeDamages*currentMeleeCadency;
		return meleeDPS;
	}

	/// <summary>
	/// Seconds between ranged shots. With no cadency bonus, the result equals cadency times
	/// 100/(100+frenzy): cadency 1 with frenzy 50 gives 1 - (1 - 1/1.5), about 0.667.
	/// </summary>
	public float getCurrentEnergyCadency(){
		float currentCadency = _myStatsControl.cadency - _myStatsControl.cadency*(_currentAddRangeDamageCadencyValue/100f);
		float subRate = _currentFranzyAddRangeDamageDPSValue + 100f;
		currentCadency -= _myStatsControl.cadency - ((1f/(subRate/100f))*_myStatsControl.cadency);
		return currentCadency;
	}
	
	/// <summary>
	/// Missile rain drops nine projectiles on the 3x3 tiles around the stored tile. Grace shot
	/// sends one projectile per defense in range, aimed at its full position. Each projectile
	/// starts from a muzzle picked at random, since Random.Range(0, 2) yields 0 or 1, and deals the
	/// skill value. A grace shot with no defense left in range removes the skill. The unit is
	/// unblocked at the end either way.
	/// </summary>
	public void ShootMissleRain(){
		if(_shootRightDummy == null){
			CheckDummies();
			if(_shootRightDummy == null){
				return;
			}
		}
		float energyDamages = getCurrentEnergyDPS()*(_currentSkillValue.value/100f);

		if(_currentSkillValue.type == SkillsManager.SK_MISSLE_RAIN_ID){
			for(int i = -1; i <= 1; i++){
				for(int j = -1; j <= 1; j++){
					bool dum = Random.Range(0, 2) == 0;
					Vector3 startPosition = dum ? _shootRightDummy.position : _shootLeftDummy.position;
					// Offsets i and j run from -1 to 1. A stored tile of (5, 7) therefore covers x
					// 4 to 6 and z 6 to 8, at ground level.
					Vector3 startV3 = new Vector3((float)_lastMissleRainX + (float)i, 0, (float)_lastMissleRainZ + (float)j);
					ShootParabolicBullet(_parabolicProjectilePrefab, null, startV3, startPosition, _parabolicProjectilePrefab.transform.rotation, startV3, _currentSkillValue.value, 4f, 3f, 0.7f, true, false);
					
				}
			}
		}else if(_currentSkillValue.type == SkillsManager.SK_GRACE_SHOT_ID){
			int xbase = Mathf.RoundToInt(transform.position.x);
			int zbase = Mathf.RoundToInt(transform.position.z);
			List<GameObject> gz = Tools.GetNumberOfDefensesInRange(3, _currentSkillValue.range, xbase, zbase, true, !attacker);
			int count = gz.Count;
			if(count > 0){
				for(int i = 0; i < count; i++){
					GameObject go = gz[i];
					bool dum = Random.Range(0, 2) == 0;
					Vector3 startPosition = dum ? _shootRightDummy.position : _shootLeftDummy.position;
					Vector3 theRealTarget = go.transform.position;
					ShootParabolicBullet(_parabolicProjectilePrefab, null, theRealTarget, startPosition, _parabolicProjectilePrefab.transform.rotation, theRealTarget, _currentSkillValue.value, 4f, 3f, 1f, true, true);
				}
			}else{
				_currentSkillValue.removeThisSkill();
			}
		}
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Deactivates the skill so updateSkills stops calling its init, turns toward and marks the
	/// tile unless x is -1, stores the tile for ShootMissleRain, and blocks the unit for the skill
	/// animation.
	/// </summary>
	public void createMissleRainIntoTile(int x, int z){
		_currentSkillValue.active = false;
		_myMoveComponent.stopMoving();
		if(x != -1){
			_myMoveComponent.setTargetToLookAt(new Vector3(x, 0f, z));
		}
		_lastMissleRainX = x;
		_lastMissleRainZ = z;
		if(x != -1){
			ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, new Vector3(x, 0.05f, z),
			                               EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
		}
		_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_SKILL_ANIM_ID);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
	}

	/// <summary>
	/// Damage is delayed by 0.7 seconds inside unblockVib, and the unit stays blocked until then.
	/// </summary>
	public void startVibration(int x, int z){
		_currentSkillValue.active = false;
		_myMoveComponent.stopMoving();
		_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_SKILL_ANIM_ID);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
		IEnumerator myReference = unblockVib(x, z);
		StartCoroutine(myReference);
	}

	/// <summary>
	/// Damage is immediate: every enemy in the cone from this unit toward the tile, out to skill
	/// range, receives performDamageFromTrumble. Attackers also make mines in the cone explode. The
	/// cone visual lasts for the skill duration, and the unit is unblocked after 0.8 seconds.
	/// </summary>
	public void startTrumble(int x, int z){
		_currentSkillValue.active = false;
		_myMoveComponent.stopMoving();
		Vector3 target = new Vector3(x, 0.05f, z);
		ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, target,
		                               EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
		_myMoveComponent.setTargetToLookAt(new Vector3(x, 0f, z));
		GameObject cone = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillCone, transform.position + Vector3.up*0.05f, EffectsManager.instance.skillCone.transform.rotation);
		cone.transform.LookAt(target);
		cone.transform.localScale = Vector3.one*_currentSkillValue.range;
		RangePlaneDisapear rpd = cone.AddComponent<RangePlaneDisapear>();
		rpd.cone = true;
		rpd.delay = _currentSkillValue.duration;
		List<BattleObject> objs = Tools.GetDefensesInCone(attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID, cone.transform.position, cone.transform.forward, 25, _currentSkillValue.range);
		foreach(BattleObject theBO in objs){
			theBO.statsControl.performDamageFromTrumble(_currentSkillValue);
		}
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SKILL_ANIM_ID);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
		StartCoroutine(unblock(0.8f));
		
		if(attacker){
			List<GameObject> mines = Tools.GetDefensesInCone(ObjectCreationManager.ALL_MINES, cone.transform.position, cone.transform.forward, 25, _currentSkillValue.range);
			foreach(GameObject go in mines){
				go.SendMessage("explode");
			}
		}
	}

	public void playProtectionAnim(){
		_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_PROTECTION_ANIM_ID);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
		StartCoroutine(unblock(0.5f));
	}

	/// <summary>
	/// Calls finishAction without clearing the block; used so the lifeform cast finishes its action
	/// while the unit stays blocked.
	/// </summary>
	IEnumerator unblockForNextAction(float delay){
		yield return new WaitForSeconds(delay);
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Clears the block after the delay and finishes the action. With playIdle, the tank idle
	/// animation plays only if the lifeform slot is empty by then.
	/// </summary>
	IEnumerator unblock(float delay, bool playIdle = false){
		yield return new WaitForSeconds(delay);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		if(playIdle && lifeformTitanSkill == null && _myTankAnimationControl != null){
			_myTankAnimationControl.playIdle();
		}
		_myObjectID.finishAction();
	}

	/// <summary>
	/// After 0.7 seconds, marks the tile, shows the cone and vibration effect, and deals the skill
	/// value to every enemy in the cone before unblocking.
	/// </summary>
	IEnumerator unblockVib(int x, int z){
		yield return new WaitForSeconds(0.7f);
		Vector3 target = new Vector3(x, 0.05f, z);
		ObjectsInstantiator.LoadObject(EffectsManager.instance.missileRainPlanePrefab, target,
		                               EffectsManager.instance.missileRainPlanePrefab.transform.rotation);
		_myMoveComponent.setTargetToLookAt(new Vector3(x, 0f, z));
		GameObject cone = ObjectsInstantiator.LoadObject(EffectsManager.instance.skillCone, transform.position + Vector3.up*0.05f, EffectsManager.instance.skillCone.transform.rotation);
		cone.transform.LookAt(target);
		cone.transform.localScale = Vector3.one*_currentSkillValue.range;
		RangePlaneDisapear rpd = cone.AddComponent<RangePlaneDisapear>();
		rpd.cone = true;
		GameObject fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.vibrationFX, transform.position + Vector3.up*0.5f, EffectsManager.instance.vibrationFX.transform.rotation);
		fx.transform.LookAt(new Vector3(x, 0.5f, z));
		List<BattleObject> objs = Tools.GetDefensesInCone(attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID, cone.transform.position, cone.transform.forward, 25, _currentSkillValue.range);
		foreach(BattleObject o in objs){
			o.statsControl.PerformDamage(_currentSkillValue.value, false, gameObject, false, false, true);
		}
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Grid occupancy moves at once: the old tiles are cleaned and the new tile registered. The
	/// transform follows 0.25 seconds later, and the unit unblocks after another 0.25.
	/// </summary>
	public void teleportHere(int x, int z){
		_myMoveComponent.stopMoving();
		ObjectsInstantiator.LoadObject(EffectsManager.instance.teleportFX, transform.position,
		                               EffectsManager.instance.teleportFX.transform.rotation);
		_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_LIGHT_SKILL_ANIM_ID, 2f);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
		int xbase = Mathf.RoundToInt(transform.position.x);
		int zbase = Mathf.RoundToInt(transform.position.z);
		_myMoveComponent.cleanAdjustedTiles(xbase, zbase);
		GridControl.instance.registerMeOnGrid(_myObjectID.myID, gameObject, x, z, false, _myStatsControl);
		StartCoroutine("step02ForTeleport", new int[2]{x, z});
	}

	IEnumerator step02ForTeleport(int[] tile){
		yield return new WaitForSeconds(0.25f);
		transform.position = new Vector3(tile[0], 0, tile[1]);
		ObjectsInstantiator.LoadObject(EffectsManager.instance.teleportFX, transform.position,
		                               EffectsManager.instance.teleportFX.transform.rotation);
		StartCoroutine("step03ForTeleport");
	}

	IEnumerator step03ForTeleport(){
		yield return new WaitForSeconds(0.25f);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Blocks the unit during the repair animation and releases it after 0.7 seconds.
	/// </summary>
	public void playRapairAnim(){
		_myMoveComponent.stopMoving(true);
		_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_RAPAIR_ANIM_ID);
		_myObjectID.blocked = true;
		_myAnimationBaseControl.blockAnims();
		StartCoroutine("waitToUnblockAnimationsForRapair");
	}

	IEnumerator waitToUnblockAnimationsForRapair(){
		yield return new WaitForSeconds(0.7f);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	/// <summary>
	/// Holds the skill between playEMPChargeAnim and ShootEMPCharge.
	/// </summary>
	Skill _lastEMPSkill = null;

	public void playEMPChargeAnim(Skill empSkill){
		GameObject fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.empChargeEffect, new Vector3(transform.position.x, 0.417f, transform.position.z),
		                                               EffectsManager.instance.empChargeEffect.transform.rotation);
		fx.transform.parent = transform;
		_lastEMPSkill = empSkill;
		_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_EMP_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
	}

	/// <summary>
	/// Shows the EMP range, applies the skill to defenses in range through the pilot component, and
	/// unblocks.
	/// </summary>
	public void ShootEMPCharge(){
		 showRangeForSkill(_lastEMPSkill);
		_myTitanPilotComponent.addSkillToAllDefensesInRange(_lastEMPSkill);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}
	
	Skill _lastImmunitySkill = null;

	public void playGodModeAnim(Skill skill){
		GameObject fx = ObjectsInstantiator.LoadObject(EffectsManager.instance.godModeFX, new Vector3(transform.position.x, 0.05f, transform.position.z),
		                                               EffectsManager.instance.godModeFX.transform.rotation);
		fx.transform.parent = transform;
		_lastImmunitySkill = skill;
		_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_IMMUNITY_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
	}

	/// <summary>
	/// Adding the skill to currentSkills lets updateSkills set immunity on the next frame and clear
	/// it through the finish callback.
	/// </summary>
	public void ShootGodModeCharge(){
		if(!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(_lastImmunitySkill)){
			UIManager.instance.CreateIconToThisTitan(gameObject, _lastImmunitySkill);
		}
		currentSkills.Add(_lastImmunitySkill);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	public void playRevealAnim(){
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_REVEAL_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(unblock(0.5f));
	}

	public void playTauntAnim(Skill skill){
		if(!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill)){
			UIManager.instance.CreateIconToThisTitan(gameObject, skill);
		}
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_TAUNT_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(unblock(0.5f));
	}

	/// <summary>
	/// The full block lasts for the skill duration and ends with the idle animation, but
	/// finishAction already runs after 0.6 seconds.
	/// </summary>
	public void playLifeFormAnimation(Skill skill){
		if(!_myTitanPilotComponent.panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill)){
			UIManager.instance.CreateIconToThisTitan(gameObject, skill);
		}
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_CLONE_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(unblock(skill.duration, true));
		StartCoroutine(unblockForNextAction(0.6f));
	}

	public void PlaySacrifizeAnimationAndBoom(Skill skill){
		_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SACRIFIZE_ANIM_ID);
		_myAnimationBaseControl.blockAnims();
		_myObjectID.blocked = true;
		StartCoroutine(BoomSacrifize(skill));
	}

	/// <summary>
	/// After 1 second, deals the skill value to every enemy within skill range, then applies
	/// 9999999 damage to its own StatsControl.
	/// </summary>
	IEnumerator BoomSacrifize(Skill skill){
		yield return new WaitForSeconds(1);
		List<BattleObject> objs = Tools.GetDefensesInRange(attacker ? ObjectCreationManager.ALL_DEFENSES : ObjectCreationManager.ALL_TITANS_ON_GRID, transform.position, skill.range);
		foreach(BattleObject o in objs){
			o.statsControl.PerformDamage(skill.value, false, gameObject, false, false, true);
		}
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.blocked = false;
		_myStatsControl.PerformDamage(9999999f, true, gameObject, false, false, true);
	}

	/// <summary>
	/// A temporary plane that is not shared and not parented, so it stays where it was shown. Scale
	/// is range times 0.21.
	/// </summary>
	public void showRangeForSkill(Skill skill){
		GameObject plane = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.rangePlanePrefab, 
		                                                  new Vector3(transform.position.x, 0.05f, transform.position.z), 
			                                              UIAndCreationControl.instance.rangePlanePrefab.transform.rotation);
		plane.transform.localScale = new Vector3(skill.range*0.21f, 1f, skill.range*0.21f);
		plane.AddComponent<RangePlaneDisapear>();
	}

	public bool canShootNow(){
		if(_waitBeforeNextAttack > 0f){
			return false;
		}
		return true;
	}

	/// <summary>
	/// The cooldown starts from the raw cadency before the target check, so an empty target list
	/// still costs a cooldown. Mortars fire one shell at the first target through shootRightRanged.
	/// Other units lob one projectile per target at its mesh child, each dealing energy DPS times
	/// cadency.
	/// </summary>
	public void attackParabolicProjectile(List<Transform> targets){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		if(_waitBeforeNextAttack > 0f){
			return;
		}
		_waitBeforeNextAttack = _myStatsControl.cadency;
		if(targets == null || targets.Count == 0){
			return;
		}

		if(_shootRightDummy == null){
			CheckDummies();
			if(_shootRightDummy == null){
				return;
			}
		}

		switch(_myObjectID.myID){
		case ObjectID.MORTAR_ID:
			_lastTarget = targets[0];
			shootRightRanged();
			return;
		}

		if(_myMoveComponent){
			_myMoveComponent.setTargetToLookAt(targets[0].position);
		}
		SoundManager.instance.playSound(Sounds.SID_LAUNCHER_SHOT);
		for(int i = 0, count = targets.Count; i < count; i++){
			var target = targets[i];
			Transform trans = target.Find("mesh");
			float currentEnergyDamages = getCurrentEnergyDPS()*getCurrentEnergyCadency();
			ShootParabolicBullet(_parabolicProjectilePrefab, trans, Vector3.zero, _shootRightDummy.position, _shootRightDummy.transform.rotation, target.position, currentEnergyDamages, 2f, 4f);
		}
	}

	/// <summary>
	/// Fires from the right muzzle at _lastTarget, with damage per shot equal to DPS times cadency;
	/// for example 16 times 0.5 gives 8. Mortar types lob a parabolic shell and return. The other
	/// listed types play their sound and muzzle flash and flip the hand flag, and all non-mortar
	/// units then fire a straight bullet.
	/// </summary>
	public void shootRightRanged(){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		
		if(_shootRightDummy == null){
			CheckDummies();
			if(_shootRightDummy == null){
				return;
			}
		}

		if(_lastTarget == null){
			return;
		}

		Transform trans = _lastTarget.Find("mesh");
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		float currentEnergyDamages = getCurrentEnergyDPS()*getCurrentEnergyCadency();
		switch(_myObjectID.myID){
		case ObjectID.ARROW_TOWER_ID:
		case ObjectID.BIG_SUPPORT_TOWER_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_DOUBLE_SHOT01, Sounds.SID_DOUBLE_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
			break;
		case ObjectID.MORTAR_ID:
		case ObjectID.BIG_MORTAR_ID:
			SoundManager.instance.playSound(Sounds.SID_CANNON_SHOT);
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
			ShootParabolicBullet(_parabolicProjectilePrefab, trans, Vector3.zero, _shootRightDummy.position, _shootRightDummy.transform.rotation, _lastTarget.position, currentEnergyDamages, 2f, 4f);
			return;
		case ObjectID.TANK_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_TANK_SHOT01, Sounds.SID_TITAN_TANK_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
			break;
		case ObjectID.RANGED_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_RANGED_SHOT01, Sounds.SID_TITAN_RANGED_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
			break;
		case ObjectID.SUPPORT_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_SUPPORT_SHOT01, Sounds.SID_TITAN_SUPPORT_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootRightDummy.position, _shootRightDummy.rotation, 10);
			break;
		}
		ShootCannonBullet(_bulletPrefab, trans, _shootRightDummy.position, _shootRightDummy.rotation, currentEnergyDamages);
	}

	/// <summary>
	/// Mirror of shootRightRanged for the left muzzle, without the mortar branch.
	/// </summary>
	public void shootLeftRanged(){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		
		if(_shootLeftDummy == null){
			CheckDummies();
			if(_shootLeftDummy == null){
				return;
			}
		}
		
		if(_lastTarget == null){
			return;
		}
		
		Transform trans = _lastTarget.Find("mesh");
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		float currentEnergyDamages = getCurrentEnergyDPS()*getCurrentEnergyCadency();
		switch(_myObjectID.myID){
		case ObjectID.ARROW_TOWER_ID:
		case ObjectID.BIG_SUPPORT_TOWER_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_DOUBLE_SHOT01, Sounds.SID_DOUBLE_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
			break;
		case ObjectID.TANK_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_TANK_SHOT01, Sounds.SID_TITAN_TANK_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
			break;
		case ObjectID.RANGED_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_RANGED_SHOT01, Sounds.SID_TITAN_RANGED_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.rifleMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
			break;
		case ObjectID.SUPPORT_ID:
			SoundManager.instance.playSound(new Sounds[2]{Sounds.SID_TITAN_SUPPORT_SHOT01, Sounds.SID_TITAN_SUPPORT_SHOT02});
			_shootsWithRightHand = !_shootsWithRightHand;
			PrefabsToGameObjectsPool.Load(EffectsManager.instance.energyMuzzleFlash, _shootLeftDummy.position, _shootLeftDummy.rotation, 10);
			break;
		}
		ShootCannonBullet(_bulletPrefab, trans, _shootLeftDummy.position, _shootLeftDummy.rotation, currentEnergyDamages);
	}
	
	/// <summary>
	/// The arc passes through a midpoint at height maxHeight above the halfway point; flight time
	/// is arc length divided by timeDistanceRate, times timeMultiplier. From (0,1,0) to (6,0,8)
	/// with height 2, that is about 5.10 + 5.39 = 10.49, which over rate 4 gives about 2.62
	/// seconds. A null from the pool skips the shot.
	/// </summary>
	private void ShootParabolicBullet(GameObject projectilePrefab, Transform realTargetT, Vector3 realTargetV3, Vector3 startPosition, 
	                                  Quaternion startRotation,Vector3 lastTargetPosition, float damageAccordingToCadency, 
	                                  float maxHeight, 
	                                  float timeDistanceRate,
	                                  float timeMultiplier = 1f,
	                                  bool pAttacker = false, bool useFullLastTargetPosition = false){
		GameObject bullet = PrefabsToGameObjectsPool.Load(projectilePrefab, startPosition, startRotation, 10);
		if (bullet == null) {
			return;
		}
		if(realTargetT != null){
			bullet.transform.LookAt(realTargetT);
		}else{
			bullet.transform.LookAt(realTargetV3);
		}
		Vector3 initialPosition = startPosition;
		Vector3 middlePosition = new Vector3((startPosition.x+lastTargetPosition.x)*0.5f, maxHeight, (startPosition.z+lastTargetPosition.z)*0.5f);
		// The target height is flattened to 0 unless useFullLastTargetPosition is set.
		Vector3 finalPosition = !useFullLastTargetPosition ? new Vector3(lastTargetPosition.x, 0, lastTargetPosition.z) : lastTargetPosition;
		float distance = Vector3.Distance(initialPosition, middlePosition) + Vector3.Distance(middlePosition, finalPosition);
		var ppc = bullet.GetComponent<ParabolicProjectileComponent>();
		ppc.damage = damageAccordingToCadency;
		ppc.shootingObject = gameObject;
		ppc.attacker = pAttacker;
		ppc.Init(distance/timeDistanceRate*timeMultiplier, initialPosition, middlePosition, finalPosition);
	}

	/// <summary>
	/// Aims at realTarget, but takes the StatsControl to damage and the flight distance from
	/// _lastTarget. Flight time is 0.05 seconds per unit of distance, so 10 units gives 0.5
	/// seconds.
	/// </summary>
	private void ShootCannonBullet(GameObject bulletPrefab, Transform realTarget, Vector3 position, Quaternion rotation, float damageAccordingToCadency){
		GameObject bullet = PrefabsToGameObjectsPool.Load(bulletPrefab, position, rotation, 10);
		if (bullet == null) {
			return;
		}
		bullet.transform.LookAt(realTarget);
		var bc = bullet.GetComponent<BulletComponent>();
		bc.rangeAttack = true;
		bc.rangeIsEnergyShoot = _rangeIsEnergyShoot;
		bc.damage = damageAccordingToCadency;
		bc.targetStatsControl = _lastTarget.GetComponent<StatsControl>();
		bc.myAttackingObject = _go;
		float distanceFromCurrentPosToTarget = Vector3.Distance(_lastTarget.position, _transform.position);
		float timeToReachTarget = distanceFromCurrentPosToTarget*0.05f;
		bc.Init(timeToReachTarget, realTarget.position);
	}

	public bool checkIfAttacking(){
		return _lastTarget != null;
	}

	public void resetWaitToAttack(){
		_waitBeforeNextAttack = 0f;
	}

	/// <summary>
	/// Sets range mode and facing even during cooldown; only once the cooldown has passed does it
	/// store _lastTarget and restart the cooldown. TANK, RANGED, SUPPORT and the two-muzzle towers
	/// only play a shot animation, and the bullet comes from shootRightRanged or shootLeftRanged.
	/// Every other unit fires a bullet at once from the right muzzle, or from the renderer's centre
	/// when that muzzle is missing.
	/// </summary>
	public void attackRange(Transform target){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		if(_myMoveComponent != null && _myMoveComponent.moving){
			return;
		}
		if(target == null){
			return;
		}
		BattleComponent targetBattleComponent = target.GetComponent<BattleComponent>();
		if(targetBattleComponent == null || targetBattleComponent.invisible){
			return;
		}
		attackingRange = true;
		attackingMelee = false;
		_myMoveComponent.setTargetToLookAt(target.position);
		// Clearing the melee primary moves the unit into ranged mode.
		primeryMeeleTransformIfInMeeleRange = null;
		if(_waitBeforeNextAttack > 0f){
			return;
		}
		_lastTarget = target;
		_waitBeforeNextAttack = getCurrentEnergyCadency();
		switch(_myObjectID.myID){
		case ObjectID.TANK_ID:
			if(attackWithLeftRange && attackWithRightRange){
				if(_shootsWithRightHand){
					_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SHOT_ANIM_RIGHT);
				}else{
					_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SHOT_ANIM_LEFT);
				}
			}else if(attackWithLeftRange){
				_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SHOT_ANIM_LEFT);
			}else if(attackWithRightRange){
				_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_SHOT_ANIM_RIGHT);
			}else{
				return;
			}
			return;
		case ObjectID.RANGED_ID:
			// RANGED animation speed grows with frenzy as 1 + 1 - 100/(100+frenzy), so frenzy 50
			// plays at about 1.33.
			float rangeBonusAddCadency = (_currentFranzyAddRangeDamageDPSValue + 100f);
			float attackSpeed = 1f;
			attackSpeed += attackSpeed - ((1f/(rangeBonusAddCadency/100f))*attackSpeed);
			if(attackWithLeftRange && attackWithRightRange){
				if(_shootsWithRightHand){
					_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_RIGHT_SHOT_ANIM, attackSpeed);
				}else{
					_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_LEFT_SHOT_ANIM, attackSpeed);
				}
			}else if(attackWithLeftRange){
				_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_LEFT_SHOT_ANIM, attackSpeed);
			}else if(attackWithRightRange){
				_myRangedAnimationControl.playAnimation(TitanRangedAnimationControl.FIGHT_RIGHT_SHOT_ANIM, attackSpeed);
			}else{
				return;
			}
			return;
		case ObjectID.SUPPORT_ID:
			if(attackWithLeftRange && attackWithRightRange){
				if(_shootsWithRightHand){
					_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_SHOT_ANIM_RIGHT);
				}else{
					_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_SHOT_ANIM_LEFT);
				}
			}else if(attackWithLeftRange){
				_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_SHOT_ANIM_LEFT);
			}else if(attackWithRightRange){
				_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_SHOT_ANIM_RIGHT);
			}else{
				return;
			}
			return;
		case ObjectID.ARROW_TOWER_ID:
		case ObjectID.BIG_SUPPORT_TOWER_ID:
			if(_shootsWithRightHand){
				_myDefensesAnimationControl.playAnimation(DefensesAnimationControl.TOWER_ATTACK_RIGHT_ANIM);
			}else{
				_myDefensesAnimationControl.playAnimation(DefensesAnimationControl.TOWER_ATTACK_LEFT_ANIM);
			}
			return;
		}
		float currentEnergyDamages = getCurrentEnergyDPS()*getCurrentEnergyCadency();
		Transform trans = target.Find("mesh");
		ShootCannonBullet(_bulletPrefab, trans, _shootRightDummy != null ? _shootRightDummy.position : _myRenderer.bounds.center, _bulletPrefab.transform.rotation, currentEnergyDamages);
	}

	/// <summary>
	/// Ends a charge. A missing target or skill falls back to reallyLastTargetForCharge; without
	/// that, the charge is abandoned and the unit freed. Otherwise it flashes the shield for 0.3
	/// seconds, deals the skill's flat value, starts the skill's cooldown through the pilot
	/// component and shakes the camera.
	/// </summary>
	public void finishChargeSkill(){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}

		if(_lastTarget == null || currentSkill == null){
			if(reallyLastTargetForCharge == null){
				charging = false;
				resetSkill();
				currentSkill = null;
				_myObjectID.blocked = false;
				_myAnimationBaseControl.unBlockAnims();
				_myObjectID.finishAction();
				return;
			}
			_lastTarget = reallyLastTargetForCharge;
		}
		_myChargeFinishShield.SetActive(true);
		StartCoroutine("turnOffShieldFX");
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		if(MY_RANGE_PLANE != null){
			Destroy(MY_RANGE_PLANE);
		}
		_lastTarget.GetComponent<StatsControl>().PerformDamage(_currentSkillValue.value, false, gameObject, false, false, true);
		charging = false;
		_myTitanPilotComponent.AddToCoolingDown(currentSkill);
		resetSkill();
		currentSkill = null;
		CameraControl.instance.Shake(0.006f, 0.06f);
		_myObjectID.blocked = false;
		_myAnimationBaseControl.unBlockAnims();
		_myObjectID.finishAction();
	}

	IEnumerator turnOffShieldFX(){
		yield return new WaitForSeconds(0.3f);
		_myChargeFinishShield.SetActive(false);
	}

	/// <summary>
	/// Applies one melee hit of getCurrentMeleeDPS to _lastTarget, flips the hand for the next
	/// swing and restarts the melee cooldown.
	/// </summary>
	public void attackMeleeFromAnimation(){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		if(_lastTarget == null){
			return;
		}
		_shootsWithRightHand = !_shootsWithRightHand;
		_myMoveComponent.setTargetToLookAt(_lastTarget.position);
		_waitBeforeNextAttack = _myStatsControl.meleeCadency;

		ObjectsInstantiator.LoadObject(EffectsManager.instance.meleeHit, _lastTarget.position + Vector3.up*0.5f, 
		                               EffectsManager.instance.meleeHit.transform.rotation);
		_lastTarget.GetComponent<StatsControl>().PerformDamage(getCurrentMeleeDPS(), false, gameObject, false, false, true);
	}

	/// <summary>
	/// Like attackRange, it sets melee mode, _lastTarget and facing even during cooldown. TANK and
	/// SUPPORT play a hand animation. Every other ID, the RANGED titan and defenses included, deals
	/// damage immediately.
	/// </summary>
	public void attackMelee(Transform target){
		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		if(_myMoveComponent != null && _myMoveComponent.moving){
			return;
		}
		if(target == null){
			return;
		}
		BattleComponent targetBattleComponent = target.GetComponent<BattleComponent>();
		if(targetBattleComponent == null || targetBattleComponent.invisible){
			return;
		}
		attackingMelee = true;
		attackingRange = false;
		_lastTarget = target;
		_myMoveComponent.setTargetToLookAt(target.position);
		if(_waitBeforeNextAttack > 0f){
			return;
		}
		_waitBeforeNextAttack = _myStatsControl.meleeCadency;
		switch(_myObjectID.myID){
		case ObjectID.TANK_ID:
			if(attackWithLeftMelee && attackWithRightMelee){
				if(_shootsWithRightHand){
					SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
					_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_MELEE_ANIM_RIGHT);
				}else{
					SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
					_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_MELEE_ANIM_LEFT);
				}
			}else if(attackWithLeftMelee){
				SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
				_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_MELEE_ANIM_LEFT);
			}else if(attackWithRightMelee){
				SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_FIGHT);
				_myTankAnimationControl.playAnimation(TitanTankAnimationControl.FIGHT_MELEE_ANIM_RIGHT);
			}else{
				return;
			}
			return;
		case ObjectID.SUPPORT_ID:
			if(attackWithLeftMelee && attackWithRightMelee){
				if(_shootsWithRightHand){
					SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
					_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_MELEE_ANIM_RIGHT);
				}else{
					SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
					_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_MELEE_ANIM_LEFT);
				}
			}else if(attackWithLeftMelee){
				SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
				_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_MELEE_ANIM_LEFT);
			}else if(attackWithRightMelee){
				SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FIGHT);
				_mySupportAnimationControl.playAnimation(TitanSupportAnimationControl.FIGHT_MELEE_ANIM_RIGHT);
			}else{
				return;
			}
			return;
		default:
			target.GetComponent<StatsControl>().PerformDamage(getCurrentMeleeDPS(), false, gameObject, false, false, true);
			break;
		}
	}
}
