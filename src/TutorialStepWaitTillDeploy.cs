using SimpleJSON;
using UnityEngine;

// "wait_for_deploy": the player deploys a titan on the tile (param tile [x, z]); done once a titan stands on it
// (in the first tutorial TitanSelectButtonsManager goes on first).
public class TutorialStepWaitTillDeploy : TutorialStep
{
	public TutorialStepWaitTillDeploy(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		int[] tile = Tile();
		Vector2 position = new Vector2(tile[0], tile[1]);
		TitanSelectButtonsManager.instance.dontBlockThisPosition = position;
		MoveTargetControl.instance.dontBlockThisPosition = position;
		TutorialManager.instance.block3dActions = false;
		NextWhen(() => ObjectCreationManager.ALL_TITANS_ON_GRID.Exists(t => t.obj != null && Mathf.RoundToInt(t.transform.position.x) == tile[0] && Mathf.RoundToInt(t.transform.position.z) == tile[1]));
	}
}
