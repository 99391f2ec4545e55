using UnityEngine;

/// <summary>
/// Holds identity and task state for a battle object: kind constants, its myID, ownership, and
/// links to its BattleObject and Titan. The blocked setter stops movement on the
/// MoveAndSelectComponent when blocking is lifted. finishAction hands the current TaskManager
/// action back for completion.
/// </summary>
public class ObjectID : MonoBehaviour {
	// Kinds of battle objects (the myID values; defenses as in AllianceDefenseEditorManager.getDefenseIDBasedOnName).
	public const int TANK_ID = 5, RANGED_ID = 11, SUPPORT_ID = 12;
	public const int MORTAR_ID = 2, MISSILE_ID = 3, TANK_ID_DEF = 4, STEALTH_ID = 8, ARROW_TOWER_ID = 9, BOMB_GROUND_ID = 10;
	public const int SUPPORT_TOWER_ID = 14, SIEGE_ID = 15, FLAK_ID = 16, BIG_MORTAR_ID = 17, BIG_MISSILE_ID = 18, BIG_TANK_ID = 19;
	public const int BIG_FLAK_ID = 20, BIG_SUPPORT_TOWER_ID = 21, BIG_ARROW_TOWER_ID = 22, BIG_SIEGE_ID = 23;
	public BattleObject myBattleObject;
	public int uniqueId;
	public bool isMine;
	public int myID;
	public Titan titanClass;
	public string defenseName;

	private bool _blocked;
	public bool blocked {
		get{ return _blocked; }
		// Only a true-to-false change resets moving; the component is null until Start runs.
		set{ if(!value && _blocked && _myMoveAndSelectControl != null){ _myMoveAndSelectControl.moving = false; }  _blocked = value;  }
    }

	public Vector3 initialScale;

	private TaskManager.ActionTitan _currentAction;
	public TaskManager.ActionTitan currentAction {
		get{ return _currentAction; }
		set{ _currentAction = value; }
	}

	private MoveAndSelectComponent _myMoveAndSelectControl;

	void Start()
	{
		initialScale = transform.localScale;
		_myMoveAndSelectControl = GetComponent<MoveAndSelectComponent>();
	}

	/// <summary>
	/// With a skill, only an action using that skill is finished; with none, any current action is.
	/// currentAction is cleared only when callFinishAction returns false.
	/// </summary>
	public void finishAction(Skill skill = null)
	{
		if(currentAction != null)
		{
			if( skill != null)
			{
				if(currentAction.skill == skill)
				{
					if(!TaskManager.instance.callFinishAction ( currentAction ))
					{
						currentAction = null;
					}
				}else
					return ;
			}else
			{
				if(!TaskManager.instance.callFinishAction ( currentAction ))
					currentAction = null;
			}
		}
	}

	public void CallFinishVictory()
	{
		// Triggers the after-victory step only if the manager exists and the game has finished.
		if(EndSequenceManager.instance != null)
			if(GlobalVariables.GAME_FINISHED)
				EndSequenceManager.instance.CallAfterVictoryAnim();
	}
}
