/*
 * Builds one random PVE level per entry in the level-generator data and saves each one as a JSON
 * scenario named after its map key. Each entry's turret names are expanded by amount into the
 * shared ids list and shuffled. createRandomTurrets then deals them out in order through the
 * shared currentId cursor, first into the slot returned by clearLevel and then into each slot that
 * createSlots appends. createLaserWalls runs last and places the id 15 defences, which the dealing
 * step always skips, in pairs; TestGen yields once per level so the work spreads over frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RandomLevelsGenerator : MonoBehaviour {

	public static RandomLevelsGenerator instance;

	void OnDestroy(){
		if (instance == this)
		{
			instance = null;
		}
	}
	
	void Awake(){
		instance = this;
	}

	private float lastTS;

	public void initGenerateLevels(){
		StartCoroutine(TestGen());
	}

	private List<string> ids;

	private int remainingLaserWalls;

	/// <summary>
	/// Ignores both strings and compares two random integers from 0 to 10, so Sort produces a
	/// random order. Equal draws count as equal.
	/// </summary>
	public int CompareRandomStrings(string a, string b){
		return UnityEngine.Random.Range(0, 11).CompareTo(UnityEngine.Random.Range(0, 11));
	}

	IEnumerator TestGen(){

		foreach(KeyValuePair<int, LevelGeneratorData> kvp in GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE]){

			int numberOfLeves = 1;

			// numberOfLeves is fixed at 1, so each map key yields a single file, for example
			// 3_1.json for key 3.
			for(int h=0; h<numberOfLeves; h++){

				ObmelorDictionary<string, int> turrets = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][kvp.Key].turretsAmount;
				ids = new List<string>();
				// For example, turrets {A: 2, B: 1} gives ids [A, A, B] before shuffling.
				foreach(string str in turrets.Keys){
					int amount = turrets[str];
					for(int i=0; i<amount; i++){
						ids.Add(str);
					}
				}

				for(int s=ids.Count-1; s>0; s--){
					int r = UnityEngine.Random.Range(0, s+1);
					string tmp = ids[s];
					ids[s] = ids[r];
					ids[r] = tmp;
				}
				// currentId is shared across all slots of this level, so later slots get turrets
				// only while unused ids remain.
				currentId = 0;

				GameObject firstSlot = GridControl.instance.clearLevel();
				firstSlot.GetComponent<SlotControl>().registerSlot();
				firstSlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();

				createRandomTurrets(firstSlot, kvp.Value.turretsPerSlot);

				// Criar os slots
				{
					createSlots(kvp);
				}

				createLaserWalls();

				int mapKey = kvp.Key;
				SaveLoadManager.saveScenarioXml(mapKey + "_" + (h+1) + ".json", false);

				Debug.Log(kvp.Key + "_" + (h+1) + ".json" + "/" + Time.time);
				lastTS = Time.time;

				yield return null;
			}
		}
	}

	private void createLaserWalls() {

		int laserWalls = 0;
		foreach(string id in ids){
			// Counts every id 15 in the whole list. createRandomTurrets never places these, so all
			// of them are left for this step.
			int idDef = DefenseEditorManager.getDefenseIDBasedOnName(id);
			if(idDef==15){
				laserWalls++;
			}
		}
			
		if(laserWalls==0){
			return;
		}

		remainingLaserWalls = laserWalls;

		List<GameObject> listOfSlots = new List<GameObject>();
		foreach(GameObject slot in ObjectCreationManager.instance.slotsObjects){
			listOfSlots.Add (slot);
		}

		while(listOfSlots.Count>0){
			GameObject slot = Tools.GetFirstSlotFromList(listOfSlots);

			List<int[]> listOfTiles = new List<int[]>();

			foreach(Transform child in slot.transform){
				if(child.name=="towersArea(Clone)"){
					int x = Mathf.RoundToInt(child.position.x);
					int z = Mathf.RoundToInt(child.position.z);
					int[] tile = new int[]{x, z};
					listOfTiles.Add(tile);
				}
			}

			// Each slot starts from what is left after earlier slots.
			putLaserWallsInThisSpace(listOfTiles, slot, remainingLaserWalls);
			listOfSlots.Remove(slot);
		}

	}

	private void putLaserWallsInThisSpace(List<int[]> tiles, GameObject slot ,int laserWalls){

		List<int[]> listOfTilesSelecteds = new List<int[]>();

		foreach(int[] tile in tiles){

			foreach(int[] tile2 in tiles){

				// Once fewer than two remain, the inner loop breaks and every later outer pass
				// breaks at once. An odd count therefore leaves one unplaced.
				if(laserWalls>=2){

					if(tile != tile2){

						if(!Tools.FindIfObjectAroundTheTile(tile, 15) && !Tools.FindIfObjectAroundTheTile(tile2, 15)){
							Vector3 vt1 = new Vector3(tile[0], 0, tile[1]);
							Vector3 vt2 = new Vector3(tile2[0], 0, tile2[1]);

							// Tiles hold integer coordinates, so x must differ by at least 2 while
							// the straight distance stays within 4. For example, (3,10) and (6,10)
							// pass, but (3,10) and (4,12) fail because x differs by only 1.
							if(Mathf.Abs(tile[0]-tile2[0])>1.5f && Vector3.Distance(vt1, vt2)<=4.0f && !Tools.FindIfDefensesBeetweenObjects(vt1, vt2, 0.2f)
								&& !Tools.FindIfObstaclesBeetweenObjects(vt1, vt2, 0.2f) &&
								GridControl.instance.gridIDs[0, tile[0], tile[1]]==0 &&
								GridControl.instance.gridIDs[0, tile2[0], tile2[1]]==0 ){

								GridControl.instance.gridIDs[0, tile[0], tile[1]]=0;
								GridControl.instance.gridGameObjects[0, tile[0], tile[1]]=null;
								GameObject fakeDefTower = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[15], 15, tile[0], tile[1], true, true, "-1", 1);
								GridControl.instance.registerMeOnGrid(15, fakeDefTower, tile[0], tile[1], false, fakeDefTower.GetComponent<StatsControl>());
								removeThisTurretPot(tile, slot);
								listOfTilesSelecteds.Add(tile);

								GridControl.instance.gridIDs[0, tile2[0], tile2[1]]=0;
								GridControl.instance.gridGameObjects[0, tile2[0], tile2[1]]=null;
								GameObject fakeDefTower2 = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[15], 15, tile2[0], tile2[1], true, true, "-1", 1);
								GridControl.instance.registerMeOnGrid(15, fakeDefTower2, tile2[0], tile2[1], false, fakeDefTower2.GetComponent<StatsControl>());
								removeThisTurretPot(tile2, slot);
								listOfTilesSelecteds.Add(tile2);
								

								laserWalls-=2;
								remainingLaserWalls-=2;
							}
						}

					}

				}else{
					break;
				}

			}
		}


	}

	private void removeThisTurretPot(int[] tile, GameObject slot){

		Transform selectedChild = null;
		foreach(Transform child in slot.transform){
			if(child.name=="towersArea(Clone)"){
				int x = Mathf.RoundToInt(child.position.x);
				int z = Mathf.RoundToInt(child.position.z);
				if(tile[0] == x && tile[1] == z){
					selectedChild = child;
					break;
				}
			}
		}

		if(selectedChild!=null){
			// Destroy takes effect at the end of the frame, so the pot stays among the slot's
			// children until then.
			Destroy(selectedChild.gameObject);
		}
	}

	int currentId = 0;
	/// <summary>
	/// Gathers this slot's pot tiles, then places up to maxTurrets defences, never more than there
	/// are tiles, each on a random unused tile.
	/// </summary>
	private void createRandomTurrets(GameObject slot,int maxTurrets) {

		List<int[]> tilesOfTurretsArea = new List<int[]>();

		foreach(Transform child in slot.transform){
			if(child.name=="towersArea(Clone)"){
				int x = Mathf.RoundToInt(child.position.x);
				int z = Mathf.RoundToInt(child.position.z);
				int[] tile = new int[]{x, z};
				tilesOfTurretsArea.Add(tile);
			}
		}

		int createdTurrets = maxTurrets;
		int amountOfTiles = tilesOfTurretsArea.Count;

		bool createdPowerBuildingShield = false;
		bool createdPowerBuildingDPS = false;

		for(int i=0; i<createdTurrets; i++){

			if(i>=amountOfTiles){
				break;
			}

			if(currentId>=ids.Count){
				break;
			}

			int id = DefenseEditorManager.getDefenseIDBasedOnName(ids[currentId]);

			// Skipped entries decrement i, so they do not use up the slot's turret budget. For
			// example, maxTurrets 2 with ids [A, 15, B] places A and B and leaves currentId at 3.
			if(id==15){
				currentId++;
				i--;
				continue;
			}

			// Ids 13 and 14 may each appear once per slot. A second copy is consumed from the list
			// and dropped for the whole level.
			if(id==13){
				if(createdPowerBuildingDPS){
					Debug.Log("Already power building DPS created in this slot");
					currentId++;
					i--;
					continue;
				}
				createdPowerBuildingDPS = true;
			}

			if(id==14){
				if(createdPowerBuildingShield){
					Debug.Log("Already power building SHIELD created in this slot");
					currentId++;
					i--;
					continue;
				}
				createdPowerBuildingShield = true;
			}

			int[] tile = tilesOfTurretsArea[UnityEngine.Random.Range(0,tilesOfTurretsArea.Count)];
			// Removing the chosen tile keeps two turrets off one tile. Since one tile goes per
			// placement, the i >= amountOfTiles check stops the loop when none are left.
			tilesOfTurretsArea.Remove(tile);

			GridControl.instance.gridIDs[0, tile[0], tile[1]]=0;
			GridControl.instance.gridGameObjects[0, tile[0], tile[1]]=null;
			GameObject turret = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[id], id, tile[0], tile[1], true, true, "-1", 1);
			GridControl.instance.registerMeOnGrid(id, turret, tile[0], tile[1], false, turret.GetComponent<StatsControl>());
			removeThisTurretPot(tile, slot);

			currentId++;

		}

	}

	private void createSlots(KeyValuePair<int, LevelGeneratorData> kvp){

		// Adds one slot per orderType entry, chosen at random among prefab names whose first
		// space-separated token parses to that type. Every name other than "empty" must start with
		// an integer.
		foreach(int turretsType in kvp.Value.orderType){ 
			
			List<string> AllSlotsNames = SaveLoadManager.getAllSlotsPrefabsNames();
			
			Transform lastLeftSlot = Tools.GetLastLeftSlot();
			int currentIDSlotX = Mathf.RoundToInt(lastLeftSlot.transform.position.x);
			int currentIDSlotZ = Mathf.RoundToInt(lastLeftSlot.transform.position.z);
			
			List<string> availablesNames = new List<string>();
			foreach(string s in AllSlotsNames){
				
				if(s=="empty"){
					continue;
				}
				
				string[] ids = s.Split(new char[]{' '});
				int id = int.Parse(ids[0]);
				if(id==turretsType){
					availablesNames.Add(s);
				}
			}
			
			string nameSlot = availablesNames[UnityEngine.Random.Range(0,availablesNames.Count)];

			// Each new slot is placed 6 units lower on z than the slot Tools.GetLastLeftSlot
			// returns, at the same x.
			GameObject newSlot2 = SaveLoadManager.loadSlotXml(nameSlot, currentIDSlotX, currentIDSlotZ-6, false);
			newSlot2.GetComponent<SlotControl>().registerSlot();
			newSlot2.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();

			createRandomTurrets(newSlot2, kvp.Value.turretsPerSlot);
		}
		{

			// After the typed slots, a final "empty" slot closes the level, and it gets no
			// turrets.
			Transform lastLeftSlot = Tools.GetLastLeftSlot();
			int currentIDSlotX = Mathf.RoundToInt(lastLeftSlot.transform.position.x);
			int currentIDSlotZ = Mathf.RoundToInt(lastLeftSlot.transform.position.z);
			
			GameObject lastSlot = SaveLoadManager.loadSlotXml("empty", currentIDSlotX, currentIDSlotZ-6, false);
			lastSlot.GetComponent<SlotControl>().registerSlot();
			lastSlot.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
		}
	}

}
