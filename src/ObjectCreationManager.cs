/*
 * Spawns the battle grid's titans, defenses, doors, obstacles and slots, and keeps static
 * per-scene lists that other code reads to find and count them. Awake installs the instance and
 * fresh lists, and OnDestroy empties them and hands every titan it spawned back to CachingLoader.
 * CreateTitan and createObject place an object at a grid cell, stamp its ObjectID, optionally
 * register it in GridControl, and sort it into the attacker, defense, mine, laser wall or
 * invisible tower lists as BattleObject wrappers. The obstacle and slot methods pick prefabs and
 * ground textures by the environment from GetEnviroType, swapping scene pieces to match it.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the components of one spawned object, fetched once at construction. Components the object
/// lacks are left null, but it must carry an ObjectID, since the constructor writes into it.
/// </summary>
public class BattleObject {
    public GameObject obj;
    public BattleComponent battleComponent;
    public StatsControl statsControl;
    public MoveAndSelectComponent moveAndSelectComponent;
    public ObjectID objectId;
    public DefensesBehaviour defenseBehaviour;
    public Transform transform;

    public TitansPilotComponent titansPilotComponent;

    public BattleObject(GameObject obj) {
        this.obj = obj;
        this.battleComponent = obj.GetComponent<BattleComponent>();
        this.statsControl = obj.GetComponent<StatsControl>();
        this.moveAndSelectComponent = obj.GetComponent<MoveAndSelectComponent>();
        this.objectId = obj.GetComponent<ObjectID>();
        this.defenseBehaviour = obj.GetComponent<DefensesBehaviour>();
        this.transform = obj.GetComponent<Transform>();
        this.titansPilotComponent = obj.GetComponent<TitansPilotComponent>();

        // Back-reference so code holding only the ObjectID can reach this wrapper. Each new
        // wrapper overwrites it, so an object wrapped twice (an invisible tower goes into both
        // ALL_DEFENSES and ALL_INVISIBLE_TOWERS in createObject) points at the last wrapper made.
        this.objectId.myBattleObject = this;
    }
}


/// <summary>
/// Remembers a titan spawned by CreateTitan with the uri and key it was loaded under, so OnDestroy
/// can release it through CachingLoader with the same pair.
/// </summary>
public class TitanUriSubKey {
    public GameObject go;
    public string uri, key;
}


public class ObjectCreationManager : MonoBehaviour {

	// The grid ids of the map's objects: the titans' (ObjectID), the wall's and doors' ids, and ids of their own for the rest; none is 4 or 777-779.
	public enum ObjectIds { WALL = 1, TANK = 5, DOOR = 7, ARCHER = 11, MECHANIC = 12, BRIDGE = 30, ROCK_1, ROCK_2, ROCK_3, FLAMETURRET, TREE_1, TREE_2, GOLD_TOWER, SPIKES, SLOT_SMALL, SLOT_MEDIUM, SLOT_BIG, SLOT_BIG2, SLOT_BIG3, SLOT_HQ }

	public List<TitanUriSubKey> listTitans = new List<TitanUriSubKey>();

	/// <summary>
	/// Runs at scene teardown: empties the shared static lists and this instance's lists, passes
	/// them to CleanUpUtils, drops the static handle and releases the titans.
	/// </summary>
	private void OnDestroy()
    {
        if(ObjectCreationManager.ALL_OBJECTS_ON_GRID != null)
            ObjectCreationManager.ALL_OBJECTS_ON_GRID.Clear();

        if(ObjectCreationManager.ALL_TITANS_ON_GRID != null)
            ObjectCreationManager.ALL_TITANS_ON_GRID.Clear();

        if(ObjectCreationManager.ALL_DESTROYED_TITANS != null)
            ObjectCreationManager.ALL_DESTROYED_TITANS.Clear();

        if(ObjectCreationManager.ALL_LASER_WALLS != null)
            ObjectCreationManager.ALL_LASER_WALLS.Clear();

        if(ObjectCreationManager.ALL_DEFENSES != null)
            ObjectCreationManager.ALL_DEFENSES.Clear();

        if(ObjectCreationManager.ALL_MINES != null)
            ObjectCreationManager.ALL_MINES.Clear();

        if(ObjectCreationManager.ALL_INVISIBLE_TOWERS != null)
            ObjectCreationManager.ALL_INVISIBLE_TOWERS.Clear();

        if(ObjectCreationManager.ALL_INVISIBLE_TOWERS != null)
            ObjectCreationManager.ALL_INVISIBLE_TOWERS.Clear();
        
        if(this.customObstaclesObjects != null)
            this.customObstaclesObjects.Clear();

        if(this.slotsObjects != null)
            this.slotsObjects.Clear();

        CleanUpUtils.CleanUp(ref this.objects);
        CleanUpUtils.CleanUp(ref this.obstaclesPrefabs);
        CleanUpUtils.CleanUp(ref this.groundTexturesHolder);
        CleanUpUtils.CleanUp(ref this.groundTexturesNormalHolder);
        CleanUpUtils.CleanUp(ref this.doors);
        CleanUpUtils.CleanUp(ref this.slotsObjects);
        CleanUpUtils.CleanUp(ref this.customObstaclesObjects);

        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_OBJECTS_ON_GRID);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_TITANS_ON_GRID);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_DESTROYED_TITANS);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_DEFENSES);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_LASER_WALLS);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_MINES);
        CleanUpUtils.CleanUp(ref ObjectCreationManager.ALL_INVISIBLE_TOWERS);
		
		// The static handle is cleared only if it still points here, so a newer manager whose
		// Awake already ran keeps its registration.
		if(ObjectCreationManager.instance == this) {
			ObjectCreationManager.instance = null;
		}

		// Each titan is released through CachingLoader under its creation uri and key, with the
		// last flag true only for a non-empty key; entries whose GameObject is already gone are
		// skipped.
		for(int i = 0, count = this.listTitans.Count; i < count; i++) {
			TitanUriSubKey titan = this.listTitans[i];
			if(titan != null && titan.go != null) {
			    if(GenericSingleton<CachingLoader>.Instance != null) {
			        GenericSingleton<CachingLoader>.Instance.Destroy(titan.uri, titan.key, null, false, false, !string.IsNullOrEmpty(titan.key));
			    }
			    titan.go = null;
			}
		}
		this.listTitans.Clear();
	}
    
    /// <summary>
    /// Sets the static instance and replaces every static list with a new empty one, so no entries
    /// carry over from an earlier manager. The old lists are emptied first, which also empties them
    /// for any code still holding a reference.
    /// </summary>
    private void Awake()
    {
        ObjectCreationManager.instance = this;

        if(ObjectCreationManager.ALL_OBJECTS_ON_GRID != null)
            ObjectCreationManager.ALL_OBJECTS_ON_GRID.Clear();

        if(ObjectCreationManager.ALL_TITANS_ON_GRID != null)
            ObjectCreationManager.ALL_TITANS_ON_GRID.Clear();

        if(ObjectCreationManager.ALL_DESTROYED_TITANS != null)
            ObjectCreationManager.ALL_DESTROYED_TITANS.Clear();

        if(ObjectCreationManager.ALL_LASER_WALLS != null)
            ObjectCreationManager.ALL_LASER_WALLS.Clear();

        if(ObjectCreationManager.ALL_DEFENSES != null)
            ObjectCreationManager.ALL_DEFENSES.Clear();

        if(ObjectCreationManager.ALL_MINES != null)
            ObjectCreationManager.ALL_MINES.Clear();

        if(ObjectCreationManager.ALL_INVISIBLE_TOWERS != null)
            ObjectCreationManager.ALL_INVISIBLE_TOWERS.Clear();

        if(ObjectCreationManager.ALL_INVISIBLE_TOWERS != null)
            ObjectCreationManager.ALL_INVISIBLE_TOWERS.Clear();
        
        if(this.customObstaclesObjects != null)
            this.customObstaclesObjects.Clear();

        if(this.slotsObjects != null)
            this.slotsObjects.Clear();
        
        ObjectCreationManager.ALL_OBJECTS_ON_GRID = new List<GameObject>();
        ObjectCreationManager.ALL_TITANS_ON_GRID = new List<BattleObject>();
        ObjectCreationManager.ALL_DESTROYED_TITANS = new List<GameObject>();
        ObjectCreationManager.ALL_LASER_WALLS = new List<BattleObject>();
        ObjectCreationManager.ALL_DEFENSES = new List<BattleObject>();
        ObjectCreationManager.ALL_MINES = new List<GameObject>();
        ObjectCreationManager.ALL_INVISIBLE_TOWERS = new List<BattleObject>();
        
        this.customObstaclesObjects = new List<GameObject>();
        this.slotsObjects = new List<GameObject>();
    }


    /// <summary>
    /// Counts defenses whose GameObject still exists, leaving out doors, walls, laser walls and
    /// both invisible tower ids, then adds the full size of ALL_INVISIBLE_TOWERS. Destroyed
    /// invisible towers still count here, unlike in GetNumberOfRemaningDefenses.
    /// </summary>
    public int GetNumberOfAllDefenses()
    {
        int result = 0;
        for(int i = 0, count = ObjectCreationManager.ALL_DEFENSES.Count; i < count; i++) {
            BattleObject player = ObjectCreationManager.ALL_DEFENSES[i];
            // The obj check uses Unity's overloaded comparison, so a destroyed GameObject fails it
            // even though the list still holds its wrapper.
            if(player != null && player.obj != null && player.objectId.myID != DOOR_ID && player.objectId.myID != INVISIBLE_TOWER_ID && player.objectId.myID != WALL_ID 
                && player.objectId.myID != LASER_WALL_ID && player.objectId.myID != INVISIBLE_TOWER_BIG_ID) {
                result++;
            }
        }

        return result + ObjectCreationManager.ALL_INVISIBLE_TOWERS.Count;
    }

    /// <summary>
    /// Same filter as GetNumberOfAllDefenses, but invisible towers count only while their
    /// GameObject exists. Example: 5 live cannons, 1 destroyed cannon and 2 invisible towers with 1
    /// destroyed give 7 there and 6 here.
    /// </summary>
    public int GetNumberOfRemaningDefenses()
    {
        int cont = 0;
        for(int i = 0, count = ObjectCreationManager.ALL_DEFENSES.Count; i < count; i++) {
            BattleObject player = ObjectCreationManager.ALL_DEFENSES[i];
            if(player != null && player.obj != null && player.objectId.myID != DOOR_ID && player.objectId.myID != INVISIBLE_TOWER_ID && player.objectId.myID != WALL_ID
                && player.objectId.myID != LASER_WALL_ID && player.objectId.myID != INVISIBLE_TOWER_BIG_ID) {
                cont++;
            }
        }

        for(int i = 0, count = ObjectCreationManager.ALL_INVISIBLE_TOWERS.Count; i < count; i++) {
            BattleObject player = ObjectCreationManager.ALL_INVISIBLE_TOWERS[i];
            if(player != null && player.obj != null) {
                cont++;
            }
        }
        
        return cont;
    }

    /// <summary>
    /// Counts ALL_DEFENSES entries with ENERGY_GENERATOR_ID whose GameObject still exists; zero
    /// when there are none.
    /// </summary>
    public int GetNumberOfRemaningEnergyGeneratorsBlehYupii()
    {
        int cont = 0;
        for(int i = 0, count = ObjectCreationManager.ALL_DEFENSES.Count; i < count; i++) {
            BattleObject player = ObjectCreationManager.ALL_DEFENSES[i];
            if(player != null && player.obj != null && player.objectId.myID == ENERGY_GENERATOR_ID) {
                cont++;
            }
        }
        
        return cont;
    }

    /// <summary>
    /// Loads a titan model through Utils.InstantiateTitan, places it at cell (x, z) at height 0 and
    /// stamps its ObjectID with ID, the cell's unique id from GridControl and the Titan. x and z
    /// must lie inside the GridControl arrays.
    /// </summary>
    public GameObject CreateTitan(Titan t, int ID, int x, int z, bool putIntoAllObjectsArray = false, bool registerOnGridGameObject = false, string aiTitanId = "-1", int armorDoor  = 1) {
        // Cache key unique per cell, e.g. x 3 and z 4 end it in "3_4"; it is stored with the uri
        // in listTitans so OnDestroy can release the same entry.
        string key = "createTitancreateTitan" + x + "_" + z;
        string uri;
        GameObject titanGo;

		Utils.InstantiateTitan(null, t.titanData, out titanGo, out uri, key, null);

	    var sub = new TitanUriSubKey();
	    sub.go = titanGo;
	    sub.uri = uri;
	    sub.key = key;
		this.listTitans.Add(sub);
		
        titanGo.transform.position = new Vector3((float)x, 0.0f, (float)z); ;
        titanGo.GetComponent<ObjectID>().myID = ID;
		titanGo.GetComponent<ObjectID>().uniqueId = GridControl.instance.gridUniqueIDs[0, x, z];
        titanGo.GetComponent<ObjectID>().titanClass = t;

        // Any aiTitanId other than "-1" makes the object a defender (attacker false) and shrinks
        // its mesh BoxCollider to 0.6 of its size, e.g. 1x1x1 to 0.6x0.6x0.6. The object needs a
        // "mesh" child with a BoxCollider or this throws.
        if(aiTitanId != "-1") {
            titanGo.GetComponent<BattleComponent>().attacker = false;
            titanGo.transform.Find("mesh").GetComponent<BoxCollider>().size *= 0.6f;
        }

        // Enables every MonoBehaviour on the root object; behaviours on children are untouched.
        MonoBehaviour[] mBehaviours = titanGo.GetComponents<MonoBehaviour>();
        for(int i = 0; i < mBehaviours.Length; i++) {
            mBehaviours[i].enabled = true;
        }

        // In the defense editor or outside play mode, defense ids have their Animator turned off
        // so the model does not animate.
        if((GridControl.instance.isDefenseEditor || !GlobalVariables.IN_PLAY_MODE) && Tools.IsTheIdDefense(ID) && titanGo.GetComponent<Animator>() != null) {
           titanGo.GetComponent<Animator>().enabled = false;
        }

        // For defenses placed in the editor (no AI id), the editor's display name is looked up
        // from ID and the click collider is flattened to 0.01 deep on z.
        if(GridControl.instance.isDefenseEditor && aiTitanId == "-1") {
            titanGo.GetComponent<ObjectID>().defenseName = DefenseEditorManager.getDefenseNameBasedOnID(ID);
            Vector3 boxCollSize = titanGo.transform.Find("mesh").GetComponent<BoxCollider>().size;
            titanGo.transform.Find("mesh").GetComponent<BoxCollider>().size = new Vector3(boxCollSize.x, boxCollSize.y, 0.01f);//Añadido para arreglar el bug de el tamaño de la zona click de la defensa
        }

        if(putIntoAllObjectsArray) {
            ObjectCreationManager.ALL_OBJECTS_ON_GRID.Add(titanGo);
        }
        
        // Registers the object with GridControl and stores it in layer 0 of gridGameObjects at (x,
        // z); only AI-owned objects also write ID into gridIDs here.
        if(registerOnGridGameObject) {
            GridControl.instance.registerMeOnGrid(ID, titanGo, x, z);
            GridControl.instance.gridGameObjects[0, x, z] = titanGo;
            if(aiTitanId != "-1")
                GridControl.instance.gridIDs[0, x, z] = ID;
        }

        // Attackers go to ALL_TITANS_ON_GRID and return at once, so they never reach ALL_DEFENSES.
        // Heavy mines and slow-down areas break out of both switches and land in no list.
        switch(ID) {
            case MINE_HEAVY_ID:
            case MODULAR_AREA_SLOW_DOWN_ID: 
                break;
            default:
                if(titanGo.GetComponent<BattleComponent>().attacker) {
                    Debug.LogFormat("<color=cyan>Creamos!</color>");
                    ObjectCreationManager.ALL_TITANS_ON_GRID.Add(new BattleObject(titanGo));
                    return titanGo;
                }
                break;
        }
        
        // Reached only by non-attackers, each wrapped into ALL_DEFENSES.
        switch(ID) {
            case MINE_HEAVY_ID:
            case MODULAR_AREA_SLOW_DOWN_ID: 
                break;
            default:
                ObjectCreationManager.ALL_DEFENSES.Add(new BattleObject(titanGo));
                break;
        }
        
		return titanGo;
    }

    /// <summary>
    /// Same placement, stamping and registration steps as CreateTitan, but for a prefab loaded
    /// through ObjectsInstantiator, with door prefab selection and further list sorting. It does
    /// not return after adding an attacker; the defense branch below rejects attackers instead.
    /// </summary>
    public GameObject createObject(GameObject prefab, int ID, int x, int z, bool putIntoAllObjectsArray, bool registerOnGridGameObject, string aiTitanId = "-1", int armorDoor  = 1) {
        // Alliance doors, in the editor's alliance mode or in an alliance war, always use
        // doors[3]; other doors pick a prefab from armorDoor.
        if(GridControl.instance.isDefenseEditor && GlobalVariables.Defense.GO_TO_ALLIANCES && ID == DOOR_ID) {
            prefab = doors[3];
        } else if(GlobalVariables.PvP.ALLIANCE_WAR_BATTLE && ID == DOOR_ID) {
            prefab = doors[3];
        } else if(ID == DOOR_ID) {
            var _values = GameDataManager.Instance.turretModels["door"].values;
            int _doorArmor = 0;
            _doorArmor = armorDoor;

            // _doorId counts the "door" turret model thresholds that armorDoor reaches, stopping
            // at the first one above it. With thresholds 0, 100, 200, 300: armor 50 gives 1 and
            // doors[0]; armor 150 gives 2 and doors[1]; armor 500 gives 4, clamped to 3, and
            // doors[2]. doors[3] is thus left to the alliance cases.
            int _doorId = 0;
            foreach (var value in _values) {
                if (_doorArmor < value)
                    break;
                _doorId++;
            }
        
            if (_doorId < 2) {
                prefab = doors[0];
            } else {
                if (_doorId >= 4)
                    _doorId = 3;
                prefab = doors[_doorId - 1];
            }
        }
        
		// Loaded at the cell with the prefab's own rotation; the prefab must carry ObjectID and
		// BattleComponent, both read below.
		var myInitObject = ObjectsInstantiator.LoadObject(prefab, new Vector3((float) x, 0.0f, (float) z),
			prefab.transform.rotation);
        myInitObject.GetComponent<ObjectID>().myID = ID;
		myInitObject.GetComponent<ObjectID>().uniqueId = GridControl.instance.gridUniqueIDs[0, x, z];

        if(aiTitanId != "-1") {
            myInitObject.GetComponent<BattleComponent>().attacker = false;
            myInitObject.transform.Find("mesh").GetComponent<BoxCollider>().size *= 0.6f;
        }

        MonoBehaviour[] mBehaviours = myInitObject.GetComponents<MonoBehaviour>();
        for(int i = 0; i < mBehaviours.Length; i++) {
            mBehaviours[i].enabled = true;
        }

        if((GridControl.instance.isDefenseEditor || !GlobalVariables.IN_PLAY_MODE) && Tools.IsTheIdDefense(ID) && myInitObject.GetComponent<Animator>() != null) {
           myInitObject.GetComponent<Animator>().enabled = false;
        }

        // Editor doors are not clickable: the mesh collider is turned off, and outside alliance
        // mode the "AddtitionalColliders" child is hidden as well.
        if(GridControl.instance.isDefenseEditor && GlobalVariables.Defense.GO_TO_ALLIANCES && ID == DOOR_ID) {
            myInitObject.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        } else if(ID == DOOR_ID && GridControl.instance.isDefenseEditor) {
            myInitObject.transform.Find("AddtitionalColliders").gameObject.SetActive(false);
            myInitObject.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        }

        if( GridControl.instance.isDefenseEditor && aiTitanId == "-1") {
            myInitObject.GetComponent<ObjectID>().defenseName = DefenseEditorManager.getDefenseNameBasedOnID(ID);
            Vector3 boxCollSize = myInitObject.transform.Find("mesh").GetComponent<BoxCollider>().size;
            myInitObject.transform.Find("mesh").GetComponent<BoxCollider>().size = new Vector3(boxCollSize.x, boxCollSize.y, 0.01f);//Añadido para arreglar el bug de el tamaño de la zona click de la defensa
        }

        if(putIntoAllObjectsArray) {
            ObjectCreationManager.ALL_OBJECTS_ON_GRID.Add(myInitObject);
        }
        
        if(registerOnGridGameObject) {
            GridControl.instance.registerMeOnGrid(ID, myInitObject, x, z);
            GridControl.instance.gridGameObjects[0, x, z] = myInitObject;

            if(aiTitanId != "-1")
                GridControl.instance.gridIDs[0, x, z] = ID;
        }

        // Attackers are wrapped into ALL_TITANS_ON_GRID; heavy mines and slow-down areas never
        // are.
        switch(ID) {
            case MINE_HEAVY_ID:
            case MODULAR_AREA_SLOW_DOWN_ID: 
                break;
            default:
                if(myInitObject.GetComponent<BattleComponent>().attacker) {
                    ObjectCreationManager.ALL_TITANS_ON_GRID.Add(new BattleObject(myInitObject));
                }
                break;
        }
        
        // Heavy mines are kept as raw GameObjects in ALL_MINES, slow-down areas in no list, and
        // every other non-attacker in ALL_DEFENSES.
        switch(ID) {
            case MINE_HEAVY_ID:
            case MODULAR_AREA_SLOW_DOWN_ID: 
                if(ID == MINE_HEAVY_ID) {
                    ObjectCreationManager.ALL_MINES.Add(myInitObject);
                }
                break;
            default:
                if(!myInitObject.GetComponent<BattleComponent>().attacker) {
                    ObjectCreationManager.ALL_DEFENSES.Add(new BattleObject(myInitObject));
                }
                break;
        }

        // Invisible towers and laser walls get a second wrapper in their own lists on top of the
        // ALL_DEFENSES entry, which is why the counting methods skip invisible tower ids in the
        // ALL_DEFENSES loop and add ALL_INVISIBLE_TOWERS on their own.
        if(ID == INVISIBLE_TOWER_ID || ID == INVISIBLE_TOWER_BIG_ID) {
            ObjectCreationManager.ALL_INVISIBLE_TOWERS.Add(new BattleObject(myInitObject));
        }

        if(ID == LASER_WALL_ID) {
            ObjectCreationManager.ALL_LASER_WALLS.Add(new BattleObject(myInitObject));
        }
            
        return myInitObject;
    }

    /// <summary>
    /// Handle to the live manager, set in Awake; CreateSlot reaches the slot list through it.
    /// </summary>
    public static ObjectCreationManager instance;

    /// <summary>
    /// Shared per-scene registries filled by CreateTitan and createObject; they are recreated in
    /// Awake and emptied in OnDestroy, so they hold data only while a manager exists.
    /// </summary>
    public static List<GameObject>      ALL_OBJECTS_ON_GRID;
    public static List<BattleObject>    ALL_TITANS_ON_GRID;
    public static List<GameObject>      ALL_DESTROYED_TITANS;
    public static List<BattleObject>    ALL_DEFENSES;
    public static List<BattleObject>    ALL_LASER_WALLS;
    public static List<GameObject>      ALL_MINES;
    public static List<BattleObject>    ALL_INVISIBLE_TOWERS;

    /// <summary>
    /// Grid ids matched against ObjectID.myID by the switches and counters above. WALL_ID, DOOR_ID
    /// and the three titan ids share their values with WALL, DOOR, TANK, ARCHER and MECHANIC in
    /// ObjectIds.
    /// </summary>
    public const int EMPTY_ID = 0;
    public const int WALL_ID = 1;
    public const int MORTAR_ID = 2;
    public const int MISSILE_ID = 3;
    public const int CANNON_ID = 4;

    public const int INVISIBLE_TOWER_ID = 8;
    public const int ENERGY_TOWER_ID = 9;
    public const int MINE_HEAVY_ID = 10;
    
    public const int POWER_BUILDING_EXTRA_DPS_ID = 13;
    public const int POWER_BUILDING_EXTRA_SHIELD_ID = 14;

    public const int LASER_WALL_ID = 15;
    public const int MODULAR_AREA_SLOW_DOWN_ID = 16;

    public const int MORTAR_BIG_ID = 17;
    public const int MISSILE_BIG_ID = 18;
    public const int CANNON_BIG_ID = 19;
    
    public const int INVISIBLE_TOWER_BIG_ID = 20;
    
    public const int ENERGY_TOWER_BIG_ID = 21;
    public const int ENERGY_TOWER_BIG_ID_02 = 22;

    public const int ENERGY_GENERATOR_ID = 23;

    public const int TITAN_TANK_ID = 5;
   
    public const int TITAN_RANGE_ID = 11;
    public const int TITAN_SUPPORT_ID = 12;
    
    public const int DOOR_ID = 7;

    public const int UNWALKABLE_ID = 777;
    public const int UNWALKABLE_CUSTOM_ID = 778;
    public const int TOWERS_AREA_ID = 779;

    /// <summary>
    /// Indexed by the EnviroTypes value in ConvertThisSlot: one diffuse and one normal texture per
    /// environment.
    /// </summary>
    public TextureHolder[] groundTexturesHolder;
    public TextureHolder[] groundTexturesNormalHolder;

    /// <summary>
    /// Grouped three per environment, consecutive by EnviroTypes value; within each group, entries
    /// 0, 1 and 2 are the ones SwapThisObstacle uses for 1x1, 2x1 and 2x2 obstacles.
    /// </summary>
    public GameObject[] obstaclesPrefabs;

    public GameObject[] objects;
    /// <summary>
    /// Door prefabs: 0 to 2 chosen by armor in createObject, 3 for alliance doors.
    /// </summary>
    public GameObject[] doors;

    /// <summary>
    /// Slot and placed-obstacle instances, recreated in Awake; CreateSlot fills the slot list, and
    /// CreateObstacle and SwapThisObstacle maintain the obstacle list.
    /// </summary>
    public List<GameObject> slotsObjects;
    public List<GameObject> customObstaclesObjects;

    public List<string> listTitansUri = new List<string>();

    /// <summary>
    /// Places an obstacle at (posX, posZ) with the given Euler rotation and scale, using prefab
    /// index ID - 5 shifted by three per EnviroTypes value; e.g. ID 6 in the environment with value
    /// 2 uses obstaclesPrefabs[7]. GRASS and any type not listed keep ID - 5.
    /// </summary>
    public GameObject CreateObstacle(int ID, float posX, float posZ, float rotX, float rotY, float rotZ, float scaleX, float scaleY, float scaleZ) {
        GameObject obstacle = obstaclesPrefabs[ID - 5];
        EnviroTypes eType = GetEnviroType();
        switch(eType) {
            case EnviroTypes.GRASS: break;
            case EnviroTypes.CRYSTAL: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
            case EnviroTypes.CRYSTAL_EVO_1: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
            case EnviroTypes.GRASS_EVO_1: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
            case EnviroTypes.ALLIANCE: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
            case EnviroTypes.LAVA: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
            case EnviroTypes.THUNDRA: obstacle = obstaclesPrefabs[ID - 5 + ((int)eType * 3)]; break;
        }
        GameObject myInitObject = ObjectsInstantiator.LoadObject(obstacle, new Vector3(posX, 0.0f, posZ), obstacle.transform.rotation);

        // In the defense editor it is parented to "MainRoot", which CheckObstaclesAndSlotsAndSwap
        // later scans.
        if(GridControl.instance.isDefenseEditor) {
            GameObject mainRoot = GameObject.Find("MainRoot");
            myInitObject.transform.SetParent(mainRoot.transform);
        }
        
        myInitObject.transform.rotation = Quaternion.Euler(new Vector3(rotX, rotY, rotZ));
        myInitObject.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

        // The mesh is shifted by 0.25 per unit of scale beyond 1 on x and z, e.g. scale 3 gives
        // +0.5. Every other child is set to the mesh's unshifted position plus that offset before
        // the mesh itself moves; moving the mesh first would add the offset twice.
        foreach(Transform child in myInitObject.transform) {
            if(child.name == "mesh") {
                continue;
            }
            child.localPosition = new Vector3(myInitObject.transform.Find("mesh").localPosition.x + 0.25f * (scaleX - 1), myInitObject.transform.Find("mesh").localPosition.y,
                    myInitObject.transform.Find("mesh").localPosition.z + 0.25f * (scaleZ - 1));
        }
        myInitObject.transform.Find("mesh").localPosition = new Vector3(myInitObject.transform.Find("mesh").localPosition.x + 0.25f * (scaleX - 1), myInitObject.transform.Find("mesh").localPosition.y,
                    myInitObject.transform.Find("mesh").localPosition.z + 0.25f * (scaleZ - 1));

        customObstaclesObjects.Add(myInitObject);
         
        // In play mode outside the editor the mesh's DragControl is destroyed; in the editor the
        // mesh collider is turned off instead. Outside both, the obstacle keeps both.
        if(GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor) {
            if(!GridControl.instance.isDefenseEditor) {
                Destroy(myInitObject.transform.Find("mesh").GetComponent<DragControl>());
            } else {
                myInitObject.transform.Find("mesh").GetComponent<Collider>().enabled = false;
            }
        }
        
        
        return myInitObject;
    }

    /// <summary>
    /// Retextures every slot and replaces every obstacle among the direct children of
    /// "Pfb_Background_Objects" and of its "Bottom" child for the current environment, as static
    /// pieces; on GRASS nothing changes. Pieces are gathered first so the swaps, which add
    /// children, run after the enumeration. A name with both "Slot" and "Obstacle" is handled as
    /// both.
    /// </summary>
    public void CheckStaticObjectsAndSwap() {
        EnviroTypes currentEnviro = GetEnviroType();
        if(currentEnviro != EnviroTypes.GRASS) {
            GameObject groundParent = GameObject.Find("Pfb_Background_Objects");
            
            List<GameObject> currentSlots = new List<GameObject>();
            List<GameObject> currentObstacles = new List<GameObject>();
            foreach(Transform child in groundParent.transform) {
                if(child.name.Contains("Slot")) {
                    currentSlots.Add(child.gameObject);
                }
                if(child.name.Contains("Obstacle")) {
                    currentObstacles.Add(child.gameObject);
                }
            }
            foreach(Transform child in groundParent.transform.Find("Bottom")) {
                if(child.name.Contains("Slot")) {
                    currentSlots.Add(child.gameObject);
                }
                if(child.name.Contains("Obstacle")) {
                    currentObstacles.Add(child.gameObject);
                }
            }

            for(int i = 0; i < currentSlots.Count; i++) {
                ConvertThisSlot(currentSlots[i], currentEnviro);
            }

            for(int i = 0; i < currentObstacles.Count; i++) {
                SwapThisObstacle(currentObstacles[i], currentEnviro);
            }
        }
    }
        /// <summary>
    /// Used in the pre-battle-start area to remove and replace old untouched obstacles and slots (from 1 stage).
    /// </summary>
    public void CheckObstaclesAndSlotsAndSwap() {
        // Unlike CheckStaticObjectsAndSwap, this runs on GRASS too and scans only MainRoot's
        // direct children; obstacles are swapped as non-static, so the new ones replace the old in
        // customObstaclesObjects.
        EnviroTypes currentEnviro = GetEnviroType();
        GameObject ruinsParent = GameObject.Find("MainRoot");
        List<GameObject> currentSlots = new List<GameObject>();
        List<GameObject> currentObstacles = new List<GameObject>();
        foreach(Transform child in ruinsParent.transform) {
            if(child.name.Contains("Slot")) {
                currentSlots.Add(child.gameObject);
            }
            if(child.name.Contains("Obstacle")) {
                currentObstacles.Add(child.gameObject);
            }
        }
        for(int i = 0; i < currentSlots.Count; i++) {
            ConvertThisSlot(currentSlots[i], currentEnviro);
        }

        for(int i = 0; i < currentObstacles.Count; i++) {
            SwapThisObstacle(currentObstacles[i], currentEnviro, false);
        }
    }

    /// <summary>
    /// Swaps the obstacles directly under one slot for the current environment, as static pieces.
    /// </summary>
    public void ConvertThisSlotsObstacles(GameObject slot) {
        EnviroTypes currentEnviro = GetEnviroType();
        List<GameObject> currentObstacles = new List<GameObject>();
        foreach(Transform child in slot.transform) {
            if(child.name.Contains("Obstacle")) {
                currentObstacles.Add(child.gameObject);
            }
        }

        for(int i = 0; i < currentObstacles.Count; i++) {
            SwapThisObstacle(currentObstacles[i], currentEnviro);
        }
    }

    /// <summary>
    /// Replaces an obstacle with the current environment's prefab of the same footprint, read from
    /// its name, which must contain "1x1", "2x1" or "2x2" to pick entry 0, 1 or 2 of the
    /// environment's group. The copy takes the old parent, sibling index, rotation and scale, and
    /// sits lower by 0.005 per unit of x scale, e.g. 0.01 at scale 2.
    /// </summary>
    private void SwapThisObstacle(GameObject obst, EnviroTypes currentEnviro, bool isStatic = true) {
        GameObject newObstacle = null;
        if(obst.name.Contains("1x1")) {
            newObstacle = (GameObject)Instantiate(obstaclesPrefabs[0 + (int)currentEnviro * 3]);
        }
        else if(obst.name.Contains("2x1")) {
            newObstacle = (GameObject)Instantiate(obstaclesPrefabs[1 + (int)currentEnviro * 3]);
        }
        else if(obst.name.Contains("2x2")) {
            newObstacle = (GameObject)Instantiate(obstaclesPrefabs[2 + (int)currentEnviro * 3]);
        }
        newObstacle.transform.SetParent(obst.transform.parent);
        newObstacle.transform.localPosition = obst.transform.localPosition - new Vector3(0f, (obst.transform.localScale.x * 0.005f), 0f);
        newObstacle.transform.localRotation = obst.transform.localRotation;
        newObstacle.transform.localScale = obst.transform.localScale;
        newObstacle.transform.SetSiblingIndex(obst.transform.GetSiblingIndex());
        
        // Non-static obstacles lose their mesh collider, get the same scale offset as in
        // CreateObstacle with the children placed before the mesh moves, and replace the old
        // object in customObstaclesObjects. Static ones lose both collider and DragControl.
        if(!isStatic) {
            Destroy(newObstacle.transform.Find("mesh").GetComponent<Collider>());
            foreach(Transform child in newObstacle.transform) {
                if(child.name == "mesh") {
                    continue;
                }
                child.localPosition = new Vector3(newObstacle.transform.Find("mesh").localPosition.x + 0.25f * (newObstacle.transform.localScale.x - 1), newObstacle.transform.Find("mesh").localPosition.y,
                       newObstacle.transform.Find("mesh").localPosition.z + 0.25f * (newObstacle.transform.localScale.z - 1));
            }
            this.customObstaclesObjects.Remove(obst);
            this.customObstaclesObjects.Add(newObstacle);
            newObstacle.transform.Find("mesh").localPosition = new Vector3(newObstacle.transform.Find("mesh").localPosition.x + 0.25f * (newObstacle.transform.localScale.x - 1), newObstacle.transform.Find("mesh").localPosition.y,
                   newObstacle.transform.Find("mesh").localPosition.z + 0.25f * (newObstacle.transform.localScale.z - 1));
        } else {
            Destroy(newObstacle.transform.Find("mesh").GetComponent<Collider>());
            Destroy(newObstacle.transform.Find("mesh").GetComponent<DragControl>());
        }

        // The old obstacle is destroyed only after the copy has taken its transform values and
        // sibling index.
        Destroy(obst);
    }

    /// <summary>
    /// Sets the slot's "mesh02" diffuse and "Bumpmap" textures from the holders at the
    /// environment's index; reading .material gives that renderer its own material instance, so
    /// other slots keep theirs.
    /// </summary>
    public void ConvertThisSlot(GameObject slot, EnviroTypes currentEnviro) {
        int currentEnviroInt = (int)currentEnviro;
        slot.transform.Find("mesh02").GetComponent<MeshRenderer>().material.mainTexture = groundTexturesHolder[(int)currentEnviroInt].Texture;
        slot.transform.Find("mesh02").GetComponent<MeshRenderer>().material.SetTexture("Bumpmap", groundTexturesNormalHolder[(int)currentEnviroInt].Texture);
    }

    /// <summary>
    /// PvP reads pvpEnviro at the PvP level, the defense editor at the player's DEFENSE building
    /// level, anything else uses the ruin's obstaclesType; each stored value is one above the enum
    /// value, e.g. obstaclesType 3 gives enum value 2. An active tutorial overrides all of these
    /// with GRASS.
    /// </summary>
    public EnviroTypes GetEnviroType() {
        EnviroTypes eType = EnviroTypes.GRASS;
        if(MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP) {
            eType = (EnviroTypes)(GameDataManager.Instance.pvpEnviro[GlobalVariables.PvP.LEVEL] - 1);
        } else if(GridControl.instance.isDefenseEditor) {
            eType = (EnviroTypes)(GameDataManager.Instance.pvpEnviro[PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE)] - 1);
        } else {
            eType = (EnviroTypes)(GlobalVariables.ruinLevelGenerationData.obstaclesType-1);
        }
        if(TutorialManager.instance.active) {
            eType = EnviroTypes.GRASS;
        }
        return eType;
    }
    
    /// <summary>
    /// Spawns a slot slightly above ground, retextures it for non-GRASS environments, and records
    /// its width and height on its SlotControl and in GridControl.slotWidthAndHeightIDs at (x, z).
    /// </summary>
    public GameObject CreateSlot(int width, int height, int x, int z, bool doNotPutIntoArray = false) {

        x = 8;
        width = 15;
        height = 6;
        GameObject currSlot = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.slotPrefab, 
            new Vector3((float) x, 0.005f, (float) z), UIAndCreationControl.instance.slotPrefab.transform.rotation);

        // doNotPutIntoArray keeps the slot out of slotsObjects and also skips the editor's turret
        // UI below.
        if(!doNotPutIntoArray) {
            instance.slotsObjects.Add(currSlot);
        }
        
        EnviroTypes eType = GetEnviroType();
        if(eType != EnviroTypes.GRASS) {
            ConvertThisSlot(currSlot, eType);
        }
        currSlot.GetComponent<SlotControl>().width = width;
        currSlot.GetComponent<SlotControl>().height = height;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 0] = width;
        GridControl.instance.slotWidthAndHeightIDs[x, z, 1] = height;

        // In the editor, turret UI is built above the slot and added to the alliance or regular
        // editor's draft list; the slot is then parented under MainRoot.
        if(GridControl.instance.isDefenseEditor) {
            if(!doNotPutIntoArray) {
                UISlotTurretsControl turretControls = UIManager.instance.CreateSlotTurretsAboveThisSlot(currSlot);
                if(GlobalVariables.Defense.GO_TO_ALLIANCES) {
                    AllianceDefenseEditorManager.instance.draftControlsOfUiSlots.Add(turretControls);
                } else {
                    DefenseEditorManager.instance.draftControlsOfUiSlots.Add(turretControls);
                }
            }
        }
        if(GridControl.instance.isDefenseEditor) {
            GameObject mainRoot = GameObject.Find("MainRoot");
            currSlot.transform.SetParent(mainRoot.transform);
        }

        return currSlot;
    }
}
