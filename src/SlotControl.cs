using UnityEngine;
using System.Collections.Generic;

public class SlotControl : MonoBehaviour {
	
	//SIZE OF THE WIDTH AND LENGTH OF THE SLOT
	//EG : width = 2, height = 3
	//   - - - - - -
	//	 - - - - - -
	//	     S
	//	 - - - - - -
	//	 - - - - - -
	// ' - '  = DEFENSE
	// ' S '  = SLOT
	public int width;
	public int height;
	
	public GameObject barrierRoot;
	public GameObject barrier;
	
	private List<GameObject> _myDefenses;
	private int _myBarrierZ;
	
	private int[] _lastrRegisteredTile;
	/// <summary>
	/// Tiles whose 777 mark this slot last cleared, as x,z pairs.
	/// </summary>
	private List<int[]> _lastUnRegisteredTiles;
	
	
	
	//EDITOR
	private bool 	_showWindow;
	private Rect 	_windowRect = new Rect(410, 50, 300, 200);
	private string 	_slotName = "SomeSlot";
	
	void OnDestroy()
	{
		barrierRoot = null;
		barrier = null;

		_lastUnRegisteredTiles.Clear();
		_lastUnRegisteredTiles = null;

		CleanUpUtils.CleanUp (ref _myDefenses);
	}

	void Awake(){
		_lastrRegisteredTile = new int[2] {-1, -1};	
		
		_lastUnRegisteredTiles = new List<int[]> (); //x, z
		
		_myDefenses = new List<GameObject>();
	}
	
	public bool testForHavingDefensesAndUpdate(bool justCheck = false)
	{
		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		// Starts height rows below the slot; at z 10 with height 3 the scan covers z 7 to 12.
		z = Mathf.RoundToInt(transform.position.z) - height;
		
		for(int w = 0; w < width; w++)
		{
			for(int h = 0; h < height * 2; h++)
			{
				foreach(BattleObject bo in ObjectCreationManager.ALL_DEFENSES) 
				{
					if(bo != null && bo.obj != null)
					{
						// Only kinds accepted by Tools, or IDs 5, 11 and 12, link to the slot.
						if(Tools.IsTheIdDefenseToCountForSlotBarier(bo.objectId.myID) ||
						   bo.objectId.myID == 5 || bo.objectId.myID == 11 || bo.objectId.myID == 12) //-- the 5 is for the wall -- fence
						{
							int x1, z1;
							x1 = Mathf.RoundToInt(bo.transform.position.x);
							z1 = Mathf.RoundToInt(bo.transform.position.z);
							
							if(x+w == x1 && z+h == z1)
							{
								_myDefenses.Add (bo.obj);
								bo.statsControl.myDefenseSlotControl = this;
							}
						}
					}
				}
			}
		}
		
		// The barrier row is the last scanned row: 7+3+3-1 = 12 in the example above.
		_myBarrierZ = z+height+height-1;
		
		if(!justCheck)
		{
			createBarier();
		}
		// Counts defenses collected by earlier calls too.
		return(_myDefenses.Count > 0);
	}

	/// <summary>
	/// Checks if there are defenses on the z row, even not built defenses.
	/// </summary>
	/// <returns><c>true</c>, if defense's row exist <c>false</c> otherwise.</returns>
	/// <param name="z">Z.</param>
	public bool TestForHavingTHISDefenses(int z)
	{
		// Any object in ALL_DEFENSES counts here, whatever its ID, if it sits on row z within the
		// slot's width.
		int x, myZ;
		x = Mathf.RoundToInt(transform.position.x);
		myZ = Mathf.RoundToInt(transform.position.z) - height;
		
		for(int w = 0; w < width; w++)
		{
			for(int h = 0; h < height * 2; h++)
			{
				foreach(BattleObject bo in ObjectCreationManager.ALL_DEFENSES) 
				{
					if(bo != null && bo.obj != null && myZ+h == z &&
					   Mathf.RoundToInt(bo.transform.position.x) == x+w &&
					   Mathf.RoundToInt(bo.transform.position.z) == myZ+h)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private void createBarier ()
	{
		// In the defense editor the barrier appears even with no defenses; MAX_Z is re-sorted
		// after each change.
		if(_myDefenses.Count > 0 || GridControl.instance.isDefenseEditor)
		{
			AStar.MAX_Z.Add(_myBarrierZ);
			AStar.MAX_Z.Sort();
			barrierRoot.SetActive(true);
			barrier.SetActive(true);
		}else
			barrierRoot.SetActive(false);
	}
	
	public void removeDefenseAndTestToDestroyBarier (GameObject defense)
	{
		_myDefenses.Remove(defense);
		if(_myDefenses.Count == 0)
		{
			destroyBarier();
		}
	}
	
	private void destroyBarier ()
	{
		// Removes one occurrence, so a row listed for another slot stays.
		AStar.MAX_Z.Remove(_myBarrierZ);
		AStar.MAX_Z.Sort();
		barrier.SetActive(false);
	}
	
	void Update()
	{
		if(GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)
			return;
		
		registerSlot();
	}

	void OnMouseUp()
	{
		if(GlobalVariables.IN_PLAY_MODE)
			return;

		_showWindow = true;
	}
	
	public void unregisterOfObstaclesAndSlot()
	{
		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		// Clears the size entry, then re-marks as 777 each freed tile that no slot's width by
		// height footprint covers.
		GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = 0;
		GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = 0;
		
		bool cond = true;
		
		foreach(int[] xz in _lastUnRegisteredTiles)
		{
			cond = true;
			foreach(GameObject slot in ObjectCreationManager.instance.slotsObjects )
			{
				if(slot != null)
				{
					int x1, z1;
					x1 = Mathf.RoundToInt(slot.transform.position.x);
					z1 = Mathf.RoundToInt (slot.transform.position.z);
					// This footprint spans height rows up from the slot, not the 2*height defense
					// strip.
					for(int w1 = 0; w1 < slot.GetComponent<SlotControl>().width; w1++)
					{
						for(int h1 = 0; h1 < slot.GetComponent<SlotControl>().height; h1++)
						{
							if(xz[0] == x1+w1 && xz[1] == z1+h1)
							{
								cond = false;
								break;
							}
						}
						if(!cond)
							break;
					}
				}
			}
			
			if(cond)
				GridControl.instance.registerMeOnGrid(777, GridControl.instance.gameObject, xz[0], xz[1]);
		}
	}
	
	public void registerSlot()
	{
		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		// The previous tile's entry is cleared first so a moved slot leaves no stale size.
		if(_lastrRegisteredTile[0] != -1)
		{
			GridControl.instance.slotWidthAndHeightIDs[_lastrRegisteredTile[0], _lastrRegisteredTile[1], 0] = 0;
			GridControl.instance.slotWidthAndHeightIDs[_lastrRegisteredTile[0], _lastrRegisteredTile[1], 1] = 0;
		}
		
		_lastrRegisteredTile[0] = x;
		_lastrRegisteredTile[1] = z;
		
		GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
		GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;
	}

	
	//--------------- CHECK SLOT BENEATH
	public void unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless()
	{
		int x, z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		
		bool cond = true;
		
		// Restores 777 on the old footprint with the same coverage test as
		// unregisterOfObstaclesAndSlot.
		foreach(int[] xz in _lastUnRegisteredTiles)
		{
			cond = true;
			foreach(GameObject slot in ObjectCreationManager.instance.slotsObjects )
			{
				if(slot != null)
				{
					int x1, z1;
					x1 = Mathf.RoundToInt(slot.transform.position.x);
					z1 = Mathf.RoundToInt (slot.transform.position.z);
					for(int w1 = 0; w1 < slot.GetComponent<SlotControl>().width; w1++)
					{
						for(int h1 = 0; h1 < slot.GetComponent<SlotControl>().height; h1++)
						{
							if(xz[0] == x1+w1 && xz[1] == z1+h1)
							{
								cond = false;
								break;
							}
						}
						if(!cond)
							break;
					}
				}
			}
			
			if(cond)
				GridControl.instance.registerMeOnGrid(777, GridControl.instance.gameObject, xz[0], xz[1]);
		}
		
		// Then records and frees the current footprint; a slot at 4,10 of size 2 by 3 frees x 4 to
		// 5, z 10 to 12.
		_lastUnRegisteredTiles = new List<int[]> ();
		for(int w = 0; w < width; w++)
		{
			for(int h = 0; h < height; h++)
			{
				_lastUnRegisteredTiles.Add( new int[] {x+w, z+h} );
				GridControl.instance.unregisterMeFromGrid(777, x+w, z+h);
			}
		}
	}
}
