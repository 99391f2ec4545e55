using UnityEngine;

/// <summary>
/// Marks the tile under the object with ID, by default 778, on grid layer 0, owned by the
/// GridControl object. Outside play mode Update moves the mark when the object rounds to a new
/// in-range tile.
/// </summary>
public class UnwalkableControl : MonoBehaviour {

	private int[] _lastTile;
	public int ID = 778;

	void Awake()
	{
		_lastTile = new int[2];
	}
	
	void Start () {
		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);

		if(Tools.CheckIfTileInRange(x,z))
		{
			GridControl.instance.gridIDs[0,x,z] = ID;
			GridControl.instance.gridGameObjects[0,x,z] = GridControl.instance.gameObject;

			_lastTile[0] = x;
			_lastTile[1] = z;
		}
	}

	void Update () 
	{
		if(GlobalVariables.IN_PLAY_MODE)
			return;

		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		if(Tools.CheckIfTileInRange(x,z))
		{
			if(x != _lastTile[0] || z != _lastTile[1])
			{
				// Only tiles that are empty or 777 are taken, so the old mark stays when the new
				// tile is occupied.
				if(GridControl.instance.gridIDs[0,x,z] == 0 || GridControl.instance.gridIDs[0,x,z] == 777)
				{
					GridControl.instance.gridIDs[0,_lastTile[0], _lastTile[1]] = 0;
					GridControl.instance.gridGameObjects[0,_lastTile[0], _lastTile[1]] = null;

					GridControl.instance.gridIDs[0,x,z] = ID;
					GridControl.instance.gridGameObjects[0,x,z] = GridControl.instance.gameObject;
					
					_lastTile[0] = x;
					_lastTile[1] = z;
				}
			}
		}
	}
}
