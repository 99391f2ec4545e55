using SimpleJSON;

// "camera_move": the camera travels to row z (param z), or towards the doors at param speed; done on arrival.
public class TutorialStepCameraMove : TutorialStep
{
	public TutorialStepCameraMove(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		if (values["z"].Value != string.Empty)
			CameraControl.instance.MoveToTarget(values["z"].AsFloat, Next);
		else
			CameraControl.instance.SetTutorialValues(values["speed"].AsFloat, Next);
	}
}
