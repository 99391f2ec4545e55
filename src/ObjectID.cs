using UnityEngine;

public class ObjectID : MonoBehaviour {
	public BattleObject myBattleObject;
	public int uniqueId;
	public bool isMine;
	public int myID;
	public Titan titanClass;
	public string defenseName;

	private bool _blocked;
	public bool blocked {
		get{ return _blocked; }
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
		if(EndSequenceManager.instance != null)
			if(GlobalVariables.GAME_FINISHED)
				EndSequenceManager.instance.CallAfterVictoryAnim();
	}
}
