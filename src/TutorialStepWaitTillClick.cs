/*
 * Starts TutorialManager's click check, then polls its click flag through NextWhen until a tap
 * sets it.
 */
using SimpleJSON;

// "wait_till_click": done on the next tap.
public class TutorialStepWaitTillClick : TutorialStep
{
	public TutorialStepWaitTillClick(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager.instance.StartChekingIfClick();
		NextWhen(() => TutorialManager.instance.click);
	}
}
