using SimpleJSON;
using UnityEngine;

// "wait_for_deploy": the player deploys a titan on the tile (param tile [x, z]); TitanSelectButtonsManager goes on.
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
	}
}
