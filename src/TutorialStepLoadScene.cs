using SimpleJSON;

// "load_scene": loads the scene named in param scene; TutorialManager goes on when it is loaded.
public class TutorialStepLoadScene : TutorialStep
{
	public TutorialStepLoadScene(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		ConnectionManager.Instance.LoadLevelWithIndicator(values["scene"].Value);
	}
}
