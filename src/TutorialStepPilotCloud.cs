using SimpleJSON;

// "character_cloud": a pilot's speech bubble over the target titan (params pilot, text, down) for three seconds.
public class TutorialStepPilotCloud : TutorialStep
{
	public TutorialStepPilotCloud(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		PilotBubbleControl.instance.initBubble(values["pilot"].Value, FindTarget(), true, values["text"].Value, null, true, values["down"].AsBool);
		TutorialManager.instance.DelayedCall(Next, 3f);
	}
}
