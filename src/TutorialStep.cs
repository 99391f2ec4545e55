using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

// One step of a tutorial, built by TutorialManager from the tutorial config ({step_type, params, command_step}).
// Params read by every step: activated_manually, just_tap, pause, keep_for_next_touch; target (a GameObject's
// name), arrow (up/down/left/right), arrow_distance, world (the target is a 3D object) for the arrow.
public abstract class TutorialStep
{
	public int id;
	public string name;
	public JSONClass values;
	public int commandStep;
	public bool activatedManually;
	public bool justTap;
	public bool pause;

	private bool _waiting;

	protected TutorialStep(int id, string name, JSONClass values, int commandStep)
	{
		this.id = id;
		this.name = name;
		this.values = values ?? new JSONClass();
		this.commandStep = commandStep;
		activatedManually = this.values["activated_manually"].AsBool;
		justTap = this.values["just_tap"].AsBool;
		pause = this.values["pause"].AsBool;
	}

	public virtual void Start()
	{
		if (pause)
			Time.timeScale = 0f;
		TutorialManager.instance.keepForNexttouchStep = values["keep_for_next_touch"].AsBool;
	}

	public virtual void ClearDependencies()
	{
		_waiting = false;
	}

	protected GameObject FindTarget()
	{
		return string.IsNullOrEmpty(values["target"].Value) ? null : GameObject.Find(values["target"].Value);
	}

	protected void ShowArrow(GameObject target)
	{
		if (target == null || string.IsNullOrEmpty(values["arrow"].Value))
			return;
		ArrowControl arrow = TutorialManager.instance.arrowControl;
		arrow.gameObject.SetActive(true);
		arrow.Init(target, values["arrow"].Value, values["arrow_distance"].AsFloat, values["world"].AsBool);
	}

	protected int[] Tile()
	{
		return new[] { values["tile"][0].AsInt, values["tile"][1].AsInt };
	}

	protected void Next()
	{
		TutorialManager.instance.GoToNextStep();
	}

	// Goes on to the next step once the condition holds (checked every frame until the step is cleared).
	protected void NextWhen(Func<bool> done)
	{
		_waiting = true;
		TutorialManager.instance.StartCoroutine(Wait(done));
	}

	private IEnumerator Wait(Func<bool> done)
	{
		while (_waiting && !done())
			yield return null;
		if (!_waiting)
			yield break;
		_waiting = false;
		Next();
	}
}
