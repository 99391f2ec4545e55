using SimpleJSON;
using UnityEngine;

// "drag_assembler_element": the finger shows dragging the target onto param to; the hangar goes on once it is dropped.
public class TutorialStepDragAssemblerElement : TutorialStep
{
	public TutorialStepDragAssemblerElement(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		GameObject target = FindTarget();
		GameObject to = GameObject.Find(values["to"].Value);
		ShowArrow(target);
		TutorialManager tm = TutorialManager.instance;
		tm.finger.SetActive(true);
		tm.dragFingerControl.Init(Tools.GetScreenPositionFromWorldPosition(target.transform.position, 0f), Tools.GetScreenPositionFromWorldPosition(to.transform.position, 0f));
		tm.SetTheButtonThrough(target, Vector2.zero, Vector3.one, Vector2.zero, true);
	}
}
