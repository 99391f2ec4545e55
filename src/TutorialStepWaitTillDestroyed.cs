/*
 * Points the arrow at the target and finishes once the target is gone or its StatsControl reports
 * it dead.
 */
using SimpleJSON;
using UnityEngine;

// "wait_till_destroyed": done once the target is destroyed.
public class TutorialStepWaitTillDestroyed : TutorialStep
{
	public TutorialStepWaitTillDestroyed(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		GameObject target = FindTarget();
		ShowArrow(target);
		StatsControl stats = target == null ? null : target.GetComponent<StatsControl>();
		// A target missing at Start ends the step on the first check.
		NextWhen(() => target == null || (stats != null && stats.isDead));
	}
}
