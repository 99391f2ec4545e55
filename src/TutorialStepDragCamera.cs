using SimpleJSON;

// "drag_camera": the finger shows a drag; TutorialManager goes on once the player has dragged the camera to the doors.
public class TutorialStepDragCamera : TutorialStep
{
	public TutorialStepDragCamera(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager.instance.blockCameraDrag = false;
		TutorialManager.instance.InitFingerDrag();
	}
}
