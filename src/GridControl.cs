/*
 * Keeps a layered integer map of the battlefield tiles, a parallel map of the GameObjects that own
 * those tiles, and a per-tile table of slot sizes, and rebuilds the scene from them. Awake sets
 * the map height and the door tile from the alliance flags, and InitObjects then sizes the arrays
 * and path-finding grid from those values, so Awake must run first. InitScenario fills layer 0
 * with 777, loads a scenario that writes ids into the map, then sets up the camera and the extra
 * border slots. recreateScenario and clearLevel destroy the spawned objects and respawn slots,
 * titans, defenses and the door from the ids left in the arrays. cleanSceanrio reconciles the map
 * with the live objects, and registerMeOnGrid and unregisterMeFromGrid guard every single-tile
 * write.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System;
using UnityEngine;

/// <summary>
/// Scene component that owns the grid arrays; the static instance points at the most recently
/// awakened one and every cross-object call here goes through it.
/// </summary>
public class GridControl : MonoBehaviour
{
	public const int WORLD_WIDTH = 30;

	/// <summary>
	/// Mutable, unlike WORLD_WIDTH: Awake switches it between 120 and 400, and every array and loop
	/// bound in this class reads it at the time of the call.
	/// </summary>
	public static int WORLD_HEIGHT = 120;

	/// <summary>
	/// Door tile as {x, z}; Awake keeps z at WORLD_HEIGHT - 1, so the door sits on the last row
	/// (399 when the height is 400, 119 when it is 120).
	/// </summary>
	public static int[] DOORS_POSITION = new int[] { 16, 119 };

	public static GridControl instance;

	/// <summary>
	/// Indices for the first dimension of gridIDs, gridUniqueIDs and gridGameObjects;
	/// NUMBER_OF_LAYERS sizes that dimension, and every read in this class uses layer 0 only.
	/// </summary>
	public static class GridLayers
	{
		public const int LAYER_NORMAL = 0;
		public const int LAYER_BAD_EFFECT = 1;
		public const int LAYER_MINE = 2;
		public const int LAYER_MODULAR_AREA = 3;
		public const int LAYER_TITANS_AREA = 4;
		
		//Put spaces to delete
		public const int LAYER_TO_DELETE = 5;
		public const int NUMBER_OF_LAYERS = 6;
	};

	public bool isDefenseEditor;
	public bool isAllianceEditor;

	/// <summary>
	/// Indexed [layer, x, z]; 0 means an unclaimed tile, and the other values are object ids or the
	/// marker ids that the switches below match on.
	/// </summary>
	public int[,,] gridIDs;
	public int[,,] gridUniqueIDs;
	/// <summary>
	/// Same shape as gridIDs; a tile's entry is compared by reference in registerMeOnGrid to decide
	/// whether a caller may rewrite a tile it already owns.
	/// </summary>
	public GameObject[,,] gridGameObjects;

	/// <summary>
	/// Indexed [x, z, 0..1]; a non-zero index 0 marks a slot origin, and recreateScenario passes
	/// both values to CreateSlot as its first two arguments.
	/// </summary>
	public int[,,] slotWidthAndHeightIDs;

	/// <summary>
	/// Preview objects spawned at tiles holding 778; cleanSceanrio rounds their positions back to
	/// tile coordinates, so they must stay at integer x and z.
	/// </summary>
	public List<GameObject> customUnwalkablesObjects;

	public List<GameObject> customTowersAreaObjects;

    
    public bool showTileID = true;


	private GameObject _doorObject;

	public GameObject doorObject
	{
		get { return _doorObject; }
		set
		{
			_doorObject = value;
		}
	}

	public Mesh slot01Mesh;
	public Mesh slot02Mesh;
	public Mesh slot03Mesh;

	public GameObject backSlotPrefab;


	public GameObject slotFlash;

    /// <summary>
    /// Filled from the turret model keys; GetDefensePrefab returns the base prefab for any defense
    /// name that is not in this list.
    /// </summary>
    public List<string> defensesModelsIds;

	/// <summary>
	/// Drops references so the scene can release them; the static instance is cleared only when it
	/// is still this object, so an instance that has since replaced it in Awake keeps its
	/// reference.
	/// </summary>
	private void OnDestroy()
	{
		doorObject = null;
		slot01Mesh = null;
		slot02Mesh = null;
		slot03Mesh = null;
		backSlotPrefab = null;
		slotFlash = null;
		gridIDs = null;
		gridUniqueIDs = null;
		gridGameObjects = null;
		slotWidthAndHeightIDs = null;
		CleanUpUtils.CleanUp(ref defensesModelsIds);
		CleanUpUtils.CleanUp(ref titansToCreate);
		CleanUpUtils.CleanUpSimple(ref uniqueIdsList);
		CleanUpUtils.CleanUp(ref customUnwalkablesObjects);
		CleanUpUtils.CleanUp(ref customTowersAreaObjects);
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Runs before InitObjects allocates the arrays, so the height chosen here fixes the array size
	/// for this scene: 400 rows during alliance defense or alliance war, 120 otherwise.
	/// </summary>
	void Awake()
	{
		instance = this;
		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
		{
			DOORS_POSITION = new int[] { 16, 399 };
			WORLD_HEIGHT = 400;
		}
		else
		{
			DOORS_POSITION = new int[] { 16, 119 };
			WORLD_HEIGHT = 120;
		}
	}

	/// <summary>
	/// Scans ObjectCreationManager.ALL_DEFENSES and returns false on the first live entry whose
	/// myID is a defense id; an empty list or a list of destroyed entries gives true.
	/// </summary>
	public bool AllTurretsAreGone()
	{
		bool allDestroyed = true;

		foreach (BattleObject id in ObjectCreationManager.ALL_DEFENSES)
		{
			if (id != null && id.obj != null)
			{
				if (Tools.IsTheIdDefense(id.objectId.myID))
				{
					allDestroyed = false;
					break;
				}
			}
		}

		return allDestroyed;
	}

	/// <summary>
	/// Must follow Awake and precede InitScenario, which writes into the arrays allocated here;
	/// calling it again discards the current map and unique id list.
	/// </summary>
	public void InitObjects()
	{
		AStar.init(WORLD_WIDTH, WORLD_HEIGHT);

		this.uniqueIdsList = new List<int>();

		this.gridIDs = new int[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT];
		this.gridUniqueIDs = new int[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT];
		this.gridGameObjects = new GameObject[GridLayers.NUMBER_OF_LAYERS, WORLD_WIDTH, WORLD_HEIGHT];
		this.slotWidthAndHeightIDs = new int[WORLD_WIDTH, WORLD_HEIGHT, 2];
		this.customUnwalkablesObjects = new List<GameObject>();
		this.customTowersAreaObjects = new List<GameObject>();
		this.titansToCreate = new List<object[]>();
        this.SetDefensesModelsIds();

		// Barriers are on in any alliance context, alliance defense, an alliance exit target or
		// alliance war; outside the editor the check-defenses modes then force them off again.
		GlobalVariables.BARRIERS_ON = GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE || GlobalVariables.PvP.ALLIANCE_WAR_BATTLE;

		if (!isDefenseEditor)
		{
			if (
				GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES ||
				GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES_ALLIANCE)
			{
				GlobalVariables.BARRIERS_ON = false;
			}
		}
	}

	/// <summary>
	/// Pool of unique ids handed out by GetFirstUniqueId; the list grows by one entry per call and
	/// is never shrunk here.
	/// </summary>
	public List<int> uniqueIdsList;

	/// <summary>
	/// Returns the smallest id that fills the first gap above an existing id, else one past the
	/// largest, and records it. Example: {5, 1, 2} sorts to {1, 2, 5}; the gap between 2 and 5
	/// yields 3. With {1, 2, 3} there is no gap, so 4 is returned. The list must hold at least one
	/// id, since the fallback reads its last element.
	/// </summary>
	public int GetFirstUniqueId()
	{
		// Sorting first is what makes the neighbour difference test below find gaps; the id added
		// inside the loop lands at the end and is put in order by the next call's sort.
		uniqueIdsList.Sort();


		for (int i = 0; i < uniqueIdsList.Count; i++)
		{
			if (uniqueIdsList.Count > (i + 1) && uniqueIdsList[i + 1] - uniqueIdsList[i] > 1)
			{
				uniqueIdsList.Add(uniqueIdsList[i] + 1);
				return uniqueIdsList[i] + 1;
			}
		}
		int nextUniqueId = uniqueIdsList[uniqueIdsList.Count - 1] + 1;
		uniqueIdsList.Add(nextUniqueId);
		return nextUniqueId;




	}

    private void SetDefensesModelsIds()
    {
        this.defensesModelsIds = new List<string>();
        foreach (string key in GameDataManager.Instance.turretModels.Keys)
        {
            this.defensesModelsIds.Add(key);
        }
    }

	/// <summary>
	/// Needs InitObjects to have run; xmlValue is the serialized defense, JSON for alliance war,
	/// and when it is null outside PvP the level named by CURRENT_LOADED_LEVEL is loaded instead.
	/// </summary>
	public void InitScenario(string xmlValue = null)
	{
		// Every layer-0 tile starts as 777 owned by this grid object before the loaders run, so
		// tiles that the scenario leaves untouched keep that value.
		for (int x = 0; x < GridControl.WORLD_WIDTH; x++)
		{
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
			{
				this.gridIDs[0, x, z] = 777;
				this.gridGameObjects[0, x, z] = this.gameObject;
			}
		}

		if (this.isDefenseEditor)
		{
			
		}
		else
		{
			// Each loading branch then places the slot flash effect just above the last left slot,
			// a hundredth of a unit up, and hides it until something turns it on.
			if (MegaManagerBattle.instance.isPvP && GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
			{
				SaveLoadManager.loadAllianceScenarioXmlDefense(JSONNode.Parse(xmlValue).AsObject, 0);

				this.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
				this.slotFlash.SetActive(false);
			}
			else if(MegaManagerBattle.instance.isPvP && !GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
			{

				SaveLoadManager.loadScenarioXmlDefense(xmlValue, 0, false);

				this.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
				this.slotFlash.SetActive(false);
			}
			else if (xmlValue != null)
			{
				SaveLoadManager.loadScenarioXmlDefense(xmlValue, 0, false);

				this.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
				this.slotFlash.SetActive(false);
			}
			else
			{
				SaveLoadManager.loadScenarioXml(UIAndCreationControl.CURRENT_LOADED_LEVEL);

				this.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
				this.slotFlash.SetActive(false);
			}
		}

		if (!this.isDefenseEditor)
		{
			GlobalVariables.IN_PLAY_MODE = true;
		}
		else
		{
			GlobalVariables.IN_PLAY_MODE = false;
		}

		if (GlobalVariables.IN_PLAY_MODE)
		{
			// The free camera is bounded along z from 3.5 units past the last left slot's mesh to
			// 4 units short of the last right slot's mesh.
			CameraControl.instance.setLimitsToFreeCamera(Tools.GetLastLeftSlot().Find("mesh").position.z + 3.5f, Tools.GetLastRightSlot().Find("mesh").position.z - 4.0f);
			CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
			CameraControl.instance.setTheCamaeraPositionAndRotation();

			if (!this.isDefenseEditor)
			{
				TitanSelectButtonsManager.instance.prepareTitansToDeploy();
			}

			// Entering play mode removes the unwalkable preview objects; the 778 ids stay in
			// gridIDs.
			instance.turnOnOffUnwakables(false);

			if (!this.isDefenseEditor)
			{
				EffectsManager.instance.turnOnOffFlashingLastLeftSlot(!TutorialManager.instance.active);
			}
			// Mesh cycling runs before the border slots are added, so the back slot can pick the
			// mesh that follows the last left slot's mesh.
			updateSlotsTextures();
			createAdditionalSlotsOnBorders();
		}
		else if (!this.isDefenseEditor)
		{
			UIManager.instance.canvas.SetActive(false);
			CameraControl.instance.target = Tools.GetLastRightSlot().Find("mesh");
			CameraControl.instance.setTheCamaeraPositionAndRotation();
			CameraControl.instance.manualCameraTarget.position = CameraControl.instance.target.position;
		}

		if (!this.isDefenseEditor)
		{
			SetStatsManager.instance.initSetStatsToAllObjects();
		}
	}

	/// <summary>
	/// Adds a back slot behind the last left slot and, on request, a deploy slot between them.
	/// Example: with the last left slot at z = 20, the back slot goes to z = 14 alone, or to z = 8
	/// with the deploy slot placed at x = 8, z = 14.
	/// </summary>
	public void createAdditionalSlotsOnBorders(bool withDeploySlot = false)
	{
		// Creating back slot
		Transform lastLeftSlotInstance = Tools.GetLastLeftSlot();
		this._backSlot = ObjectsInstantiator.LoadObject(backSlotPrefab, lastLeftSlotInstance.position + Vector3.back * (!withDeploySlot ? 6.0f : 12.0f), this.backSlotPrefab.transform.rotation);

		// Reading MeshFilter.mesh yields an instanced copy whose name gains the " Instance"
		// suffix, hence the compared names; the back slot takes the next mesh in the 1, 2, 3
		// cycle, and an unmatched name leaves the prefab's mesh.
		if (((Transform)lastLeftSlotInstance).Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_1 Instance")
		{
			((Transform)_backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot02Mesh;
		}
		else if (((Transform)lastLeftSlotInstance).Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_2 Instance")
		{
			((Transform)_backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot03Mesh;
		}
		else if (((Transform)lastLeftSlotInstance).Find("mesh02").GetComponent<MeshFilter>().mesh.name == "Slot_3 Instance")
		{
			((Transform)_backSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot01Mesh;
		}

		// Themed environments restyle the back slot and its obstacles so they match the other
		// slots.
		var enviroType = ObjectCreationManager.instance.GetEnviroType();
		if (enviroType != EnviroTypes.NO_ENVIRO)
		{
			ObjectCreationManager.instance.ConvertThisSlot(_backSlot, enviroType);
			ObjectCreationManager.instance.ConvertThisSlotsObstacles(_backSlot);
		}

		// Creating deploy slot
		if (withDeploySlot)
		{
			// Created with doNotPutIntoArray true, so the deploy slot stays out of the array of
			// slots that the level keeps.
			this._deploySlot = createEmptySlot(8, Mathf.RoundToInt(Tools.GetLastLeftSlot().transform.position.z) - 6, true);
		}
	}

	/// <summary>
	/// Applies the three slot meshes in turn so neighbouring slots alternate. Slots are taken in
	/// the order Tools.GetLastSlotFromList picks them from the remaining list; with four live slots
	/// the meshes go 01, 02, 03, 01.
	/// </summary>
	public void updateSlotsTextures()
	{
		var slots = new List<GameObject>();
		foreach (var slotObject in ObjectCreationManager.instance.slotsObjects)
		{
			if (slotObject != null)
			{
				slots.Add(slotObject);
			}
		}

		int newMesh = 0;

		while (slots.Count > 0)
		{
			GameObject lastSlot = Tools.GetLastSlotFromList(slots);
			switch (newMesh)
			{
					case 0:
						((Transform)lastSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot01Mesh;
						break;
					
					case 1:
						((Transform)lastSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot02Mesh;
						break;
					
					case 2:
						((Transform)lastSlot.transform.Find("mesh02")).GetComponent<MeshFilter>().mesh = this.slot03Mesh;
						break;
			}

			newMesh++;
			if (newMesh >= 3)
				newMesh = 0;
			
			slots.Remove (lastSlot);
		}
	}

	/// <summary>
	/// Repairs layer 0 against the live objects, tile by tile. Stale object ids whose owner is gone
	/// or is a "Grid"-named object are zeroed; 778 entries without a preview object at that tile
	/// are cleared; every preview tile is stamped 778 again; slot sizes with no slot at their
	/// origin are dropped; and any tile outside every slot footprint is offered back to 777.
	/// </summary>
	public void cleanSceanrio()
	{
		for (int x = 0; x < GridControl.WORLD_WIDTH; x++)
		{
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
			{
				// Only real object ids get the ownership check; 0, 777 and 778 are left to the
				// later steps.
				if (this.gridIDs[0, x, z] != 0 &&
					this.gridIDs[0, x, z] != 777 &&
						this.gridIDs[0, x, z] != 778)
				{
					bool thisTileMustNotBeReregistered = false;
					// A tile owned by a live object that is not "Grid"-named keeps its id without
					// the search below.
					if (this.gridGameObjects[0, x, z] == null || this.gridGameObjects[0, x, z].name.Contains("Grid"))
					{
						bool hasFoundObject = false;
						foreach (var theObject in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
						{
							if (theObject != null)
							{

								if (x == Mathf.RoundToInt(theObject.transform.position.x) &&
									   z == Mathf.RoundToInt(theObject.transform.position.z))
								{
									hasFoundObject = true;
									break;
								}
							}
						}

						// The id survives only if some entry of ALL_OBJECTS_ON_GRID rounds to this
						// exact tile.
						thisTileMustNotBeReregistered = !hasFoundObject;
					}

					if (thisTileMustNotBeReregistered)
					{
						this.gridIDs[0, x, z] = 0;
					}
				}

				if (this.gridIDs[0, x, z] == 778)
				{
					// Starts true and flips to false when a preview object stands here, so true
					// means the 778 entry has no matching object and must go.
					bool hasFoundObject = true;
					foreach (var theObject in this.customUnwalkablesObjects)
					{
						if (theObject != null)
						{

							if (x == Mathf.RoundToInt(theObject.transform.position.x) &&
								   z == Mathf.RoundToInt(theObject.transform.position.z))
							{
								hasFoundObject = false;
								break;
							}
						}
					}

					if (hasFoundObject)
					{
						this.gridIDs[0, x, z] = 0;
						this.gridGameObjects[0, x, z] = null;
					}
				}


				// Re-stamps every preview tile with 778 owned by this grid object, which puts back
				// any marker the steps above removed under a live preview.
				foreach (var theObject in this.customUnwalkablesObjects)
				{
					if (theObject != null)
					{
						int unwalkableX = Mathf.RoundToInt(theObject.transform.position.x);
						int unwalkableZ = Mathf.RoundToInt(theObject.transform.position.z);
						if (this.gridIDs[0, unwalkableX, unwalkableZ] != 778)
						{
							this.gridIDs[0, unwalkableX, unwalkableZ] = 778;
							this.gridGameObjects[0, unwalkableX, unwalkableZ] = this.gameObject;
						}
					}
				}

				// Despite its name, true here means no slot stands at this tile's origin, so the
				// stored size pair is stale and gets zeroed.
				bool hasMostSlotWidthAndHeightIDToThisSlot = true;
				if (this.slotWidthAndHeightIDs[x, z, 0] != 0)
				{
					foreach (var theObject in ObjectCreationManager.instance.slotsObjects)
					{
						if (theObject != null)
						{

							if (x == Mathf.RoundToInt(theObject.transform.position.x) &&
							   z == Mathf.RoundToInt(theObject.transform.position.z))
							{
								hasMostSlotWidthAndHeightIDToThisSlot = false;
								break;
							}
						}
					}

					if (hasMostSlotWidthAndHeightIDToThisSlot)
					{
						this.slotWidthAndHeightIDs[x, z, 0] = 0;
						this.slotWidthAndHeightIDs[x, z, 1] = 0;
					}
				}

				//Registering Slots
				bool isFreeTile = true;
				// A slot covers posX through posX + width - 1 and posZ through posZ + height - 1;
				// for a slot at (8, 20) with width 3 and height 2, tiles x 8..10, z 20..21 count
				// as occupied.
				foreach (var theObjectThatIsSlot in ObjectCreationManager.instance.slotsObjects)
				{
					if (theObjectThatIsSlot != null)
					{

						int posX = Mathf.RoundToInt(theObjectThatIsSlot.transform.position.x);
						int posZ = Mathf.RoundToInt(theObjectThatIsSlot.transform.position.z);
						for (int xx = 0; xx < theObjectThatIsSlot.GetComponent<SlotControl>().width; xx++)
						{
							for (int zz = 0; zz < theObjectThatIsSlot.GetComponent<SlotControl>().height; zz++)
							{
								if (x == posX + xx && z == posZ + zz)
								{
									isFreeTile = false;
									break;
								}
							}

							if (!isFreeTile)
							{
								break;
							}
						}
					}
				}

				if (isFreeTile)
				{
					// registerMeOnGrid writes 777 only where the tile is 0 or already owned by
					// this grid object, and never over a tile holding 7, so object ids stay in
					// place.
					instance.registerMeOnGrid(777, instance.gameObject, x, z);
				}
			}
		}
	}

	/// <summary>
	/// Builds a slot from the SaveLoadManager slot loader at tile (x, z), strips its tower-area
	/// children, focuses the camera on it and registers it on the grid.
	/// </summary>
	public GameObject createEmptySlot(int x, int z, bool doNotPutIntoArray = false)
	{
		var temporarySlot = SaveLoadManager.loadSlotXml("0 1", x, z, doNotPutIntoArray);
		var childrensToDestroy = new List<GameObject>();
		// Children are collected first and destroyed in a second pass rather than inside the
		// iteration over the transform.
		foreach (Transform childrenTransform in temporarySlot.transform)
		{
			if (childrenTransform.name == "towersArea(Clone)")
			{
				childrensToDestroy.Add(childrenTransform.gameObject);
			}
		}

		foreach (var white in childrensToDestroy)
		{
			Destroy(white);
		}

		CameraControl.instance.target = temporarySlot.transform.Find("mesh");
		CameraControl.instance.setNewTarget(temporarySlot.transform.Find("mesh"));

		// Registration must follow the child cleanup so that the unwalkable tiles beneath the slot
		// and on its borders are updated for the finished slot.
		temporarySlot.GetComponent<SlotControl>().registerSlot();
		temporarySlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();

		return temporarySlot;
	}

	private GameObject _deploySlot;
	private GameObject _backSlot;

	/// <summary>
	/// Destroys the two border slots and the flash effect, then creates the door at DOORS_POSITION
	/// with an armor value picked by game mode.
	/// </summary>
	public void clearLevelDefenseEditor()
	{
		Destroy(this._deploySlot);
		Destroy(this._backSlot);
		Destroy(this.slotFlash);

		int doorArmor = 0;

		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
		{
			// Alliance armor is looked up by alliance level: it defaults to 1 when no alliance
			// info exists, and when the info reads level 0 the nested alliance level is used
			// instead.
			int level = 1;

			if (MegaManagerAllianceDefense.allianceInfo != null)
			{
				level = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
			}

			if (level == 0)
			{
				level = MegaManagerAllianceDefense.allianceInfo["alliance"]["level"].AsInt;
			}

			doorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[level].doorArmor;
		}
		else if (instance.isDefenseEditor)
		{
			// Branch order matters: alliance context beats the editor, the editor beats PvP, and
			// PvE falls back to the generated level data for the current mode and level type.
			doorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
		}
		else if (MegaManagerBattle.instance.isPvP)
		{
			doorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
		}
		else
		{
			doorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
		}
		this.doorObject = ObjectCreationManager.instance.createObject(
			ObjectCreationManager.instance.objects[ObjectCreationManager.DOOR_ID],
			ObjectCreationManager.DOOR_ID,
			DOORS_POSITION[0],
			DOORS_POSITION[1],
			true,
			true,
			"-1",
			doorArmor);
	}
	/// <summary>
	/// Destroys every spawned object, slot and preview, resets the shared lists, returns object
	/// tiles to 777 owned by this grid, then builds a fresh registered slot at (8, 114) and the
	/// door, and returns that slot.
	/// </summary>
	public GameObject clearLevel()
	{
		Destroy(this._deploySlot);
		Destroy(this._backSlot);
		// The titan list is replaced, not cleared, so other holders of the old list keep their
		// contents.
		ObjectCreationManager.ALL_TITANS_ON_GRID = new List<BattleObject>();
		foreach (GameObject obstacle in ObjectCreationManager.instance.customObstaclesObjects)
		{
			Destroy(obstacle);
		}
		ObjectCreationManager.instance.customObstaclesObjects = new List<GameObject>();

		foreach (var obstacle in this.customUnwalkablesObjects)
		{
			Destroy(obstacle);
		}
		this.customUnwalkablesObjects = new List<GameObject>();

		foreach (var obstacle in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
		{
			if (obstacle != null && !obstacle.name.Contains("Grid"))
			{
				Destroy(obstacle);
			}
		}

		foreach (var obstacle in ObjectCreationManager.ALL_MINES)
		{
			if (obstacle != null && !obstacle.name.Contains("Grid"))
			{
				Destroy(obstacle);
			}
		}		

		foreach (var theObject in ObjectCreationManager.instance.slotsObjects)
		{
			Destroy(theObject);
		}

		ObjectCreationManager.instance.slotsObjects = new List<GameObject>();

		ObjectCreationManager.ALL_OBJECTS_ON_GRID = new List<GameObject>();
		ObjectCreationManager.ALL_MINES = new List<GameObject>();

		// Tiles still holding an object id after the list cleanup get their owner destroyed;
		// "Grid"-named owners are kept, and 777 tiles are skipped.
		for (int x = 0; x < GridControl.WORLD_WIDTH; x++)
		{
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
			{

				if (this.gridIDs[0, x, z] != 777 && this.gridGameObjects[0, x, z] != null)
				{
					if (!this.gridGameObjects[0, x, z].name.Contains("Grid"))
					{
						Destroy(this.gridGameObjects[0, x, z]);
						this.gridIDs[0, x, z] = 777;
						this.gridGameObjects[0, x, z] = this.gameObject;
					}
				}
			}
		}

		
		GameObject realDeploySlot;

		// Passing false puts this slot into the level's slot array, unlike the deploy slot made in
		// createAdditionalSlotsOnBorders.
		realDeploySlot = createEmptySlot(8, 114, false);

		int doorArmor = 0;

		if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
		{
			int level = 1;

			if (MegaManagerAllianceDefense.allianceInfo != null)
			{
				level = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
			}

			if (level == 0)
			{
				level = MegaManagerAllianceDefense.allianceInfo["alliance"]["level"].AsInt;
			}
			doorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[level].doorArmor;
		}
		else if (instance.isDefenseEditor)
		{
			doorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
		}
		else if (MegaManagerBattle.instance.isPvP)
		{
			doorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
		}
		else
		{
			doorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
		}

		this.doorObject = ObjectCreationManager.instance.createObject(
			ObjectCreationManager.instance.objects[ObjectCreationManager.DOOR_ID],
			ObjectCreationManager.DOOR_ID,
			DOORS_POSITION[0],
			DOORS_POSITION[1],
			true,
			true,
			"-1",
			doorArmor);
		return realDeploySlot;
	}



	/// <summary>
	/// On, the previews are rebuilt from scratch, one for each 778 tile. Off, the parameter, not
	/// the isDefenseEditor field, decides: true only hides each preview's "tile" renderer and keeps
	/// the objects, false destroys them.
	/// </summary>
	public void turnOnOffUnwakables(bool isOn, bool isDefenseEditor = false)
	{
		if (isOn)
		{
			foreach (GameObject customObstacle in this.customUnwalkablesObjects)
			{
				Destroy(customObstacle);
			}
			this.customUnwalkablesObjects = new List<GameObject>();

			for (int x = 0; x < GridControl.WORLD_WIDTH; x++)
			{
				for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
				{
					int tileID = this.gridIDs[0, x, z];
					switch (tileID)
					{
						case 778:
							GameObject previewObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab, new Vector3(x, 0, z), UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
							this.customUnwalkablesObjects.Add(previewObject);
							break;
					}
				}
			}
		}
		else
		{
			if (isDefenseEditor)
			{
				foreach (GameObject theObject in this.customUnwalkablesObjects)
				{
					((Transform)theObject.transform.Find("tile")).GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				foreach (GameObject customObstacle in this.customUnwalkablesObjects)
				{
					Destroy(customObstacle);
				}
				this.customUnwalkablesObjects = new List<GameObject>();
			}
		}
	}

    /// <summary>
    /// Rebuilds the scene from the id arrays, which are left intact: slots from the size table,
    /// then titans, markers, door and defenses from layer 0, then the attacking titans, and finally
    /// a door if none exists yet.
    /// </summary>
    public void recreateScenario()
    {
	    CameraControl.instance.target = this.transform;
	    
		foreach (var theObject in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
		{
			if (theObject != null && !theObject.name.Contains("Grid"))
			{
				Destroy(theObject);
			}
		}

		foreach (var theObject in ObjectCreationManager.instance.customObstaclesObjects)
		{
			Destroy(theObject);
		}

		ObjectCreationManager.instance.customObstaclesObjects = new List<GameObject>();

		foreach (GameObject theObject in this.customUnwalkablesObjects)
		{
			Destroy(theObject);
		}

		foreach (var theObject in ObjectCreationManager.instance.slotsObjects)
		{
			Destroy(theObject);
		}

		ObjectCreationManager.instance.slotsObjects = new List<GameObject>();

		this.customUnwalkablesObjects = new List<GameObject>();

		ObjectCreationManager.ALL_OBJECTS_ON_GRID = new List<GameObject>();

		// Guards the 7 case so the grid loop spawns at most one door even when several tiles hold
		// 7.
		bool alreadyCreatedDoor = false;

		//For Alliance Defense
		if (!this.isDefenseEditor && MegaManagerBattle.instance.isPvP)
		{
			// Scans column x = 8 from z = 0 and writes a size pair six rows before the first slot
			// origin it finds. Example: an origin at z = 20 produces the pair 15, 6 at (8, 14).
			// The found origin must be at z of 6 or more for the write to stay in the array.
			for (int zSlot = 0; zSlot < GridControl.WORLD_HEIGHT; zSlot++)
			{
				if (this.slotWidthAndHeightIDs[8, zSlot, 0] != 0)
				{
					//create Double Slot
					this.slotWidthAndHeightIDs[8, zSlot - 6, 0] = 15;
					this.slotWidthAndHeightIDs[8, zSlot - 6, 1] = 6;

					break;
				}
			}
		}

		// Each entry is {x, z, reference id}; entries whose "<id>_data" key is absent from the map
		// data are skipped.
		foreach (object[] t in this.titansToCreate)
		{
			int idTitanRef = (int) t[2];
			int x = (int) t[0];
			int z = (int) t[1];

			if (!MegaManagerAllianceDefense.titansFromMap.ContainsKey(idTitanRef + "_data"))
			{
				continue;
			}

			// The owner is the part of the "<id>_ref" value before the first underscore; the titan
			// counts as mine when it equals the connected user's id.
			string[] split = MegaManagerAllianceDefense.titansFromMap[idTitanRef + "_ref"].Value.Split("_"[0]);
			CreateTitianAlliance(MegaManagerAllianceDefense.titansFromMap[idTitanRef + "_data"].AsObject, x, z, split[0] == ConnectionManager.userID);
		}

		bool needCreateSlot = true;
		for (int x = 0; x < GridControl.WORLD_WIDTH; x++)
		{
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
			{
				// Slots are spawned in the same pass as the tile ids, so registering a slot can
				// rewrite tiles that the loop reaches later.
				if (this.slotWidthAndHeightIDs[x, z, 0] != 0)
				{
					// Create Slot		
					var theSlot = ObjectCreationManager.instance.CreateSlot(this.slotWidthAndHeightIDs[x, z, 0], this.slotWidthAndHeightIDs[x, z, 1], x, z, false);
					needCreateSlot = false;

					theSlot.GetComponent<SlotControl>().registerSlot();
					theSlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();

				}



				int tileID = this.gridIDs[0, x, z];
				switch (tileID)
				{
					case 0:
					case 779:
						break;
					// Tiles of 777 are handed back to this grid object because the objects that
					// owned them were just destroyed.
					case 777:
						this.gridGameObjects[0, x, z] = this.gameObject;
						break;
					// Each 778 tile gets a preview object, so the previews again match the
					// markers.
					case 778:
						GameObject previewObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab, new Vector3(x, 0, z), UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
						this.customUnwalkablesObjects.Add(previewObject);
						break;
					case 7:
						if (!alreadyCreatedDoor && this.doorObject == null)
						{
							int doorArmor = 0;
							if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
							{
								int level = 1;

								if (MegaManagerAllianceDefense.allianceInfo != null)
								{
									level = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
								}

								if (level == 0)
								{
									level = MegaManagerAllianceDefense.allianceInfo["alliance"]["level"].AsInt;
								}
								doorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[level].doorArmor;
							}
							else if (instance.isDefenseEditor)
							{
								doorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
							}
							else if (MegaManagerBattle.instance.isPvP)
							{
								doorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
							}
							else
							{
								doorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
							}

							this.doorObject = ObjectCreationManager.instance.createObject(
								ObjectCreationManager.instance.objects[ObjectCreationManager.DOOR_ID],
								ObjectCreationManager.DOOR_ID,
								DOORS_POSITION[0],
								DOORS_POSITION[1],
								true,
								true,
								"-1",
								doorArmor);

							alreadyCreatedDoor = true;
						}
						break;
					default:
						// Ids from 100000 to 999999 are PvE defending titans: subtracting 100000
						// gives the titansDefending key, so 100003 matches key 3. The PvP path
						// skips them.
						if (this.gridIDs[0, x, z] >= 100000 && this.gridIDs[0, x, z] < 1000000)
						{
							if (!MegaManagerBattle.instance.isPvP)
							{
								foreach (KeyValuePair<int, JSONClass> kvp in GameDataManager.Instance.titansDefending)
								{
									if (kvp.Key.ToString() == (this.gridIDs[0, x, z] - 100000).ToString())
									{
										CreateTitianPve(kvp.Value, x, z, this.gridIDs[0, x, z]);
										break;
									}
								}
							}
						}
						else if (this.gridIDs[0, x, z] >= 10000 && this.gridIDs[0, x, z] < 1000000)
						{
							// Ids from 10000 to 99999 are player titans keyed by id - 10000, so
							// 10012 matches key "12". A matched titan that is not a defender has
							// its tile zeroed instead of being spawned.
							if (this.isDefenseEditor || MegaManagerBattle.instance.isSelfDefenseTest)
							{
								foreach (KeyValuePair<string, Titan> kvp in PlayerManager.Instance.player.completedTitans)
								{
									if (kvp.Key == (this.gridIDs[0, x, z] - 10000).ToString())
									{
										if (kvp.Value.defender)
										{
											CreateTitian(kvp, x, z);
										}
										else
										{
											this.gridIDs[0, x, z] = 0;
										}
										break;
									}
								}
							}
							else if (MegaManagerBattle.instance.isPvP)
							{
								// In PvP against another player the titan comes from the enemy
								// player's roster and is created with the enemy's pilot.
								foreach (KeyValuePair<string, Titan> kvp in GlobalVariables.PvP.ENEMY_PLAYER.titans)
								{
									if (kvp.Key == (this.gridIDs[0, x, z] - 10000).ToString())
									{
										if (kvp.Value.defender)
										{
											CreateTitian(kvp, x, z, true);
										}
										else
										{
											this.gridIDs[0, x, z] = 0;
										}
										break;
									}
								}
							}
						}
						else
						{
							// Remaining ids are objects; the three titan class ids are skipped
							// here because attacking titans are created after the loop by
							// CreateTitians.
							switch (this.gridIDs[0, x, z])
							{
								case (int) ObjectCreationManager.ObjectIds.TANK:
								case (int) ObjectCreationManager.ObjectIds.ARCHER:
								case (int) ObjectCreationManager.ObjectIds.MECHANIC:
									break;
								default:
									// Ids above 1000000 map to a boss titan through
									// TitansAsBossesPveManager and are spawned with the PvE flag,
									// which enlarges them by 1.4.
									if (this.gridIDs[0, x, z] > 1000000)
									{
										int bossId = TitansAsBossesPveManager.GetBossTitanIdBasedOnBigTurretId(this.gridIDs[0, x, z]);

										CreateTitian(new KeyValuePair<string, Titan>("1", MegaManagerBattle.instance.titansBossesManger.bossesTitanes[bossId]), x, z, false, true);
										
									}
									else
									{
										// Plain defenses load through GetDefensePrefab, so the
										// model variant follows the current game mode.
										ObjectCreationManager.instance.createObject(this.GetDefensePrefab(this.gridIDs[0, x, z]), this.gridIDs[0, x, z], x, z, true, true);
									}
									

									break;

							}

							
						}
						break;

				}
			}
		}

		// Attacking titans are limited to the classes the level data allows; PvP always reads the
		// NORMAL mode entry, and an active tutorial allows every class.
		if (!isDefenseEditor)
		{
			bool tank, ranged, support, healer;
			tank = ranged = support = healer = false;

			foreach (TitanClass titanClasse in GameDataManager.Instance.levelGeneratorData[MegaManagerBattle.instance.isPvP ? PVEMode.NORMAL : GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].allowedClasses)
			{
				switch (titanClasse)
				{
					case TitanClass.TANK:
						tank = true;
						break;
					case TitanClass.RANGED:
						ranged = true;
						break;
					case TitanClass.SUPPORT:
						support = true;
						break;
					case TitanClass.HEALER:
						healer = true;
						break;
					default:
						break;
				}
			}

			if (TutorialManager.instance.active)
			{
				tank = true;
				ranged = true;
				support = true;
				healer = true;
			}

			CreateTitians(tank, ranged, support, healer);
		}

		SetStatsManager.ADD_ALL_SKILLS = false;

		// Fallback door for scenarios with no tile holding 7, or where the 7 branch was skipped
		// because a door already existed.
		if (this.doorObject == null)
		{
			int doorArmor = 0;

			if (GlobalVariables.Defense.GO_TO_ALLIANCES || GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
			{
				int level = 1;

				if (MegaManagerAllianceDefense.allianceInfo != null)
				{
					level = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
				}

				if (level == 0)
				{
					level = MegaManagerAllianceDefense.allianceInfo["alliance"]["level"].AsInt;
				}

				doorArmor = GameDataManager.Instance.allianceData.defenseBuildingData[level].doorArmor;
			}
			else if (instance.isDefenseEditor)
			{
				doorArmor = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].doorArmor;
			}
			else if (MegaManagerBattle.instance.isPvP)
			{
				doorArmor = GameDataManager.Instance.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
			}
			else
			{
				doorArmor = (int) GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
			}

			this.doorObject = ObjectCreationManager.instance.createObject(
				ObjectCreationManager.instance.objects[ObjectCreationManager.DOOR_ID],
				ObjectCreationManager.DOOR_ID,
				DOORS_POSITION[0],
				DOORS_POSITION[1],
				true,
				true,
				"-1",
				doorArmor);

			alreadyCreatedDoor = true;
		}

	}

	/// <summary>
	/// Resolves the prefab for defense id through its defense name. Names without turret models
	/// return the base object prefab; others load "turrets/models/" plus the prefab name plus a
	/// suffix for the owning player or PvE level, and retry without the suffix when that load
	/// returns null.
	/// </summary>
	public GameObject GetDefensePrefab(int id)
	{
        string defenseId = DefenseEditorManager.getDefenseNameBasedOnID(id);
        if (!this.defensesModelsIds.Contains(defenseId))
        {
            return ObjectCreationManager.instance.objects[id];
        }

        if (this.isDefenseEditor)
        {
            string prefabString = GameDataManager.Instance.defensesData[defenseId].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseId);
            var prefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + prefabString);
            if (prefab == null)
            {
                prefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseId].prefab);
            }

            return prefab;
        }

        // Alliance war and self-defense tests use the local player's model suffix, and an ordinary
        // PvP attack uses the enemy player's.
        if (MegaManagerBattle.instance.isPvP)
        {
            string prefabString = string.Empty;

            if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                prefabString = GameDataManager.Instance.defensesData[defenseId].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseId);
            }
            else if (MegaManagerBattle.instance.isSelfDefenseTest)
            {
                prefabString = GameDataManager.Instance.defensesData[defenseId].prefab + PlayerManager.Instance.player.GetModelSuffix(defenseId);
            }
            else
            {
                prefabString = GameDataManager.Instance.defensesData[defenseId].prefab + GlobalVariables.PvP.ENEMY_PLAYER.GetModelSuffix(defenseId);
            }

            var prefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + prefabString);
            if (prefab == null)
            {
                prefab = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseId].prefab);
            }

            return prefab;

        }

        string s=GameDataManager.Instance.defensesData[defenseId].prefab + GameDataManager.Instance.GetPVEModelSuffix(defenseId, MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
        var prefabPve = GenericSingleton<CachingLoader>.Instance.Load<GameObject>(
			"turrets/models/" +
			s);
        if (prefabPve == null)
        {
            prefabPve = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + GameDataManager.Instance.defensesData[defenseId].prefab);
        }

        return prefabPve;
	}

	/// <summary>
	/// Spawns each selected titan at tile (0, 0) as the object id of its class, skipping null
	/// entries and disallowed classes, then builds its mech, arms and stats and gives it an empty
	/// skill list.
	/// </summary>
	public void CreateTitians(bool tankAllowed = true, bool rangedAllowed = true, bool supportAllowed = true, bool healerAllowed = true)
	{
		if (GlobalVariables.SELECTED_TITANS != null)
		{
			foreach (Titan t in GlobalVariables.SELECTED_TITANS)
			{
				if (t != null)
				{
					GameObject o = null;
					switch (t.titanClass)
					{
						case TitanClass.TANK:
							if (tankAllowed)
							{
								o = ObjectCreationManager.instance.CreateTitan(t,
									(int)ObjectCreationManager.ObjectIds.TANK, 0, 0);
							}
							break;
						case TitanClass.RANGED:
							if (rangedAllowed)
							{
								o = ObjectCreationManager.instance.CreateTitan(t,
									(int)ObjectCreationManager.ObjectIds.ARCHER, 0, 0);
							}
							break;
						case TitanClass.SUPPORT:
							if (supportAllowed)
							{
								o = ObjectCreationManager.instance.CreateTitan(t,
									(int)ObjectCreationManager.ObjectIds.MECHANIC, 0, 0);
							}
							break;
						// Healers share the MECHANIC object id with support titans;
						// Generate_Mech_Structure still receives the titan's own class.
						case TitanClass.HEALER:
							if (healerAllowed)
							{
								o = ObjectCreationManager.instance.CreateTitan(t,
									(int)ObjectCreationManager.ObjectIds.MECHANIC, 0, 0);
							}
							break;
					}
					
					if (o == null)
					{
						continue;
					}

					o.GetComponent<ObjectID>().titanClass = t;
					Mech mech = o.GetComponent<Mech>();
					mech.Generate_Mech_Structure(t.titanClass);

					SetStatsManager.instance.prepareArmsForTitan(o, t);
					SetStatsManager.instance.setStatsToThisTitan(o.GetComponent<StatsControl>(), t, false);
					SkillsManager.instance.skillsObjects.Add(o, new List<GameObject>());
				}
			}
		}
	}

	/// <summary>
	/// Builds an alliance titan from its JSON: the "class" string picks the object id, the "pilot"
	/// object supplies the pilot, and every pilot key other than "id" becomes a skill level. isMine
	/// is stored on the ObjectID component.
	/// </summary>
	public GameObject CreateTitianAlliance(JSONClass tObj, int x, int z, bool isMine)
	{
		Titan titanO = Titan.CreateForAlliance(tObj);
		GameObject o = null;
		switch (tObj["class"].Value)
		{
			case "tank":
				o = ObjectCreationManager.instance.CreateTitan(titanO,
					(int)ObjectCreationManager.ObjectIds.TANK, x, z, true, true, "1");
				break;
			case "ranged":
				o = ObjectCreationManager.instance.CreateTitan(titanO,
					(int)ObjectCreationManager.ObjectIds.ARCHER, x, z, true, true, "1");
				break;
			case "support":
				o = ObjectCreationManager.instance.CreateTitan(titanO,
					(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, "1");
				break;
			case "healer":
				o = ObjectCreationManager.instance.CreateTitan(titanO,
					(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, "1");
				break;
		}

		PlayerPilot pilot;

		// Pilot data is matched by name against the JSON pilot id; the resulting clone points back
		// at this titan and is added to MegaManagerBattle.pilotsCloned, which is created when
		// null.
		foreach (KeyValuePair<string, PilotData> kvp in GameDataManager.Instance.pilots)
		{
			if (tObj["pilot"]["id"].Value == kvp.Value.name)
			{
				pilot = new PlayerPilot(kvp.Value);
				pilot.skills = new ObmelorDictionary<string, int>();
				foreach (KeyValuePair<string, JSONNode> kvp2 in tObj["pilot"].AsObject)
				{
					if (kvp2.Key == "id")
					{
						continue;
					}
					pilot.skills.Add(kvp2.Key, kvp2.Value.AsInt);
				}
				pilot.bossTitan = titanO;

				if (MegaManagerBattle.pilotsCloned == null)
				{
					MegaManagerBattle.pilotsCloned = new List<PlayerPilot>();
				}
				MegaManagerBattle.pilotsCloned.Add(pilot);
				break;
			}
		}

		// The AI and stats use the titan's own pilot, while the cloned pilot built above is only
		// kept in pilotsCloned.
		PlayerPilot pilotO = titanO.pilot;

		// Only battles get an AI; the pilot name chooses the behaviour class, and any unlisted
		// name falls back to TitanAIBase.
		if (!isDefenseEditor)
		{
			switch (pilotO.name)
			{
				case "pilot_01":
					o.AddComponent<SandorAI>();

					break;

				case "pilot_02":
					o.AddComponent<MinosAI>();

					break;

				case "pilot_03":
					o.AddComponent<UmbraAI>();

					break;

				case "pilot_04":
					o.AddComponent<RayAI>();

					break;

				case "pilot_05":
					o.AddComponent<HekateAI>();

					break;

				case "pilot_06":
					o.AddComponent<TsaAI>();

					break;

				default:
					o.AddComponent<TitanAIBase>();
					break;
			}
		}

		o.GetComponent<ObjectID>().titanClass = titanO;
		o.GetComponent<ObjectID>().isMine = isMine;
		Mech mechO = o.GetComponent<Mech>();
		mechO.Generate_Mech_Structure(titanO.titanClass);

		SetStatsManager.instance.prepareArmsForTitan(o, titanO);
		SetStatsManager.instance.setStatsToThisTitan(o.GetComponent<StatsControl>(), titanO, true, pilotO);

		return o;

    }

    /// <summary>
    /// Spawns a titan from a keyed roster entry at (x, z) and returns it, or null when the entry's
    /// titan is null. isPvp takes the pilot from the enemy player, isPve enlarges the model by 1.4,
    /// and aiId overrides myID only outside play mode.
    /// </summary>
    public GameObject CreateTitian(KeyValuePair<string, Titan> t, int x, int z, bool isPvp = false, bool isPve = false, int aiId = -1)
	{
		if (t.Value != null)
		{
			GameObject o = null;
			switch (t.Value.titanClass)
			{
				case TitanClass.TANK:
					o = ObjectCreationManager.instance.CreateTitan(t.Value,
						(int)ObjectCreationManager.ObjectIds.TANK, x, z, true, true, t.Key);
					break;
				case TitanClass.RANGED:
					o = ObjectCreationManager.instance.CreateTitan(t.Value,
						(int)ObjectCreationManager.ObjectIds.ARCHER, x, z, true, true, t.Key);
					break;
				case TitanClass.SUPPORT:
					o = ObjectCreationManager.instance.CreateTitan(t.Value,
						(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, t.Key);
					break;
				case TitanClass.HEALER:
					o = ObjectCreationManager.instance.CreateTitan(t.Value,
						(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, t.Key);
					break;
			}

			if (isPve)
			{
				o.transform.localScale *= 1.4f;
			}

			PlayerPilot pilot = null;

			if (isPvp)
			{
				pilot = GlobalVariables.PvP.ENEMY_PLAYER.GetPilot(t.Value);
			}
			else
			{
				pilot = t.Value.pilot;
			}

			if (!isDefenseEditor)
			{
				switch (pilot.name)
				{
					case "pilot_01":
						o.AddComponent<SandorAI>();

						break;

					case "pilot_02":
						o.AddComponent<MinosAI>();

						break;

					case "pilot_03":
						o.AddComponent<UmbraAI>();

						break;

					case "pilot_04":
						o.AddComponent<RayAI>();

						break;

					case "pilot_05":
						o.AddComponent<HekateAI>();

						break;

					case "pilot_06":
						o.AddComponent<TsaAI>();
						
						break;
				
					default:
						o.AddComponent<TitanAIBase>();
						break;
				}
			}

			// The editor records each placed defender so its list matches the titans on the map.
			if (isDefenseEditor)
			{
				DefenseEditorManager.instance.defendingTitans.Add(t.Value);
			}

			o.GetComponent<ObjectID>().titanClass = t.Value;
			Mech mech = o.GetComponent<Mech>();
			mech.Generate_Mech_Structure(t.Value.titanClass);

			SetStatsManager.instance.prepareArmsForTitan(o, t.Value);
			SetStatsManager.instance.setStatsToThisTitan(o.GetComponent<StatsControl>(), t.Value, true, pilot);

			if (aiId != -1 && !GlobalVariables.IN_PLAY_MODE)
			{
				o.GetComponent<ObjectID>().myID = aiId;
			}
			Debug.Log(aiId + " | " + !GlobalVariables.IN_PLAY_MODE);
			return o;
		}
		return null;
	}

	/// <summary>
	/// Spawns a PvE defending titan from JSON at (x, z), shrinks it to 0.7 scale and, outside play
	/// mode, gives it the map id so it can be saved back; returns null when the JSON yields no
	/// titan.
	/// </summary>
	public GameObject CreateTitianPve(JSONClass tObj, int x, int z, int id)
	{
		Titan uiTitan = Titan.CreateForPve(tObj);
		if (uiTitan != null)
		{
			GameObject o = null;
			switch (uiTitan.titanClass)
			{
				case TitanClass.TANK:
					o = ObjectCreationManager.instance.CreateTitan(uiTitan,
						(int)ObjectCreationManager.ObjectIds.TANK, x, z, true, true, "1");
					break;
				case TitanClass.RANGED:
					o = ObjectCreationManager.instance.CreateTitan(uiTitan,
						(int)ObjectCreationManager.ObjectIds.ARCHER, x, z, true, true, "1");
					break;
				case TitanClass.SUPPORT:
					o = ObjectCreationManager.instance.CreateTitan(uiTitan,
						(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, "1");
					break;
				case TitanClass.HEALER:
					o = ObjectCreationManager.instance.CreateTitan(uiTitan,
						(int)ObjectCreationManager.ObjectIds.MECHANIC, x, z, true, true, "1");
					break;
			}

			// Unlike the alliance version, the pilot name is the "pilot" value itself and the
			// skills come from a separate "skills" object; MegaManagerBattle.pilotsCloned must
			// already exist, since it is not created here.
			foreach (KeyValuePair<string, PilotData> kvp in GameDataManager.Instance.pilots)
			{
				if (tObj["pilot"].Value == kvp.Value.name)
				{
					PlayerPilot pilot = new PlayerPilot(kvp.Value);
					pilot.bossTitan = uiTitan;
					pilot.skills = new ObmelorDictionary<string, int>();
					foreach (KeyValuePair<string, JSONNode> kvp2 in tObj["skills"].AsObject)
					{
						pilot.skills.Add(kvp2.Key, kvp2.Value.AsInt);
                    }

					MegaManagerBattle.pilotsCloned.Add(pilot);
					break;
				}
			}

			PlayerPilot pilotO = uiTitan.pilot;

			if (!isDefenseEditor)
			{
				switch (pilotO.name)
				{
					case "pilot_01":
						o.AddComponent<SandorAI>();

						break;

					case "pilot_02":
						o.AddComponent<MinosAI>();

						break;

					case "pilot_03":
						o.AddComponent<UmbraAI>();

						break;

					case "pilot_04":
						o.AddComponent<RayAI>();

						break;

					case "pilot_05":
						o.AddComponent<HekateAI>();

						break;

					case "pilot_06":
						o.AddComponent<TsaAI>();
						
						break;
				
					default:
						o.AddComponent<TitanAIBase>();
						break;
				}
			}

			o.GetComponent<ObjectID>().titanClass = uiTitan;
			Mech mechO = o.GetComponent<Mech>();
			mechO.Generate_Mech_Structure(uiTitan.titanClass);

			SetStatsManager.instance.prepareArmsForTitan(o, uiTitan);
			SetStatsManager.instance.setStatsToThisTitan(o.GetComponent<StatsControl>(), uiTitan, true, pilotO);
			
			if (!GlobalVariables.IN_PLAY_MODE)
			{
				o.GetComponent<ObjectID>().myID = id;
			}

            Debug.Log(id);
			o.transform.localScale *= 0.7f;
			return o;
		}
		return null;
	}

	/// <summary>
	/// Queued alliance titans as {x, z, reference id}; filled by the scenario loader and consumed
	/// by recreateScenario.
	/// </summary>
	public List<object[]> titansToCreate;

	/// <summary>
	/// Raw write to any layer with no range or occupancy check, unlike registerMeOnGrid, which
	/// guards layer 0 only.
	/// </summary>
	public void putToLayerGrid(int layerID, int objectID, GameObject objectToPut, int x, int z)
	{
		this.gridIDs[layerID, x, z] = objectID;
		this.gridGameObjects[layerID, x, z] = objectToPut;
	}

	/// <summary>
	/// Claims layer-0 tile (x, z) for an object and reports success. A tile is accepted when it is
	/// in range and either holds 0 or is already owned by the same object; justCheck only tests.
	/// Ids above 100000 take a shared path, and any id matched by no case returns true without
	/// writing.
	/// </summary>
	public bool registerMeOnGrid(int ID, GameObject objectToRegister, int x, int z, bool justCheck = false, StatsControl stats = null)
	{
		if (ID > 100000)
		{
			if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
			{
				//Do Nothing
			}
			else
			{
				return false;
			}

			if (!justCheck)
			{
				this.gridIDs[0, x, z] = ID;
				this.gridGameObjects[0, x, z] = objectToRegister;
			}

			return true;
		}

		int tileID = ID;
		switch (tileID)
		{
			case 777:
				// Unlike the other cases, 777 ignores justCheck and writes on success, and it also
				// refuses a tile holding 7 even when the ownership test passes.
				if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
				{
					if (this.gridIDs[0, x, z] != 7)
					{
						this.gridIDs[0, x, z] = ID;
						this.gridGameObjects[0, x, z] = objectToRegister;
						return true;
					}
					else
					{
						return false;
					}

				}
				else
				{
					return false;
				}
			case 779:
			case 778:
				if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
				{
					//Do Nothing
				}
				else
				{
					return false;
				}

				if (!justCheck)
				{
					this.gridIDs[0, x, z] = ID;
					this.gridGameObjects[0, x, z] = objectToRegister;
				}
				break;
			case (int)ObjectCreationManager.ObjectIds.TANK:
			case (int)ObjectCreationManager.ObjectIds.ARCHER:
			case (int)ObjectCreationManager.ObjectIds.MECHANIC:
				if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
				{
					//Do Nothing
				}
				else
				{
					return false;
				}

				if (!justCheck)
				{
					this.gridIDs[0, x, z] = ID;
					this.gridGameObjects[0, x, z] = objectToRegister;
				}
				break;
			case (int)ObjectCreationManager.ObjectIds.WALL:
			case (int)ObjectCreationManager.ObjectIds.BRIDGE:
			case (int)ObjectCreationManager.ObjectIds.DOOR:
			case 4:
			case (int)ObjectCreationManager.ObjectIds.ROCK_1:
			case (int)ObjectCreationManager.ObjectIds.ROCK_2:
			case (int)ObjectCreationManager.ObjectIds.ROCK_3:
			case (int)ObjectCreationManager.ObjectIds.FLAMETURRET:
			case (int)ObjectCreationManager.ObjectIds.TREE_1:
			case (int)ObjectCreationManager.ObjectIds.TREE_2:
			case (int)ObjectCreationManager.ObjectIds.GOLD_TOWER:
			case (int)ObjectCreationManager.ObjectIds.SPIKES:
				if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
				{
					//Do Nothing
				}
				else
				{
					return false;
				}

				if (!justCheck)
				{
					this.gridIDs[0, x, z] = ID;
					this.gridGameObjects[0, x, z] = objectToRegister;
				}
				break;
			// In play mode a slot claims the 3x3 block centred on (x, z): all in-range cells are
			// checked before any is written, so a failure leaves the grid unchanged. Cells off the
			// map are skipped, so a slot at (0, 5) claims six cells.
			case (int)ObjectCreationManager.ObjectIds.SLOT_SMALL:
			case (int)ObjectCreationManager.ObjectIds.SLOT_MEDIUM:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG2:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG3:
			case (int)ObjectCreationManager.ObjectIds.SLOT_HQ:

				//If In-play mode, Slots occupy 3x3 cells 
				if (!GlobalVariables.IN_PLAY_MODE)
				{
					if (Tools.CheckIfTileInRange(x, z) && (this.gridIDs[0, x, z] == 0 || objectToRegister == this.gridGameObjects[0, x, z]))
					{
						//Do Nothing
					}
					else
					{
						return false;
					}

					if (!justCheck)
					{
						this.gridIDs[0, x, z] = ID;
						this.gridGameObjects[0, x, z] = objectToRegister;
					}
				}
				else
				{
					for (int xx = -1; xx <= 1; xx++)
					{
						for (int zz = -1; zz <= 1; zz++)
						{
							if (Tools.CheckIfTileInRange(x + xx, z + zz))
							{
								if (Tools.CheckIfTileInRange(x + xx, z + zz) && (this.gridIDs[0, x + xx, z + zz] == 0 || objectToRegister == this.gridGameObjects[0, x + xx, z + zz]))
								{
									//Do Nothing
								}
								else
								{
									return false;
								}
							}
						}
					}

					for (int xx = -1; xx <= 1; xx++)
					{
						for (int zz = -1; zz <= 1; zz++)
						{
							if (Tools.CheckIfTileInRange(x + xx, z + zz))
							{
								if (!justCheck)
								{
									this.gridIDs[0, x + xx, z + zz] = ID;
									this.gridGameObjects[0, x + xx, z + zz] = objectToRegister;
								}
							}
						}
					}
				}
				break;
		}

		return true;
	}

	/// <summary>
	/// Frees tile (x, z) by id, ignoring out-of-range tiles; marker ids are cleared only while the
	/// tile still holds the same marker, and static objects are cleared without an ownership check.
	/// </summary>
	public void unregisterMeFromGrid(int ID, int x, int z, StatsControl stats = null)
	{
		if (!Tools.CheckIfTileInRange(x, z))
		{
			return;
		}

		if (ID > 100000)
		{
			this.gridIDs[0, x, z] = 0;
			this.gridGameObjects[0, x, z] = null;
			return;
		}

		int tileID = ID;
		switch (tileID)
		{
			case 779:
				if (this.gridIDs[0, x, z] == 779)
				{
					this.gridIDs[0, x, z] = 0;
					this.gridGameObjects[0, x, z] = null;
				}
				break;
			case 778:
				if (this.gridIDs[0, x, z] == 778)
				{
					this.gridIDs[0, x, z] = 0;
					this.gridGameObjects[0, x, z] = null;
				}
				break;
			case 777:
				if (this.gridIDs[0, x, z] == 777)
				{
					this.gridIDs[0, x, z] = 0;
					this.gridGameObjects[0, x, z] = null;
				}
				break;
			case (int)ObjectCreationManager.ObjectIds.TANK:
			case (int)ObjectCreationManager.ObjectIds.ARCHER:
			case (int)ObjectCreationManager.ObjectIds.MECHANIC:
				// Titans are cleared only while they still own the tile, so a titan that has
				// already moved leaves its new owner alone; stats must be non-null for these ids.
				if (this.gridGameObjects[0, x, z] == stats.gameObject)
				{
					this.gridIDs[0, x, z] = 0;
					this.gridGameObjects[0, x, z] = null;
				}
				break;
			case (int)ObjectCreationManager.ObjectIds.WALL:
			case (int)ObjectCreationManager.ObjectIds.BRIDGE:
			case (int)ObjectCreationManager.ObjectIds.DOOR:
			case 4:
			case (int)ObjectCreationManager.ObjectIds.ROCK_1:
			case (int)ObjectCreationManager.ObjectIds.ROCK_2:
			case (int)ObjectCreationManager.ObjectIds.ROCK_3:
			case (int)ObjectCreationManager.ObjectIds.FLAMETURRET:
			case (int)ObjectCreationManager.ObjectIds.TREE_1:
			case (int)ObjectCreationManager.ObjectIds.TREE_2:
			case (int)ObjectCreationManager.ObjectIds.GOLD_TOWER:
			case (int)ObjectCreationManager.ObjectIds.SPIKES:
				this.gridIDs[0, x, z] = 0;
				this.gridGameObjects[0, x, z] = null;
				break;
			// Mirrors registration: outside play mode only the centre tile is freed, in play mode
			// the in-range cells of the 3x3 block.
			case (int)ObjectCreationManager.ObjectIds.SLOT_SMALL:
			case (int)ObjectCreationManager.ObjectIds.SLOT_MEDIUM:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG2:
			case (int)ObjectCreationManager.ObjectIds.SLOT_BIG3:
			case (int)ObjectCreationManager.ObjectIds.SLOT_HQ:
				//If In-play mode, Slots occupy 3x3 cells 
				if (!GlobalVariables.IN_PLAY_MODE)
				{
					this.gridIDs[0, x, z] = 0;
					this.gridGameObjects[0, x, z] = null;
				}
				else
				{
					for (int xx = -1; xx <= 1; xx++)
					{
						for (int zz = -1; zz <= 1; zz++)
						{
							if (Tools.CheckIfTileInRange(x + xx, z + zz))
							{
								this.gridIDs[0, x + xx, z + zz] = 0;
								this.gridGameObjects[0, x + xx, z + zz] = null;
							}
						}
					}
				}
				break;
		}
	}
}
