using SimpleJSON;
using UnityEngine;

// "attack_tile": the grid arrow stands on the tile to attack (param tile [x, z], second: the second titan); done once it is attacked.
public class TutorialStepTouchScreenAttackTile : TutorialStep
{
	public TutorialStepTouchScreenAttackTile(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	private GameObject _gridArrow;
	private bool _blocked3d;

	public override void Start()
	{
		base.Start();
		int[] tile = Tile();
		_blocked3d = TutorialManager.instance.block3dActions;
		TutorialManager.instance.block3dActions = false;
		_gridArrow = ObjectsInstantiator.LoadObject(TutorialManager.instance.arrowGridPrefab, new Vector3(tile[0], 0.05f, tile[1]), Quaternion.identity);
		ShowArrow(_gridArrow);
		bool second = values["second"].AsBool;
		bool doors = GridControl.instance.gridIDs[0, tile[0], tile[1]] == 7;
		NextWhen(delegate
		{
			MoveTargetControl m = MoveTargetControl.instance;
			return doors ? m.doorsAttacked : (second ? m.turretAttacked2 : m.turretAttacked);
		});
	}

	public override void ClearDependencies()
	{
		base.ClearDependencies();
		Object.Destroy(_gridArrow);
		TutorialManager.instance.block3dActions = _blocked3d;
	}
}
