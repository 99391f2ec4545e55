/*
 * Presses the configured target for the player once the step starts; with no target found, null is
 * passed on.
 */
using SimpleJSON;

// "automatic_click": uses the target for the player.
public class TutorialStepAutomaticClick : TutorialStep
{
	public TutorialStepAutomaticClick(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		// Runs first so pause and keep_for_next_touch apply before the click.
		base.Start();
		TutorialManager.instance.SetTheButtonThroughAutomatic(FindTarget());
	}
}
