using SimpleJSON;

// "block": the tiles in param tiles [[x, z], ...] take no orders from now on.
public class TutorialStepBlockTile : TutorialStep
{
	public TutorialStepBlockTile(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		foreach (JSONNode tile in values["tiles"].AsArray)
			TutorialManager.instance.blockTiles.Add(new[] { tile[0].AsInt, tile[1].AsInt });
		Next();
	}
}
