using SimpleJSON;

// "wait_for_move": done once a titan (param second: the second titan) has been sent to move.
public class TutorialStepWaitTillMove : TutorialStep
{
	public TutorialStepWaitTillMove(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager.instance.block3dActions = false;
		bool second = values["second"].AsBool;
		NextWhen(() => second ? MoveTargetControl.instance.someoneMoved2 : MoveTargetControl.instance.someoneMoved);
	}
}
