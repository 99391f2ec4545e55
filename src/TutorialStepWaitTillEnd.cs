using SimpleJSON;

// "wait_till_end": done once the battle is over.
public class TutorialStepWaitTillEnd : TutorialStep
{
	public TutorialStepWaitTillEnd(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		NextWhen(() => GlobalVariables.GAME_FINISHED);
	}
}
