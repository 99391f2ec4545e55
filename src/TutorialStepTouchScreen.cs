using SimpleJSON;
using UnityEngine;

// "touch_screen": the player has to use the target (param drag: by dragging it); no target means a tap anywhere.
public class TutorialStepTouchScreen : TutorialStep
{
	public TutorialStepTouchScreen(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		GameObject target = FindTarget();
		if (target == null && !string.IsNullOrEmpty(values["target"].Value))
		{
			// the target's screen is still being built
			TutorialManager.instance.DelayedCall(Start, 0.1f);
			return;
		}
		if (target == null)
		{
			TutorialManager.instance.SetTheButtonThrough(TutorialManager.instance.blocker, Vector2.zero, Vector3.one, Vector2.one, false, true);
			return;
		}
		ShowArrow(target);
		TutorialManager.instance.SetTheButtonThrough(target, Vector2.zero, Vector3.one, Vector2.zero, values["drag"].AsBool);
	}
}
