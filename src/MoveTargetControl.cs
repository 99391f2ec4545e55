using UnityEngine;

// Turns the player's taps on the battle grid into orders for the selected titan: a tap on a free tile
// sends it there, a tap on a defense (or the doors) sends it to attack. It also keeps what the tutorials
// wait for (someone moved, a turret or the doors attacked; *2 for the second titan).
public class MoveTargetControl : MonoBehaviour
{
	public static MoveTargetControl instance;
	public static DragControl CURRENT_DRAG_CONTROL;

	public bool someoneMoved;
	public bool someoneMoved2;
	public bool turretAttacked;
	public bool turretAttacked2;
	public bool doorsAttacked;
	public bool moveAfterDragging;
	public Vector2 dontBlockThisPosition = Vector2.zero;
	public float countTimeAfterTitanSelected;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
		CURRENT_DRAG_CONTROL = null;
	}

	// A tap that selected a titan (or was turned into another order) while paused is not also a grid tap.
	public void resetTurnOffBlockGrid()
	{
		countTimeAfterTitanSelected = 0.1f;
	}

	void Update()
	{
		if (countTimeAfterTitanSelected > 0f)
			countTimeAfterTitanSelected -= Time.deltaTime > 0f ? Time.deltaTime : 0.02f;
		if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		if (moveAfterDragging)
		{
			moveAfterDragging = false;
			return;
		}
		if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
		{
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
			return;
		}
		if (countTimeAfterTitanSelected > 0f || Mathf.Abs(CameraControl.DELTA_MOVE) > 22f)
			return;
		Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(Input.GetTouch(0).position);
		foreach (RaycastHit hit in Physics.RaycastAll(ray, 100))
		{
			if (hit.collider.gameObject.layer == (int)GridLayer.UNITY_TERRAIN_RAYCAST_LAYER)
			{
				updateTap(Mathf.RoundToInt(hit.point.x), Mathf.RoundToInt(hit.point.z));
				return;
			}
		}
	}

	public void updateTap(int x, int z, GameObject go = null)
	{
		SelectedTitan selected = MoveAndSelectComponent.SELECTED_OBJECT;
		if (selected == null || selected.obj == null || selected.obj == go || selected.statsControl.isDead || !selected.battleComponent.attacker)
			return;
		if (!Tools.CheckIfTileInRange(x, z) || IsBlocked(x, z))
			return;
		Titan[] titans = GlobalVariables.SELECTED_TITANS;
		bool second = titans != null && titans.Length > 1 && selected.objectId.titanClass == titans[1];
		int id = GridControl.instance.gridIDs[0, x, z];
		GameObject target = GridControl.instance.gridGameObjects[0, x, z];
		if (target != null && Tools.IsTheIdDefense(id, true))
		{
			DragControl drag = CURRENT_DRAG_CONTROL ?? selected.obj.GetComponentInChildren<DragControl>();
			drag.createAttackInTile(x, z, target.transform);
			if (id == 7)
				doorsAttacked = true;
			else if (second)
				turretAttacked2 = true;
			else
				turretAttacked = true;
			return;
		}
		if (target != null)
			return;
		selected.moveAndSelectComponent.moveToPosition(x, z);
		if (second)
			someoneMoved2 = true;
		else
			someoneMoved = true;
	}

	// While a tutorial holds the battle, only the tiles it leaves open take orders.
	private bool IsBlocked(int x, int z)
	{
		TutorialManager tm = TutorialManager.instance;
		if (tm == null)
			return false;
		if (tm.block3dActions)
			return true;
		foreach (int[] tile in tm.blockTiles)
		{
			if (tile[0] == x && tile[1] == z)
				return true;
		}
		return false;
	}
}
