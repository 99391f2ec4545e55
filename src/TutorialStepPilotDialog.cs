using SimpleJSON;
using UnityEngine;

// "character_dialog": a pilot says a text (params pilot, text, title, popup = low|news, x, y). The player goes on
// by using the target (when one is named), after `wait` seconds, or by tapping anywhere.
public class TutorialStepPilotDialog : TutorialStep
{
	public static TutorialStepPilotDialog lastOneWaitStep;

	public bool doNotSetCondition;

	public TutorialStepPilotDialog(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager tm = TutorialManager.instance;
		GameObject popup;
		if (values["popup"].Value == "news")
		{
			tm.pilotPopupNewsControl.gameObject.SetActive(true);
			tm.pilotPopupNewsControl.Init(values["pilot"].Value, values["title"].Value, values["text"].Value, false, null);
			popup = tm.pilotPopupNewsControl.gameObject;
		}
		else
		{
			PilotPopupControl control = values["popup"].Value == "low" ? tm.pilotPopupLowControl : tm.pilotPopupControl;
			control.gameObject.SetActive(true);
			control.Init(new Vector2(values["x"].AsFloat, values["y"].AsFloat), values["text"].Value, values["pilot"].Value, null, TextAnchor.UpperLeft, null, false);
			popup = control.gameObject;
		}
		GameObject target = FindTarget();
		if (target != null)
		{
			ShowArrow(target);
			tm.SetTheButtonThrough(target, Vector2.zero, Vector3.one, Vector2.zero);
		}
		else if (values["wait"].AsFloat > 0f)
		{
			lastOneWaitStep = this;
			doNotSetCondition = false;
			tm.DelayedCall(delegate
			{
				if (!doNotSetCondition)
					Next();
			}, values["wait"].AsFloat);
		}
		else
		{
			tm.SetTheButtonThrough(popup, Vector2.zero, Vector3.one, Vector2.one, false, true);
		}
	}
}
