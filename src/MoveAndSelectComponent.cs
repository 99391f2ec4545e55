/*
 * Drives tile-by-tile movement, facing and click selection for units on a grid. A move starts in
 * initMove, which asks AStar for a path, reserves the next tile through GridControl and hands a
 * one-tile hop to LinearMovementComponent. Update advances that hop each frame, and when it ends
 * finishedMove searches again from the reached tile and starts the next hop, so the route is
 * recomputed at every tile. stopMoving ends a route by registering the unit on its rounded tile,
 * or, for a move started with goBeyondDoor, sends it on a last straight walk past the door object.
 * LateUpdate eases the body or turret toward _lookAtTarget and every 0.4 seconds checks modular
 * areas and retries a blocked route; OnMouseUp selects attacker titans through the shared static
 * SELECTED_OBJECT or turns a click into an attack order for the selected unit.
 */
using UnityEngine;

public class MoveAndSelectComponent : MonoBehaviour
{
	/// <summary>
	/// Percentage added to movementSpeed when a hop's speed is computed; initMove sets it to the
	/// charge value while charging and to zero for a tank that is not charging, e.g. 50 makes the
	/// speed 1.5 times movementSpeed.
	/// </summary>
	public float currentIncreaseSpeedValue = 0f;

	public UITitanButton myTitanButton = null;
	/// <summary>
	/// Set true when a hop starts and false by the normal branch of stopMoving; OnMouseUp reads it
	/// on the selected unit to decide whether it must approach its target.
	/// </summary>
	public bool moving = false;
	/// <summary>
	/// Taken from the "mesh" child in Awake; OnMouseUp disables it on the newly selected titan and
	/// re-enables it on the previously selected one.
	/// </summary>
	public Collider myCollider = null;
	/// <summary>
	/// Optional "Turret" child; when present, LateUpdate turns it instead of the whole object.
	/// </summary>
	private Transform _turret = null;

	/// <summary>
	/// Goal tile of the current route as {x, z}; finishedMove and the retry in LateUpdate search
	/// toward it again on every step.
	/// </summary>
	private int[] _currenttTarget = null;
	/// <summary>
	/// Tile registered as the next hop; {-1, -1}, set in Awake, means nothing is reserved, so
	/// initMove skips unregistering it.
	/// </summary>
	private int[] _currentReservedTile = null;
	/// <summary>
	/// The ommitLastNode flag of the current route, reused by every re-search.
	/// </summary>
	private bool _currentOmmitLastNode = false;
	private bool _currentGoBeyondDoors;
	private GameObject _mySelectionPlane = null;

	/// <summary>
	/// Pending stop request; Update ends the hop when it is set, and finishedMove clears it after
	/// calling stopMoving.
	/// </summary>
	private bool __stop = false;
	private bool _stop
	{ 
		get { return __stop; }
		set { __stop = value; }
	}

	/// <summary>
	/// Smoothed point the body or turret actually faces; LateUpdate moves it 10% of the way toward
	/// _lookAtTarget each frame.
	/// </summary>
	private Vector3 __lookAtPosition;

	private Vector3 _lookAtPosition
	{ 
		get { return __lookAtPosition; }
		set { __lookAtPosition = value; }
	}

	/// <summary>
	/// Holds the single hop in progress; its IsMoving result gates all of Update.
	/// </summary>
	private LinearMovementComponent _linearMovement = new LinearMovementComponent();

	/// <summary>
	/// Point the facing should end on; for a hop it is placed two more tiles past the next tile in
	/// the step direction.
	/// </summary>
	private Vector3 _lookAtTarget;
	private GameObject _go;
	private Transform _transform;
	private StatsControl _statsControl;
	private BattleComponent _battleComponent;
	private DefensesBehaviour _defensesBehaviour;
	private TitanTankAnimationControl _tankAnimationControl;
	private TitanRangedAnimationControl _rangedAnimationControl;
	private TitanSupportAnimationControl _supportAnimationControl;
	private DragControl _dragControl;
	private ParticleSystem _myWalkDust = null;
	private bool _enteredModularArea = false;
	private ObjectID _objectID;
	/// <summary>
	/// Countdown for the 0.4-second periodic checks in LateUpdate.
	/// </summary>
	private float _countTimeToUpdate = 0f;
	/// <summary>
	/// Set when a path exists but its next tile could not be registered; LateUpdate then retries
	/// the search and registration every 0.4 seconds until one succeeds.
	/// </summary>
	private bool _checkForPath = false;
	/// <summary>
	/// Skill request carried along the route; finishedMove checks its range after each confirmed
	/// step and drops it once it executes.
	/// </summary>
	private TaskManager.MoveToRangePositionAndApplySkillToTargetClass _travelingTitanSkillClass;
	/// <summary>
	/// Percentage speed change from the modular area under the unit, stored as the negative of the
	/// area's bonus, so a bonus of 20 gives a factor of 0.8.
	/// </summary>
	private float _currentIncreaseSpeedValueFromModularArea = 0f;
	private bool _skipTheFrame = false;
	/// <summary>
	/// Set by stopMoving for the walk past the door; while set, Update never calls finishedMove,
	/// LateUpdate faces a point past the door and footstep sounds are muted.
	/// </summary>
	private bool _goesBeyondDoor;
	private TitanAIBase _currentTitanAiBase;
	private bool _initMove;
	private bool _willBeRange;

	/// <summary>
	/// Shared by every instance: the unit currently selected by the player.
	/// </summary>
	public static SelectedTitan SELECTED_OBJECT;

	/// <summary>
	/// When set, the next click on an attacker unit while another unit is selected becomes an
	/// attack order instead of a deselection; OnMouseUp clears it when it is used.
	/// </summary>
	public static bool NEXT_ATTACK_FROM_AI_TITAN = false;

	// Use this for initialization
	void Awake ()
	{
		// Caches components once; the "mesh" child must exist with a DragControl, since its
		// collider is read here.
		_go = gameObject;
		_transform = transform;
		_statsControl = GetComponent<StatsControl>();
		_battleComponent = GetComponent<BattleComponent>();
		_defensesBehaviour = GetComponent<DefensesBehaviour>();
		_tankAnimationControl = GetComponent<TitanTankAnimationControl>();
		_rangedAnimationControl = GetComponent<TitanRangedAnimationControl>();
		_supportAnimationControl = GetComponent<TitanSupportAnimationControl>();
		_dragControl = transform.Find ("mesh").GetComponent<DragControl>();
		myCollider = _dragControl.GetComponent<Collider>();
		// Starts with no reserved tile so the first initMove has nothing to release.
		_currentReservedTile = new int[] {-1,-1};
		_objectID = GetComponent<ObjectID> ();
		_turret = transform.Find ("Turret");
	}

	public void Start ()
	{
		// Only the three titan kinds get walk dust, so each of them needs a "Pfb_FX_Dust_Loop"
		// child.
		switch (_objectID.myID) {
		case Constants.TITAN_TANK_ID:
		case Constants.TITAN_RANGED_ID:
		case Constants.TITAN_SUPPORT:
			_myWalkDust = transform.Find ("Pfb_FX_Dust_Loop").GetComponent<ParticleSystem> ();
			break;
		default:
			break;
		}

		// Initial facing is one unit along +z for attacker titans and along -z for defending
		// titans and other objects, measured from the turret when one exists; the player object
		// keeps its own rotation.
		switch (_objectID.myID) {
		case Constants.TITAN_TANK_ID:
		case Constants.TITAN_RANGED_ID:
		case Constants.TITAN_SUPPORT:
			if (_battleComponent.attacker) {
				_lookAtPosition = _lookAtTarget = new Vector3 (transform.position.x, 0f, transform.position.z + 1f);
			} else {
				_lookAtPosition = _lookAtTarget = new Vector3 (transform.position.x, 0f, transform.position.z - 1f);
			}
			break;
		case Constants.PLAYER_ID:
			break;
		default:
			if (_turret != null) {
				if (_objectID.myID == Constants.DEFENSE_AREA_CANNON_ID) {
					_lookAtPosition = _lookAtTarget = new Vector3 (_turret.position.x, 0f, _turret.position.z - 1f);
				} else {
					_lookAtPosition = _lookAtTarget = new Vector3 (_turret.position.x, 0f, _turret.position.z - 1f);
				}
			}
			else
			{
				_lookAtPosition = _lookAtTarget = new Vector3 (transform.position.x, 0f, transform.position.z - 1f);
			}
			break;
		}
	}

	public void setLookAtForTitans ()
	{
		// Sets both the target and the smoothed point so LateUpdate has nothing to ease back from
		// after the snap to +z.
		_lookAtPosition = _lookAtTarget = new Vector3 (transform.position.x, transform.position.y, transform.position.z + 1f);
		_transform.LookAt (_lookAtPosition);
	}

	public void setTargetToLookAt (Vector3 target)
	{
		// The player object is never turned by look targets.
		if (_objectID.myID == Constants.PLAYER_ID) {
			return;
		}

		// The height is dropped because LateUpdate always substitutes the body or turret height
		// before looking.
		_lookAtTarget = new Vector3 (target.x, 0, target.z);
	}

	void Update ()
	{
		// Nothing to do between hops; a set _skipTheFrame is cleared by the first frame that
		// returns here.
		if (!_linearMovement.IsMoving () || _skipTheFrame) {
			_skipTheFrame = false;
			return;
		}

		// A stop request ends the hop where the unit is and plays idle; the check below then lets
		// finishedMove handle the stop.
		if (_stop) {
			_linearMovement.Stop();
			playIdleAnim ();
		}
		else
		{
			_linearMovement.Update(Time.deltaTime, _transform);
		}

		// When the hop is over, finishedMove chooses the next tile; during the walk past the door
		// the unit simply halts at the end.
		if (!_linearMovement.IsMoving() && !_goesBeyondDoor) {
			finishedMove ();
		}
	}

	void LateUpdate ()
	{
		// The player and rebels are not turned here at all.
		if (_objectID.myID == Constants.PLAYER_ID) {
			return;
		}

		if (_objectID.myID == Constants.REBELS_ID) {
			return;
		}

		// Defenses never aim here; while their lights object is active the turret spins at 75
		// degrees per second about its local z axis.
		if (_objectID.myID == Constants.DEFENSE_AREA_CANNON_ID || _objectID.myID == Constants.DEFENSE_LASER_ID || _objectID.myID == Constants.DEFENSE_CANNON_ID) {
			if (_defensesBehaviour != null && _defensesBehaviour.activateLights != null && _defensesBehaviour.activateLights.activeSelf) {
				_turret.Rotate (0,0, 75f * Time.deltaTime);
			}

			return;
		}

		if (_objectID.myID == Constants.PASSIVE_DEFENSE_ID) {
			return;
		}

		// In the defense editor, facing is reset to -z every frame so placed objects keep their
		// default orientation.
		if (GridControl.instance.isDefenseEditor) {
			if(_turret != null)
			{
				_lookAtPosition = _lookAtTarget = new Vector3 (_turret.position.x, 0f, _turret.position.z - 1f);
			}
			else
			{
				_lookAtPosition = _lookAtTarget = new Vector3 (transform.position.x, 0f, transform.position.z - 1f);
			}

			if (_turret != null) {
				// Each frame the look point covers 10% of the remaining distance, e.g. 10 units
				// away it moves 1, then 0.9, then 0.81; using the turret's own height keeps the
				// turn horizontal.
				_lookAtPosition = Vector3.Lerp (new Vector3(_lookAtPosition.x, _turret.position.y, _lookAtPosition.z), new Vector3(_lookAtTarget.x, _turret.position.y, _lookAtTarget.z), 0.1f);
				_turret.LookAt (_lookAtPosition);
			} else {
				_lookAtPosition = Vector3.Lerp (new Vector3(_lookAtPosition.x, transform.position.y, _lookAtPosition.z), new Vector3(_lookAtTarget.x, transform.position.y, _lookAtTarget.z), 0.1f);
				transform.LookAt (_lookAtPosition);
			}

			return;
		}

		// Dead units and units charging an EMP skill keep their current facing.
		if (_statsControl.isDead) {
			return;
		}

		if (_battleComponent.currentEMPChargeSkill != null) {
			return;
		}
		
		if (_turret != null) {
			_lookAtPosition = Vector3.Lerp (new Vector3(_lookAtPosition.x, _turret.position.y, _lookAtPosition.z), new Vector3(_lookAtTarget.x, _turret.position.y, _lookAtTarget.z), 0.1f);
			_turret.LookAt (_lookAtPosition);
		} else {
			if(_goesBeyondDoor)
			{
				// Faces a point three units along +z from the door while walking past it, and
				// skips the periodic checks.
				Vector3 fakeTarget = GridControl.instance.doorObject.transform.position + Vector3.forward * 3;
				_lookAtPosition = Vector3.Lerp (new Vector3(_lookAtPosition.x, transform.position.y, _lookAtPosition.z), new Vector3(fakeTarget.x, transform.position.y, fakeTarget.z), 0.1f);
				transform.LookAt (_lookAtPosition);
				return;
			}

			_lookAtPosition = Vector3.Lerp (new Vector3(_lookAtPosition.x, transform.position.y, _lookAtPosition.z), new Vector3(_lookAtTarget.x, transform.position.y, _lookAtTarget.z), 0.1f);
			transform.LookAt (_lookAtPosition);
		}


		// Facing still eases after the game ends, but no more grid checks or path retries happen.
		if (GlobalVariables.GAME_FINISHED) {
			return;
		}
		_countTimeToUpdate -= Time.deltaTime;
		// The tile under the unit is found by rounding its position, e.g. (3.6, 0, 7.4) gives tile
		// (4, 7).
		if (_countTimeToUpdate <= 0) {
			_countTimeToUpdate = 0.4f;

			int currX = Mathf.RoundToInt(transform.position.x);
			int currZ = Mathf.RoundToInt(transform.position.z);

			switch (_objectID.myID) {
			case Constants.TITAN_TANK_ID:
			case Constants.TITAN_RANGED_ID:
			case Constants.TITAN_SUPPORT:
				checkForModularArea(currX,currZ);
				break;
			default:
				break;
			}

			// The retry only restarts the route when the search begins on the current tile and the
			// next tile passes the same registerMeOnGrid check with true that initMove makes
			// first.
			if(_checkForPath)
			{
				int[][] _path = AStar.search(new int[]{currX,currZ}, 
					_currenttTarget,_currentOmmitLastNode,_objectID.myID,_go,null);
				
				if(_path != null && _path.Length > 0 && 
					_path[0][0] == currX && 
					_path[0][1] == currZ && 
					_path[1] != null)
				{
					if(GridControl.instance.registerMeOnGrid(_objectID.myID, _go,
					    _path[1][0],_path[1][1],true,_statsControl))
					{
						initMove (new int[]{currX,currZ}, 
						          _currenttTarget,_currentOmmitLastNode);
						_checkForPath = false;
					}
					else
					{
						_checkForPath = true;
					}
				}
				else
				{
					_checkForPath = true;
				}
			}
		}
	}

	void checkForModularArea (int x, int z)
	{
		// Tiles outside the grid leave the current speed change untouched.
		if (!Tools.CheckIfTileInRange (x, z)) {
			return;
		}

		// Layer 3 holds modular areas: an empty tile clears the slowdown, a core tile sets it from
		// the area's bonus, and any other ID keeps the previous value.
		switch (GridControl.instance.gridIDs [3, x, z]) {
		case 0:
			_currentIncreaseSpeedValueFromModularArea = 0f;
			_enteredModularArea = false;
			break;
		case Constants.DEFENSE_AREA_MODULAR_CORE_ID:
			_currentIncreaseSpeedValueFromModularArea = -GridControl.instance.gridGameObjects [3, x, z].GetComponent<ModularAreaControl>().bonus;
			_enteredModularArea = true;
			break;
		default:
			break;
		}
	}

	void checkForMines (int x, int z)
	{
		// Layer 2 holds mines; a mine on the tile about to be entered is told to explode through
		// SendMessage, and callers do this only for attackers.
		int currID = GridControl.instance.gridIDs [2, x, z];
		
		if (currID == Constants.ATTACK_AREA_MINE_ID) {
			GridControl.instance.gridGameObjects [2, x, z].SendMessage ("explode");
		}
	}

	private void playIdleAnim ()
	{
		// Only the three titan kinds react: dust emission stops and animation 0 plays at speed 1;
		// any other ID does nothing.
		switch (_objectID.myID) {
		case Constants.TITAN_RANGED_ID:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = false;
			}
			_rangedAnimationControl.playAnimation (0, 1);
			break;
		case Constants.TITAN_SUPPORT:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = false;
			}
			_supportAnimationControl.playAnimation (0, 1);
			break;
		case Constants.TITAN_TANK_ID:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = false;
			}
			_tankAnimationControl.playAnimation (0, 1);
			break;
		}


	}

	private void playMoveAnim (float rSpeed)
	{
		switch (_objectID.myID) {
		case Constants.TITAN_RANGED_ID:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = true;
			}
			// Animation speed is 30 divided by the hop speed, e.g. a speed of 12 gives 2.5.
			_rangedAnimationControl.playAnimation (1, 30/rSpeed);
			break;
		case Constants.TITAN_SUPPORT:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = true;
			}
			_supportAnimationControl.playAnimation (1, 30/rSpeed);
			break;
		case Constants.TITAN_TANK_ID:
			if((bool)_myWalkDust)
			{
				_myWalkDust.enableEmission = true;
			}
			_tankAnimationControl.playAnimation (1, 30/rSpeed);
			break;
		}
	}

	/// <summary>
	/// Starts a route and its first hop. Returns false when the unit is dead, blocked, held by a
	/// lifeform skill, or no path is found; returns true whenever a path exists, even if its first
	/// tile could not be reserved and the route was left to the LateUpdate retry.
	/// </summary>
	public bool initMove (int[] startPosition, int[] endPosition, bool ommitLastNode, int[][] pathGiven = null, 
	                      TaskManager.MoveToRangePositionAndApplySkillToTargetClass c = null, bool goBeyondDoor = false,
	                      TitanAIBase titanAiBase = null)
	{
		_currentGoBeyondDoors = goBeyondDoor;

		if (_statsControl.isDead) {
			return false;
		}

		if (_objectID.blocked) {
			return false;
		}

		if (_battleComponent.lifeformTitanSkill != null) {
			return false;
		}

		_currentGoBeyondDoors = goBeyondDoor;
		_currentTitanAiBase = titanAiBase;		
		_travelingTitanSkillClass = c;

		// A big defense on layer 0 at the goal moves the goal one tile back toward the start on
		// each axis, e.g. start (2, 2) and end (6, 9) give (5, 8); the caller's array is changed
		// in place.
		if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs [0, endPosition [0], endPosition [1]])) {
			int xFactor = 0;
			if (endPosition [0] - startPosition [0] < 0) {
				xFactor = 1;
			} else if (endPosition [0] - startPosition [0] > 0) {
				xFactor = -1;
			} 
			
			int zFactor = 0;
			if (endPosition [1] - startPosition [1] < 0) {
				zFactor = 1;
			} else if (endPosition [1] - startPosition [1] > 0) {
				zFactor = -1;
			}
			endPosition [0] = endPosition [0] + xFactor;
			endPosition [1] = endPosition [1] + zFactor;
		}

		// Route state kept for the re-searches in finishedMove and LateUpdate; any earlier retry
		// or stop request is cleared.
		_currenttTarget = endPosition;
		_currentOmmitLastNode = ommitLastNode;
		_checkForPath = false;
		_stop = false;
		_initMove = true;
		
		int[][] _path = null;
		// A given path is used unchanged and must begin at startPosition like a searched one.
		if (pathGiven == null) {
			_path = AStar.search (startPosition, endPosition, 
			                                               ommitLastNode, _objectID.myID, _go,null);
		} else {
			_path = pathGiven;
		}
		
		// A usable path starts on the start tile and has a second entry, which is the tile of the
		// first hop.
		if (_path != null && 
			_path.Length > 0 && 
			_path [0] [0] == startPosition [0] && 
			_path [0] [1] == startPosition [1] && 
			_path [1] != null)
		{
			if (GridControl.instance.registerMeOnGrid (_objectID.myID, _go,
			                                            _path [1] [0], _path [1] [1], true, _statsControl)) {
				switch (_objectID.myID) {
				case Constants.TITAN_SUPPORT:
					SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_FLY);
					break;
				}
				Vector3 targetPositionForLinearMovement = new Vector3 (_path [1] [0], 0, _path [1] [1]);
				int relativeX = _path [1] [0] - startPosition [0];
				int relativeZ = _path [1] [1] - startPosition [1];
				// The look target lies two tiles past the next tile, e.g. start (3, 3) and next
				// (4, 3) give (6, 3).
				_lookAtTarget = new Vector3 (_path [1] [0] + relativeX * 2, 0, _path [1] [1] + relativeZ * 2);
				bool blockMovingAnimation = false;
				
				if (_battleComponent.attacker) {
					checkForMines(_path [1] [0], _path [1] [1]);
				}
				
				// A charging unit that will be within 1.5 tiles of the goal after this hop, or 2.5
				// for a big defense, plays the transform animation; farther away it plays the
				// charge animation and is blocked, so new initMove calls fail until stopMoving
				// clears the block.
				if (_battleComponent.charging) {
					currentIncreaseSpeedValue = Constants.CHARGE_TANK_INCREASE_SPEED_VALUE;
					float chargeDistance = 1.5f;
					if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs [0, _currenttTarget [0], _currenttTarget [1]])) {
						chargeDistance = 2.5f;
					}
					if (Vector3.Distance (new Vector3 (_path [1] [0], 0, _path [1] [1]), 
					                     new Vector3(_currenttTarget[0],0,_currenttTarget[1])) <= chargeDistance) {
						if (_tankAnimationControl != null) {
							blockMovingAnimation = true;
							_tankAnimationControl.playAnimation (Constants.TRANSFORM_ANIMATION, 1f);
						}
					} else {
						if (_tankAnimationControl != null) {
							blockMovingAnimation = true;
							_tankAnimationControl.playAnimation (Constants.CHARGE_ANIMATION, 1f);
							_objectID.blocked = true;
						}
					}
				}
				else if(_objectID.myID == Constants.TITAN_TANK_ID)
				{
					// A tank that is not charging drops a pending instant skill and moves with no
					// charge bonus.
					if(_battleComponent.currentSkill != null && 
					   _battleComponent.currentSkill.type == TaskManager.INSTANT_SKILL_ID)
					{
						_battleComponent.currentSkill = null;
					}
					currentIncreaseSpeedValue = 0;
				}

				// Example: movementSpeed 10, bonus 50 and modular change -20 give 10 × 1.5 × 0.8 =
				// 12; the factor is then 30 / 12 = 2.5 per unit, so 2.5 for a straight hop and
				// about 3.54 for a diagonal one.
				float targetSpeed = _statsControl.movementSpeed * (1 + currentIncreaseSpeedValue/100);
				targetSpeed *= 1 + (_currentIncreaseSpeedValueFromModularArea / 100);
				float animationSpeedFactor = 30/targetSpeed;
				animationSpeedFactor = animationSpeedFactor * Vector3.Distance (new Vector3 (startPosition [0], 0, startPosition [1]), 
				                                                                new Vector3 (_path [1] [0], 0, _path [1] [1]));
				_linearMovement.Init(animationSpeedFactor, _transform.position, targetPositionForLinearMovement);
				
				//Desregister old
				if (_currentReservedTile [0] != -1) {
					GridControl.instance.unregisterMeFromGrid (_objectID.myID, _currentReservedTile [0], _currentReservedTile [1], _statsControl);
				}
				
				int currX = Mathf.RoundToInt (transform.position.x);
				int currZ = Mathf.RoundToInt (transform.position.z);
				
				cleanAdjustedTiles(currX, currZ);
				
				GridControl.instance.unregisterMeFromGrid (_objectID.myID, startPosition[0], startPosition[1], _statsControl);
				GridControl.instance.registerMeOnGrid (_objectID.myID, _go,
				                                        _path [1] [0], _path [1] [1], false, _statsControl);
				_currentReservedTile[0] = _path[1][0];
				_currentReservedTile[1] = _path[1][1];

				moving = true;

				// Skills are reset only when none of them is waiting for a target.
				bool checkForSkillsAllWaiting = true;
				foreach(Skill s in _battleComponent.currentSkills)
				{
					if(s.waitingForTarget)
					{
						checkForSkillsAllWaiting = false;
						break;
					}
				}

				if(checkForSkillsAllWaiting)
				{
					_battleComponent.resetSkill();
				}

				if (!blockMovingAnimation) {
					playMoveAnim(targetSpeed);
				}
			} else {
				// The path exists but its next tile is taken: the unit stops, its charge is reset,
				// and LateUpdate retries.
				stopMoving (true,true);
				_checkForPath = true;
			}
		} else {
			// No usable path: the route ends where the unit is.
			stopMoving (true);
		}
		if (_path == null) {
			return false;
		}

		return true;
	}

	public void cleanAdjustedTiles (int x, int z)
	{
		// Unregisters this unit from each in-range tile of the 3x3 block centered on (x, z),
		// removing registrations left by a hop between tiles.
		for (int i=-1; i<=1; i++) {
			for (int j=-1; j<=1; j++) {
				if (Tools.CheckIfTileInRange (x + i, z + j)) {
					GridControl.instance.unregisterMeFromGrid (_objectID.myID, x + i, z + j, _statsControl);
				}
			}
		}
	}

	public void cleanAdjustedTiles ()
	{
		// Same as the overload above, centered on the rounded current position.
		int x = Mathf.RoundToInt (transform.position.x);
		int z = Mathf.RoundToInt (transform.position.z);
		
		for (int i=-1; i<=1; i++) {
			for (int j=-1; j<=1; j++) {
				if (Tools.CheckIfTileInRange (x + i, z + j)) {
					GridControl.instance.unregisterMeFromGrid (_objectID.myID, x + i, z + j, _statsControl);
				}
			}
		}
	}

	private void finishedMove ()
	{
		// Runs when a hop ends; the reached tile is the rounded position.
		int x = Mathf.RoundToInt (transform.position.x);
		int z = Mathf.RoundToInt (transform.position.z);

		// A MOVE_TO_TILE action whose target is the reached tile is completed here.
		if (_objectID.currentAction != null && 
		    _objectID.currentAction.type == TaskManager.TitanActionType.MOVE_TO_TILE && 
		    _objectID.currentAction.targetTile [0] == x && 
		    _objectID.currentAction.targetTile [1] == z) {
			_objectID.finishAction ();
		}
		
		if (!_stop) {
			// The route is searched again from the reached tile, so grid changes since the last
			// hop are taken into account.
			int[][] _path = AStar.search (new int[]{x,z}, 
			                                                   _currenttTarget,_currentOmmitLastNode,_objectID.myID,_go,null);
			if (_path != null && _path.Length > 1 && 
			    _path [1] != null && 
			    _path [0] [0] == x && 
			    _path [0] [1] == z) {
				if (GridControl.instance.registerMeOnGrid (_objectID.myID, _go,
				                                            _path [1] [0], _path [1] [1], true, _statsControl)) {
					if(_travelingTitanSkillClass != null)
					{
						// The skill's range is checked after the next tile is confirmed free and
						// before that hop starts.
						if(TaskManager.instance.checkIfInSkillRangeAndExecuteSkill(_travelingTitanSkillClass))
						{
							_travelingTitanSkillClass = null;
						}
					}

					Vector3 targetPositionForLinearMovement = new Vector3 (_path [1] [0], 0, _path [1] [1]);
					int relativeX = _path [1] [0] - x;
					int relativeZ = _path [1] [1] - z;
					_lookAtTarget = new Vector3 (_path [1] [0] + relativeX * 2, 0, _path [1] [1] + relativeZ * 2);
					
					if (_battleComponent.attacker) {
						checkForMines(_path [1] [0], _path [1] [1]);
					}

					float chargeDistance = 1.5f;
					if (Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs [0, _currenttTarget [0], _currenttTarget [1]])) {
						chargeDistance = 2.5f;
					}

					// Both branches start the same hop; they differ only for a charging unit,
					// which plays the transform animation near the goal and otherwise the charge
					// animation and becomes blocked.
					if (Vector3.Distance (new Vector3 (_path [1] [0], 0, _path [1] [1]), 
					                     new Vector3(_currenttTarget[0],0,_currenttTarget[1])) <= chargeDistance) {
						_checkForPath = false;
						float targetSpeed = _statsControl.movementSpeed * (1 + currentIncreaseSpeedValue/100);
						targetSpeed *= 1 + (_currentIncreaseSpeedValueFromModularArea / 100);
						float animationSpeedFactor = 30/targetSpeed;
						animationSpeedFactor = animationSpeedFactor * Vector3.Distance (new Vector3 (x, 0, z), 
						                                                                new Vector3 (_path [1] [0], 0, _path [1] [1]));
						_linearMovement.Init(animationSpeedFactor, _transform.position, targetPositionForLinearMovement);

						moving = true;

						bool blockMovingAnimation = false;
						if (_battleComponent.charging) {
							if (_tankAnimationControl != null) {
								blockMovingAnimation = true;
								_tankAnimationControl.playAnimation (Constants.TRANSFORM_ANIMATION, 1f);
							}
						}
						
						if (!blockMovingAnimation) {
							playMoveAnim(targetSpeed);
						}
					} else {
						//Keep moving
						float targetSpeed = _statsControl.movementSpeed * (1 + currentIncreaseSpeedValue/100);
						targetSpeed *= 1 + (_currentIncreaseSpeedValueFromModularArea / 100);
						float animationSpeedFactor = 30/targetSpeed;
						animationSpeedFactor = animationSpeedFactor * Vector3.Distance (new Vector3 (x, 0, z), 
						                                                                new Vector3 (_path [1] [0], 0, _path [1] [1]));
						_linearMovement.Init(animationSpeedFactor, _transform.position, targetPositionForLinearMovement);
						
						moving = true;
						
						bool blockMovingAnimation = false;
						if (_battleComponent.charging) {
							if (_tankAnimationControl != null) {
								blockMovingAnimation = true;
								_tankAnimationControl.playAnimation (Constants.CHARGE_ANIMATION, 1f);
								_objectID.blocked = true;
							}
						}
						
						if (!blockMovingAnimation) {
							playMoveAnim(targetSpeed);
						}
					}
					
					// The reservation is made only when no stop is pending at this point; the 3x3
					// clear around the reached tile also drops the previous registration.
					if (!_stop) {
						cleanAdjustedTiles(x, z);
						GridControl.instance.registerMeOnGrid (_objectID.myID, _go,
						                                        _path [1] [0], _path [1] [1], false, _statsControl);
						_currentReservedTile[0] = _path[1][0];
						_currentReservedTile[1] = _path[1][1];
					}
				} else {
					// The next tile is taken: the current action ends, the charge is reset and
					// LateUpdate retries.
					_objectID.finishAction ();
					stopMoving (true,true);
					_checkForPath = true;
				}
			} else {
				// A path with fewer than two entries, as when no further step exists, ends the
				// route.
				stopMoving (true);
			}
		} else {
			// The stop request is consumed once stopMoving has run.
			stopMoving (true);
			_stop = false;
		}
	}

	public void stopMoving (bool resetSkills = true, bool forceResetCharge = false)
	{
		// For a move started with goBeyondDoor, the unit walks straight to a point eight units
		// along +z from the door instead of stopping, at the same speed and time factor as a hop.
		if (_currentGoBeyondDoors) {
			_goesBeyondDoor = true;
			float targetSpeed = _statsControl.movementSpeed * (1 + currentIncreaseSpeedValue / 100);
			targetSpeed *= 1 + (_currentIncreaseSpeedValueFromModularArea / 100);
			float animationSpeedFactor = 30f / targetSpeed;
			playMoveAnim (targetSpeed);
			Vector3 goTopos = GridControl.instance.doorObject.transform.position;
			Vector3 beyondEndPos = goTopos + (Vector3.forward * 8);
			animationSpeedFactor = animationSpeedFactor * Vector3.Distance (transform.position, beyondEndPos);
			_linearMovement.Init (animationSpeedFactor, _transform.position, beyondEndPos);
		}
		else
		{
			// Otherwise the unit settles on its rounded tile: the AI is told, skill travel is
			// dropped, registrations around it are cleared and it is registered on that tile
			// alone.
			if (_currentTitanAiBase != null) {
				_currentTitanAiBase.StopedMoving ();
			}

			_stop = true;
			_travelingTitanSkillClass = null;

			int x = Mathf.RoundToInt (transform.position.x);
			int z = Mathf.RoundToInt (transform.position.z);

			cleanAdjustedTiles (x, z);

			GridControl.instance.registerMeOnGrid (_objectID.myID, _go,
												   x, z, false, _statsControl);
			moving = false;

			// Any skill still waiting for a target keeps all skills from being reset.
			foreach (Skill s in _battleComponent.currentSkills) {
				if (s.waitingForTarget) {
					resetSkills = false;
					break;
				}
			}
			
			// A charge is always ended, but a pending instant skill survives unless
			// forceResetCharge is passed, as initMove and finishedMove do when the next tile is
			// taken.
			if (resetSkills || _battleComponent.charging) {
				if (_battleComponent.currentSkill == null || 
				    _battleComponent.currentSkill.type != TaskManager.INSTANT_SKILL_ID || 
				    forceResetCharge) {
					_battleComponent.charging = false;
					_battleComponent.resetSkill ();
				}
			}
			_objectID.blocked = false;
			playIdleAnim ();
		}
	}
	
	/// <summary>
	/// The next attack order aimed at this unit copies this flag into forceRangeAttack and then
	/// clears it.
	/// </summary>
	private void OnMouseUpWillBeRangeAttack ()
	{
		_willBeRange = true;
	}
	
	private void OnMouseUpWill_NOT_BeRangeAttack ()
	{
		_willBeRange = false;
	}
	
	/// <summary>
	/// Either orders the selected unit to attack this one, or makes this unit the selection.
	/// </summary>
	public void OnMouseUp ()
	{
		if (!GlobalVariables.IN_PLAY_MODE) {
			return;
		}

		if (_statsControl.isDead) {
			return;
		}

		// Clicking an attacker while another unit is selected only removes that unit's selection
		// plane and then goes on to select this one, unless an AI titan attack is pending.
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null && SELECTED_OBJECT.obj != _go) {

			BattleComponent battleComp = SELECTED_OBJECT.battleComponent;
			if (_battleComponent.attacker && !NEXT_ATTACK_FROM_AI_TITAN) {
				SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane ();
			} else {
				NEXT_ATTACK_FROM_AI_TITAN = false;
			
				int currentX = Mathf.RoundToInt (transform.position.x);
				int currentZ = Mathf.RoundToInt (transform.position.z);
				int myID = SELECTED_OBJECT.objectId.myID;
				int[] endPosition = new int[]{currentX, currentZ};
				
				int selectedx = Mathf.RoundToInt (SELECTED_OBJECT.transform.position.x);
				int selectedz = Mathf.RoundToInt (SELECTED_OBJECT.transform.position.z);
				
				int[] startPosition = new int[]{selectedx, selectedz};
				// The path runs from the selected unit to this unit with the last node omitted,
				// since this unit stands on it.
				int[][] _path = AStar.search (startPosition, endPosition, 
				                                                   true, myID, SELECTED_OBJECT.obj, null);
				
				// With the charge skill active, the selected unit takes this unit as its charge
				// target and moves straight at it.
				if (SkillsManager.testIfSkillActive (TaskManager.CHARGE_SKILL_ID)) {
					SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.externalySetTheTargetForChargeSkill (gameObject);
					SELECTED_OBJECT.moveAndSelectComponent.initMove (startPosition, endPosition, true);
					return;
				}

				battleComp.primeryTarget = transform;
				battleComp.forceRangeAttack = _willBeRange;
				_willBeRange = false;
				bool withinRange = battleComp.checkIfTargetInRange (transform);
				bool obstaclesBetween = false;

				StatsControl selectedStatsControl = SELECTED_OBJECT.statsControl;

				if (!selectedStatsControl.canAttackThroughObstacles) {
					obstaclesBetween = Tools.FindIfObstaclesBeetweenObjects (SELECTED_OBJECT.transform.position, transform, 0.2f);
				}

				battleComp.resetTimeToUpdate ();
				// The selected unit moves only when out of range, blocked by obstacles or still
				// moving; it goes to the farthest tile on the path that is in energy range, or
				// toward this unit when none is found.
				if (!withinRange || obstaclesBetween || SELECTED_OBJECT.moveAndSelectComponent.moving) {
					int[] maxTile = null;
					if (_path != null && _path.Length > 0 && _path [1] != null) {
						maxTile = Tools.FindFarestTileInRangeInPath (_path,
						                                            battleComp.getCurrentEnergyRange (),
						                                            transform.position,
						                                            !selectedStatsControl.canAttackThroughObstacles,
						                                            SELECTED_OBJECT.transform,
						                                            myID,
						                                            selectedStatsControl);
					}
					
					if (maxTile != null) {
						SELECTED_OBJECT.moveAndSelectComponent.initMove (startPosition, maxTile, false);
					} else {
						SELECTED_OBJECT.moveAndSelectComponent.initMove (startPosition, 
						                                                 endPosition, true);
					}
				}
				return;
			}
		}

		// Only deployed attacker titans can be selected.
		SkillsManager.instance.clearAllSkillsInits (false);

		if (!_battleComponent.attacker) {
			return;
		}
		
		if (!myTitanButton.titanDeployed) {
			return;
		}
		
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null) {
			// The previous selection gets its collider back, and this one loses it, which also
			// stops Unity from sending mouse events to that collider.
			SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = true;
		}

		SELECTED_OBJECT = new SelectedTitan (_go);

		if (!SkillsManager.testIf_ANY_SkillActive ()) {
			MoveTargetControl.instance.countTimeAfterTitanSelected = 0.1f;
		}

		myCollider.enabled = false;
		MoveTargetControl.CURRENT_DRAG_CONTROL = _dragControl;

		// The selection plane is created once, parented to the unit and raised 0.05 units to sit
		// above the ground.
		if (_mySelectionPlane == null) {
			_mySelectionPlane = ObjectsInstantiator.LoadObject (UIAndCreationControl.instance.selectionPlanePrefab, transform.position + Vector3.up * 0.05f, UIAndCreationControl.instance.selectionPlanePrefab.transform.rotation);
			_mySelectionPlane.transform.parent = transform;
		}
		if (!TitanSelectButtonsManager.instance.skillPanelShown) {
			TitanSelectButtonsManager.instance.initPanelSkills ();
		}
		// The shared range plane is removed and the highlight moves from the last clicked titan
		// button to this titan's button.
		Destroy (BattleComponent.MY_RANGE_PLANE);
		if (UITitanButton.CURRENT_CLICKED_TITAN_BUTTON) {
			UITitanButton.CURRENT_CLICKED_TITAN_BUTTON.sellectImageObject.SetActive (false);
		}
		UITitanButton.CURRENT_CLICKED_TITAN_BUTTON = myTitanButton;
		myTitanButton.sellectImageObject.SetActive (true);
	}
	
	public void moveToPosition (int x, int z)
	{
		// Starts a route from the rounded current tile without omitting the goal tile.
		int currentX = Mathf.RoundToInt (transform.position.x);
		int currentZ = Mathf.RoundToInt (transform.position.z);
		initMove (new int[]{currentX,currentZ},new int[]{x,z},false);
	}
	
	void OnMouseUpForDefenceObjects ()
	{
		// Selects a defense without the titan checks and points the camera at it.
		if (SELECTED_OBJECT != null && SELECTED_OBJECT.obj != null && SELECTED_OBJECT.obj != _go) {
			SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane ();
		}
		
		SELECTED_OBJECT = new SelectedTitan (_go);
		CameraControl.instance.target = transform;
	}
	
	public void updateRangePlane ()
	{
		if (_mySelectionPlane != null) {
			StatsControl c = GetComponent<StatsControl> ();
			// Detaching first makes the scale a world scale, and reattaching keeps it, so the
			// plane's size is energyRange × SELECTION_PLANE_SIZE whatever the unit's own scale is.
			_mySelectionPlane.transform.parent = null;
			_mySelectionPlane.transform.localScale = new Vector3 (c.energyRange * Constants.SELECTION_PLANE_SIZE, 1f, c.energyRange * Constants.SELECTION_PLANE_SIZE);
			_mySelectionPlane.transform.parent = transform;
		}
	}
	
	public void destroySelectionPlane ()
	{
		// Once Unity destroys the plane, the field compares equal to null, so the next selection
		// creates a new one.
		Destroy (_mySelectionPlane);
	}

	public void stop ()
	{
		// Takes effect in the next Update: the hop ends, finishedMove calls stopMoving and then
		// clears the request.
		_stop = true;
	}

	public void unBlockStopped ()
	{
		// Cancels a stop request before Update acts on it.
		_stop = false;
	}

	public void createRightFootPrint ()
	{
		// Plays one of two step sounds for tank and ranged titans; other IDs and the walk past the
		// door stay silent.
		if(_goesBeyondDoor)
		{
			return;
		}

		switch (_objectID.myID) {
		case Constants.TITAN_TANK_ID:
			SoundManager.instance.playSound (new Sounds[] {Sounds.SID_TITAN_TANK_STEP01,Sounds.SID_TITAN_TANK_STEP02});
			break;
		case Constants.TITAN_RANGED_ID:
			SoundManager.instance.playSound (new Sounds[] {Sounds.SID_TITAN_RANGED_STEP01,Sounds.SID_TITAN_RANGED_STEP02});
			break;
		}
	}
	
	public void createLeftFootPrint ()
	{
		// Same sounds and rules as the right foot.
		if(_goesBeyondDoor)
		{
			return;
		}

		switch (_objectID.myID) {
		case Constants.TITAN_TANK_ID:
			SoundManager.instance.playSound (new Sounds[] {Sounds.SID_TITAN_TANK_STEP01,Sounds.SID_TITAN_TANK_STEP02});
			break;
		case Constants.TITAN_RANGED_ID:
			SoundManager.instance.playSound (new Sounds[] {Sounds.SID_TITAN_RANGED_STEP01,Sounds.SID_TITAN_RANGED_STEP02});
			break;
		}
	}
}
