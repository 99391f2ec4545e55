/*
 * Queues orders for titans and runs them one at a time per titan. addAction stores moves and skill
 * uses in a list per titan object. executeActions starts the head of each list, and
 * callFinishAction drops a finished order and starts the next. Skills that need the titan to
 * approach first go to the movement component with a request object, and
 * checkIfInSkillRangeAndExecuteSkill fires them once in range. Path marker clones are kept per
 * titan ID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : MonoBehaviour {
	public const int CHARGE_SKILL_ID = Skill.TYPE_CHARGE_ID;
	// the tank's skill that ends when it moves again
	public const int INSTANT_SKILL_ID = Skill.TYPE_TAUNT_ID;

	private List<TitansMarkes> _currentMarkers;

	public enum TitanActionType {MOVE_TO_TILE, USE_SKILL};

	/// <summary>
	/// One queued order: target serves object-aimed skills, and targetTile, a column and row pair,
	/// serves moves and tile-aimed skills; pauseID records the pause the order was given in.
	/// </summary>
	public class ActionTitan {
		public TitanActionType type;
		public GameObject titan;
		
		public GameObject target;
		public int[] targetTile;
		
		public Skill skill;

        public uint pauseID;
	}
	
	/// <summary>
	/// Request to walk into range of an object or tile and then apply a skill.
	/// </summary>
	public class MoveToRangePositionAndApplySkillToTargetClass {
		public GameObject titan;
		public float range;
		public Skill skill;
		
		public GameObject target;
		public int[] targetTile;
	}
	
	/// <summary>
	/// Cloned marker objects for one titan ID; addTheTitanMarker clears any old entry first, so
	/// each ID has at most one.
	/// </summary>
	private class TitansMarkes {
		public string titanID;
		
		public GameObject line;
		public GameObject finalIcon;
		public GameObject rangePlane;
		public GameObject targetIcon;
		public List<GameObject> dots;
	}

	/// <summary>
	/// Pending orders per titan, head first; a titan with no orders has no key.
	/// </summary>
	ObmelorDictionary<GameObject, List<ActionTitan>> _actions;

	public static TaskManager instance;
	
	void OnDestroy() {
        CleanUpUtils.CleanUp(ref _currentMarkers);

        CleanUpUtils.CleanUp(ref _actions);

        if (instance == this)
        {
            instance = null;
        }
	}

	void Awake () {
		instance = this;
		
		_currentMarkers = new List<TitansMarkes>();
		_actions = new ObmelorDictionary<GameObject, List<ActionTitan>>();
	}

	/// <summary>
	/// Drops every queued order, unblocking skills and clearing their button effect. If a skill
	/// order was dropped and a two-element tile is given, a cancel message shows at that tile, and
	/// the titan's SkillsManager skill objects are destroyed and replaced, so the titan must have
	/// an entry there.
	/// </summary>
	public void removeActionsForThisTitan(GameObject titan, int[] targetTile = null) {
		if(titan != null && _actions.ContainsKey(titan)) {
			bool cancelAlertToShow = false;
			foreach(ActionTitan a in _actions[titan]) {
				if(a.type == TitanActionType.USE_SKILL) {
					a.skill.withInitialEffectOnButton = false;
					a.skill.blocked = false;
					cancelAlertToShow = true;
				}
			}

			if(cancelAlertToShow && targetTile != null && targetTile.Length == 2) {

				UIManager.instance.CreateFloatingTextAboveTarget(new Vector3(targetTile[0], 0f, targetTile[1]), "tid_commands_canceled");
				//Destroy current object
				foreach (GameObject currentSkillObject in SkillsManager.instance.skillsObjects[titan])
				{
					Destroy(currentSkillObject);
				}
				SkillsManager.instance.skillsObjects[titan] = new List<GameObject>();
			}
			
			_actions.Remove(titan);
		}
	}
	
	public void addAction(TitanActionType type, GameObject titan, GameObject target, int[] targetTile, Skill skill) {
		ActionTitan newAction = new ActionTitan();
		newAction.type = type;
		newAction.titan = titan;
		newAction.target = target;
		newAction.targetTile = targetTile;
		newAction.skill = skill;

        newAction.pauseID = UIBattlePauseButtonControl.PAUSE_ID;

        // Orders from an earlier pause replace the queue rather than extend it: a head carrying
        // another pause ID drops the whole queue first.
        if (_actions.ContainsKey(titan) && _actions[titan][0].pauseID != UIBattlePauseButtonControl.PAUSE_ID )
        {
            removeActionsForThisTitan(titan);
        }

		// A move always starts a fresh queue holding just itself, so [skill] plus a move becomes
		// [move].
		if(newAction.type == TitanActionType.MOVE_TO_TILE) {
			
			//Remove esse titan do historico
			removeActionsForThisTitan(titan, targetTile);

			if (_actions.ContainsKey(titan))
			{
				_actions[titan].Add(newAction);
			} else
			{
				_actions.Add(titan, new List<ActionTitan>() {
				newAction
				});
			}
		} else {
			// Skill orders are marked blocked while queued and appended, so a move followed by a
			// skill gives [move, skill].
			newAction.skill.blocked = true;

			if(_actions.ContainsKey(titan)) {
				_actions[titan].Add(newAction);
			}
			else {
				_actions.Add(titan, new List<ActionTitan>() {
					newAction
				});
			}
		}
	}
	
	/// <summary>
	/// Only heads start here; later orders start from callFinishAction.
	/// </summary>
	public void executeActions() {
		foreach(KeyValuePair<GameObject, List<ActionTitan>> a in _actions) {
			executeAction(a.Value[0]);
		}
	}
	
	/// <summary>
	/// Returns false when the titan has no queue, or when the action is no longer in it, which also
	/// discards that whole queue.
	/// </summary>
	public bool callFinishAction(ActionTitan a) {
		if(!_actions.ContainsKey(a.titan)) {
			return false;
		}
		else if(!_actions[a.titan].Contains(a)) {
			_actions.Remove(a.titan);
			return false;
		}
		
		if(a.type == TitanActionType.USE_SKILL) {
			a.skill.blocked = false;
			a.skill.withInitialEffectOnButton = false;
		}
		
		// Finishing the move in [move, skill] leaves [skill] and starts it; finishing that skill
		// empties the list and removes the key.
		_actions[a.titan].Remove(a);

        a.titan.GetComponent<ObjectID>().currentAction = null;

        if (_actions[a.titan].Count == 0)
        {
            _actions.Remove(a.titan);
        }
		
		if(_actions.ContainsKey(a.titan) && _actions[a.titan].Count > 0) {
			executeAction(_actions[a.titan][0]);
		} 
		
		a = null;
		
		return true;
	}

    void executeAction(ActionTitan a) {

        a.titan.GetComponent<ObjectID>().currentAction = a;

        if (a.type == TitanActionType.MOVE_TO_TILE)
        {
            int titanCol, titanRow;
			Vector3 titanPos = a.titan.transform.position;
            // Tiles are world x and z rounded: position (3.6, 0, 1.2) is column 4, row 1.
            titanCol = Mathf.RoundToInt(titanPos.x);
            titanRow = Mathf.RoundToInt(a.titan.transform.position.z);

            a.titan.GetComponent<MoveAndSelectComponent>().initMove(new int[2] { titanCol, titanRow }, a.targetTile, false, null, null, false, null);   
        }
        else if (a.type == TitanActionType.USE_SKILL)
        {
            // Listed types go through applySkill and then the matching SkillsManager call. Object
            // skills aim at target, tile skills at targetTile. Unlisted types only call
            // executeSkill, without setting SkillsManager's current component.
            a.skill.blocked = false;

            switch (a.skill.type)
            {
                case Skill.CHARGE_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyChargeSkillToThisObject(a.target);
                    break;
                case Skill.LASER_BEAM_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyLaserBeamSkillToThisObject(a.target);
                    break;
                case Skill.MISSILE_RAIN_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyMissileRainSkillToThisTile(a.targetTile[0], a.targetTile[1]);
                    break;
                case Skill.TRUMBLE_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyTrumbleSkillToThisTile(a.targetTile[0], a.targetTile[1]);
                    break;
                case Skill.VIBRATION_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyVibrationSkillToThisTile(a.targetTile[0], a.targetTile[1]);
                    break;
                case Skill.TELEPORT_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyTeleportSkillToThisTile(a.targetTile[0], a.targetTile[1]);
                    break;
                case Skill.RAPIR_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyRapirSkillToThisObject(a.target);
                    break;
                case Skill.FRIENDLY_SHIELD_SKILL_ID:
                    applySkill(a);
                    SkillsManager.instance.applyFriendlyShieldSkillToThisObject(a.target);
                    break;
                case Skill.ENEMY_SHIELD_SKILL_ID:
                    applySkill(a);
					break;
                default:
                    a.titan.GetComponent<TitansPilotComponent>().executeSkill(a.skill);
                    break;
            }



        }

    }
	
	//with move
	public void addTravelingToSkillRangeTitan(GameObject titan, GameObject traget, float range, Skill skill) {
		MoveToRangePositionAndApplySkillToTargetClass e = new MoveToRangePositionAndApplySkillToTargetClass();
		e.titan = titan;
		e.target = traget;
		e.range = range;
		e.skill = skill;
		executeTravelingTitan(e);
	}
	
	/// <summary>
	/// Unlike the object overload, this one calls removeThisSkill before the titan moves.
	/// </summary>
	public void addTravelingToSkillRangeTitan(GameObject titan, int[] targetTile, float range, Skill skill) {
		MoveToRangePositionAndApplySkillToTargetClass e = new MoveToRangePositionAndApplySkillToTargetClass();
		e.titan = titan;
		e.targetTile = targetTile;
		e.range = range;
		e.skill = skill;
        skill.removeThisSkill();

		executeTravelingTitan(e);
	}
	
	void executeTravelingTitan(MoveToRangePositionAndApplySkillToTargetClass e) {
		int[] tileDestiny = new int[2];
		int titanCol, titanRow;
		Vector3 titanPos = e.titan.transform.position;
		titanCol = Mathf.RoundToInt(titanPos.x);
		titanPos = e.titan.transform.position;
		titanRow = Mathf.RoundToInt(titanPos.z);
		int targetCol = 0;
		int targetRow = 0;
		// A target object takes precedence over targetTile, and its tile comes from rounding its
		// position.
		if(e.target != null) {
			Vector3 targetPos = e.target.transform.position;
			targetCol = Mathf.RoundToInt(targetPos.x);
			targetRow = Mathf.RoundToInt(e.target.transform.position.z);
		}
		else {
			targetCol = e.targetTile[0];
			targetRow = e.targetTile[1];
		}
		
		e.titan.GetComponent<MoveAndSelectComponent>().initMove(new int[2] {titanCol, titanRow}, new int[2] {targetCol, targetRow}, true, null, e, false, null);
	}
	
	/// <summary>
	/// Returns true once the request is settled: the skill was applied, or the titan, the skill or
	/// both target forms are missing. Returns false while out of range, while a laser beam's line
	/// is blocked, or for a type with no case here.
	/// </summary>
	public bool checkIfInSkillRangeAndExecuteSkill(MoveToRangePositionAndApplySkillToTargetClass e) {
		if(e.titan == null || (e.target == null && e.targetTile == null) || e.skill == null) {
			return true;
		}
		
		// Range is inclusive: with range 3, a distance of 2.5 fires and 3.5 does not.
		float dist = Tools.GetTileBasedDistance(e.titan.transform.position, e.targetTile == null ? e.target.transform.position : new Vector3(e.targetTile[0], 0f, e.targetTile[1]));
		
		if(dist <= e.range) {
			#region CUSTOM SKILLS
			#region no range
            
			switch (e.skill.type)
			{
				case Skill.CHARGE_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyChargeSkillToThisObject(e.target);
					return true;
				case Skill.RAPIR_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyRapirSkillToThisObject(e.target);
					return true;
				case Skill.FRIENDLY_SHIELD_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyFriendlyShieldSkillToThisObject(e.target);
					return true;
				case Skill.LASER_BEAM_SKILL_ID:
					if(!Tools.FindIfObstaclesBeetweenObjects(e.titan.transform.position, e.target.transform, 0.2f)) {
						applySkill(e);
						SkillsManager.instance.applyLaserBeamSkillToThisObject(e.target);
						return true;
					}
					break;
				case Skill.MISSILE_RAIN_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyMissileRainSkillToThisTile(e.targetTile[0], e.targetTile[1]);
					return true;
				case Skill.TRUMBLE_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyTrumbleSkillToThisTile(e.targetTile[0], e.targetTile[1]);
					return true;
				case Skill.VIBRATION_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyVibrationSkillToThisTile(e.targetTile[0], e.targetTile[1]);
					return true;
				case Skill.TELEPORT_SKILL_ID:
					applySkill(e);
					SkillsManager.instance.applyTeleportSkillToThisTile(e.targetTile[0], e.targetTile[1]);
					return true;
			}
			#endregion
			#endregion
			
		}
		return false;
	}
	#region MARKERS
	public void addTheTitanMarker(string titanID, GameObject line, GameObject finalIcon, GameObject rangePlane, GameObject targetIcon, List<GameObject> dots) {
		cleanPreviousMarkersIfExists(titanID);
		
		TitansMarkes t = new TitansMarkes();
		t.titanID = titanID;
		
		if(line != null) {
			// Each given object is cloned at its own position and rotation, and all but the line
			// also take its parent and local scale; null arguments or an empty dots list leave
			// that field null.
			GameObject go = ObjectsInstantiator.LoadObject(line, line.transform.position, line.transform.rotation);
			t.line = go;
		}
		if(finalIcon != null) {
			GameObject go = ObjectsInstantiator.LoadObject(finalIcon, finalIcon.transform.position, finalIcon.transform.rotation);
			go.transform.SetParent(finalIcon.transform.parent);
			go.transform.localScale = finalIcon.transform.localScale;
			t.finalIcon = go;
		}
		if(rangePlane != null) {
			GameObject go = ObjectsInstantiator.LoadObject(rangePlane, rangePlane.transform.position, rangePlane.transform.rotation);
			go.transform.SetParent(rangePlane.transform.parent);
			go.transform.localScale = rangePlane.transform.localScale;
			t.rangePlane = go;
		}
		if(targetIcon != null) {
			GameObject go = ObjectsInstantiator.LoadObject(targetIcon, targetIcon.transform.position, targetIcon.transform.rotation);
			go.transform.SetParent(targetIcon.transform.parent);
			go.transform.localScale = targetIcon.transform.localScale;
			t.targetIcon = go;
		}
		if(dots != null && dots.Count > 0) {
			List<GameObject> newDots = new List<GameObject>();
			foreach(GameObject dot in dots) {
				GameObject go = ObjectsInstantiator.LoadObject(dot, dot.transform.position, dot.transform.rotation);
				go.transform.SetParent(dot.transform.parent);
				go.transform.localScale = dot.transform.localScale;
				newDots.Add(go);
			}
			t.dots = newDots;
		}
		
		_currentMarkers.Add(t);
	}
	
	public void cleanPreviousMarkersIfExists(string titanID) {
		TitansMarkes markerRemoved = null;
		// Stopping at the first match suffices with one entry per ID, and removing after the loop
		// keeps the iteration valid.
		foreach(TitansMarkes t in _currentMarkers) {
			if(t.titanID == titanID) {
				Destroy(t.line);
				Destroy(t.finalIcon);
				Destroy(t.rangePlane);
				Destroy(t.targetIcon);
				if(t.dots != null) {
					foreach(GameObject d in t.dots) {
						Destroy(d);
					}
				}
				markerRemoved = t;
				break;
			}
		}
		
		if(markerRemoved != null) {
			_currentMarkers.Remove(markerRemoved);
		}
	}
	
	public void cleanMarkers() {
		foreach(TitansMarkes t in _currentMarkers) {
			Destroy(t.line);
			Destroy(t.finalIcon);
			Destroy(t.rangePlane);
			Destroy(t.targetIcon);
			if(t.dots != null) {
				foreach(GameObject d in t.dots) {
					Destroy(d);
				}
			}
		}
		
		_currentMarkers = new List<TitansMarkes>();
	}
	#endregion

    /// <summary>
    /// The static current component is set before executeSkill and before the SkillsManager call
    /// that follows in each caller; the titan needs both BattleComponent and TitansPilotComponent.
    /// </summary>
    void applySkill(ActionTitan a) {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = a.titan.GetComponent<BattleComponent>();

        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill = a.skill;

        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<TitansPilotComponent>().executeSkill(a.skill);
    }
    void applySkill(MoveToRangePositionAndApplySkillToTargetClass c) {
        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = c.titan.GetComponent<BattleComponent>();

        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.currentSkill = c.skill;

        SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL.GetComponent<TitansPilotComponent>().executeSkill(c.skill);
    }
}
