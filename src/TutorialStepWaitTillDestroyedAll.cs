/*
 * Clears TutorialManager's 3D-action block, then polls GridControl through NextWhen until
 * AllTurretsAreGone returns true.
 */
using SimpleJSON;

// "wait_till_destroyed_all": done once every turret is destroyed.
public class TutorialStepWaitTillDestroyedAll : TutorialStep
{
	public TutorialStepWaitTillDestroyedAll(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager.instance.block3dActions = false;
		NextWhen(() => GridControl.instance.AllTurretsAreGone());
	}
}
