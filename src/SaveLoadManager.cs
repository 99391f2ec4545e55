/*
 * Converts the editor's grid state, held in GridControl and ObjectCreationManager, to JSON
 * scenario text and XML slot prefabs and back, and handles the files under Assets/Resources. Each
 * save method calls cleanSceanrio and then walks layer 0 of gridIDs and slotWidthAndHeightIDs over
 * 30 columns by WORLD_HEIGHT rows. It then serializes the transforms of the custom obstacles. Each
 * scenario loader reallocates both arrays, fills layer 0 with 777, applies the grid and slot
 * entries, and calls recreateScenario before it creates any obstacle. The alliance format stores
 * cell ids under "_gid", with unique ids and barrier numbers. The plain format stores them under
 * "id", with an optional "ai" value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Xml;

/// <summary>
/// Every member is static, so the empty constructor creates an instance that holds no state.
/// </summary>
public class SaveLoadManager
{
	/// <summary>
	/// PlayerPrefs key that saveScenarioXml writes when defenseEditor is true.
	/// loadScenarioXmlDefense reads it back when it is given the name "NULL".
	/// </summary>
	public const string DEFENCE_EDITOR_SAVE_NAME = "defenseEditorSave";

	public SaveLoadManager ()
	{
		
	}
		
	/// <summary>
	/// Returns the alliance JSON without writing a file: an object with "grid", "slots" and
	/// "obstacles" arrays plus an int "barrier". loadAllianceScenarioXmlDefense reads the same keys
	/// after moveZ is applied.
	/// </summary>
	public static string saveAllianceScenarioXml()
	{
		// Runs before any array is read, so the walk below sees the grid as cleanSceanrio leaves
		// it.
		GridControl.instance.cleanSceanrio();
		SimpleJSON.JSONClass map = new SimpleJSON.JSONClass();

		SimpleJSON.JSONArray gridArray = new SimpleJSON.JSONArray();
		SimpleJSON.JSONArray slotsArray = new SimpleJSON.JSONArray();
		SimpleJSON.JSONArray obstaclesArray = new SimpleJSON.JSONArray();

        // The column bound is the literal 30, which matches the [6, 30, WORLD_HEIGHT] arrays the
        // loaders allocate. Only layer 0 of gridIDs is serialized.
        for (int x = 0; x < 30; x++)
        {
            for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
            {
                // A slot is written once, at the cell holding its width. Cells with width 0 add no
                // slot entry, even if their height entry is non-zero.
                if (GridControl.instance.slotWidthAndHeightIDs[x, z, 0] != 0)
                {
                    SimpleJSON.JSONClass jsonSlot = new SimpleJSON.JSONClass();

                    int slotW = GridControl.instance.slotWidthAndHeightIDs[x, z, 0];
                    int slotH = GridControl.instance.slotWidthAndHeightIDs[x, z, 1];
                    int slotX = x;
                    int slotZ = z;

                    jsonSlot["w"] = new SimpleJSON.JSONData(slotW);
                    jsonSlot["h"] = new SimpleJSON.JSONData(slotH);
                    jsonSlot["x"] = new SimpleJSON.JSONData(slotX);
                    jsonSlot["z"] = new SimpleJSON.JSONData(slotZ);
                    slotsArray.Add(jsonSlot);
                }

				if (GridControl.instance.gridIDs[0,x,z] != 0)
				{
					SimpleJSON.JSONClass jsonMapOrDef = new SimpleJSON.JSONClass();

					int xx = x;
					int zz = z;
					int gid = GridControl.instance.gridIDs[0,x,z];
					
					// The loaders turn "_gid" 0 back into 778. For example, a cell holding 778 is
					// saved as 0 and becomes 778 again on load.
					jsonMapOrDef["_gid"] = new SimpleJSON.JSONData(gid == 778 ? 0 : gid);//778 remover has id 0 in assets/ss map save
					jsonMapOrDef["x"] = new SimpleJSON.JSONData(xx);
					jsonMapOrDef["z"] = new SimpleJSON.JSONData(zz);

					// Only defense ids and the three titan ids get "id", "b" and "type". The game
					// object in that cell must carry an ObjectID component.
					if ( Tools.IsTheIdDefense(gid, true) || gid == Tools.TITAN_5_ID || gid == Tools.TITAN_11_ID || gid == Tools.TITAN_12_ID) {
						jsonMapOrDef["id"] = new SimpleJSON.JSONData(GridControl.instance.gridGameObjects[0,x,z].GetComponent<ObjectID>().uniqueId);
						// GetBarrier rebuilds and sorts the barrier slot list on every call, so
						// this runs once per defense cell.
						int barrier = GetBarrier(zz);
						jsonMapOrDef["b"] = new SimpleJSON.JSONData(barrier);

						String defType = string.Empty;
						switch (gid) {
							case Tools.TITAN_5_ID: 		//5
							case Tools.TITAN_11_ID: 	//11
							case Tools.TITAN_12_ID: 	//12
								defType = "titan";
								break;
							case 7:
								defType = "wonder";
								break;
							default:
								defType = AllianceDefenseEditorManager.getDefenseNameBasedOnID(gid);break;
						}
							
						jsonMapOrDef["type"] = new SimpleJSON.JSONData(defType);
					}

					// Cells still holding 777, the value every loader writes into unlisted cells,
					// are left out. Cells holding 0 were already skipped above, so only cells the
					// load or the editor changed are listed.
					if (gid != 777)
					{
						gridArray.Add(jsonMapOrDef);
					}
				}
            }
        }

		// Null entries in the list are skipped, and in Unity these include destroyed objects.
		foreach (GameObject g in ObjectCreationManager.instance.customObstaclesObjects) {
			if (g != null) 
			{
				SimpleJSON.JSONClass obstJson = new SimpleJSON.JSONClass();

				// Each obstacle must have a child named "mesh" with a DragControl. Transform.Find
				// returns null otherwise, and GetComponent then throws.
				int id = g.transform.Find ("mesh").GetComponent<DragControl> ().myID;
				float x = g.transform.position.x;
				float z = g.transform.position.z;
				// Rotation is stored as Unity euler angles in degrees, in the range 0 to 360.
				// Position y is not stored, because the loaders pass only x and z to
				// CreateObstacle.
				float rx = g.transform.rotation.eulerAngles.x;
				float ry = g.transform.rotation.eulerAngles.y;
				float rz = g.transform.rotation.eulerAngles.z;
				float scaleX = g.transform.localScale.x;
				float scaleY = g.transform.localScale.y;
				float scaleZ = g.transform.localScale.z;

				obstJson["id"] = new SimpleJSON.JSONData(id);
				obstJson["x"] = new SimpleJSON.JSONData(x);
				obstJson["z"] = new SimpleJSON.JSONData(z);

				SimpleJSON.JSONClass rotJson = new SimpleJSON.JSONClass();
				rotJson["x"] = new SimpleJSON.JSONData(rx);
				rotJson["y"] = new SimpleJSON.JSONData(ry);
				rotJson["z"] = new SimpleJSON.JSONData(rz);
				obstJson.Add("rot",rotJson);

				SimpleJSON.JSONClass scaleJson = new SimpleJSON.JSONClass();
				scaleJson["x"] = new SimpleJSON.JSONData(scaleX);
				scaleJson["y"] = new SimpleJSON.JSONData(scaleY);
				scaleJson["z"] = new SimpleJSON.JSONData(scaleZ);
				obstJson.Add("scale",scaleJson);
					
				obstaclesArray.Add(obstJson);
			}
		}

		// Walks the barrier slots nearest-first by descending z, as GetLastBarrier describes. A
		// result of 0 means no barrier slot held defenses.
		int barrierMax =  GetLastBarrier();

		map.Add("grid", gridArray);
		map.Add("slots",slotsArray);
		map.Add("obstacles",obstaclesArray);
		map["barrier"] = new SimpleJSON.JSONData(barrierMax);

		return map.ToString();
	}

	/// <summary>
	/// Orders slots by descending world z, because the larger z returns -1 and sorts first. For
	/// example, slots at z 40, 20 and 30 sort to 40, 30, 20.
	/// </summary>
	static int CompareSlots(SlotControl a, SlotControl b)  //- z
	{
		if (a.transform.position.z < b.transform.position.z)
			return 1;
		else if (a.transform.position.z > b.transform.position.z)
			return -1;
		else
			return 0;
	}

	/// <summary>
	/// Orders {x, z, w, h} rows by ascending z at index 1. For example, rows with z 12, 4 and 8
	/// sort to 4, 8, 12.
	/// </summary>
	static int CompareSlots(int[] a, int[] b)  //- z
	{
		if (a[1] > b[1])
			return 1;
		else if (a[1] < b[1])
			return -1;
		else
			return 0;
	}

	/// <summary>
	/// Collects the slots whose barrier child is active and sorts them by descending z. It returns
	/// the 1-based position of the first slot where testForHavingDefensesAndUpdate(true) is true.
	/// For example, with barrier slots at z 50, 30 and 10 and defenses only at z 30, it returns 2.
	/// It returns 0 when the list is empty or no slot matches.
	/// </summary>
	static int GetLastBarrier()
	{
		List<SlotControl> slotsobst = new List<SlotControl>();

		foreach (GameObject g in ObjectCreationManager.instance.slotsObjects) {
			SlotControl cont = g.GetComponent<SlotControl>();
			if (cont.barrier.activeSelf)
			{
				slotsobst.Add (cont);
			}
		}

		slotsobst.Sort (CompareSlots);

		int barrier = 1;
		foreach (SlotControl ss in slotsobst) {
			if (ss.testForHavingDefensesAndUpdate(true))
			{
				Debug.Log ("LAST BARRIER: " + barrier);
				return barrier;
			}
			barrier++;
		}

		return 0;
	}

	/// <summary>
	/// Uses the same active-barrier collection and descending-z order as GetLastBarrier. It returns
	/// the 1-based position of the first slot whose TestForHavingTHISDefenses accepts row z, or 0
	/// when none does.
	/// </summary>
	static int GetBarrier(int z)
	{
		List<SlotControl> slotsobst = new List<SlotControl>();

		foreach (GameObject g in ObjectCreationManager.instance.slotsObjects) {
			SlotControl cont = g.GetComponent<SlotControl>();
			if (cont.barrier.activeSelf)
			{
				slotsobst.Add (cont);
			}
		}

		slotsobst.Sort (CompareSlots);

		int barrier = 1;
		foreach (SlotControl ss in slotsobst) {
			if (ss.TestForHavingTHISDefenses(z))
			{
				return barrier;
			}
			barrier++;
		}

		return 0;
	}

	/// <summary>
	/// Rebuilds the grid from a parsed alliance map. moveZ is added to the z of every grid, slot
	/// and obstacle entry, so a non-zero shift moves the whole layout along z.
	/// </summary>
	public static void loadAllianceScenarioXmlDefense(SimpleJSON.JSONClass map,int moveZ = 0)
	{
		GridControl.instance.cleanSceanrio();
        // Reallocating the arrays drops any earlier contents. The 777 fill marks every cell the
        // map does not list, and the save methods skip those cells again.
        GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
        GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
        for (int x = 0; x < 30; x++)
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
				GridControl.instance.gridIDs[0,x,z] = 777;

		SimpleJSON.JSONClass jsonMap = map;

		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int x = element.AsObject["x"].AsInt;
			int z = element.AsObject["z"].AsInt + moveZ;
			int gridID = element.AsObject["_gid"].AsInt;
			// Only non-zero unique ids are recorded in uniqueIdsList and gridUniqueIDs.
			int uniqueID = element.AsObject["id"].AsInt;
			if (uniqueID != 0){
				GridControl.instance.uniqueIdsList.Add(uniqueID);
				GridControl.instance.gridUniqueIDs[0,x,z] = uniqueID;
			}

			// Titan cells are not written into gridIDs. They are queued in titansToCreate as {x,
			// z, uniqueID}, and their cell keeps 777.
			switch (gridID) {
				case 0: GridControl.instance.gridIDs[0,x,z] = 778; break;
				case Tools.TITAN_5_ID:
				case Tools.TITAN_11_ID:
				case Tools.TITAN_12_ID:
					GridControl.instance.titansToCreate.Add(new object[] {x,z,uniqueID});break;
				default:GridControl.instance.gridIDs[0,x,z] = gridID;break;
			}
		}

		int barrier = jsonMap["barrier"].AsInt;

		Debug.Log ("LAST BARRIER LOAD: " + barrier);
		// INITIAL_EDITING forces barrier to 0, which sends the load down the branch that restores
		// every slot.
		if (MegaManagerAllianceDefense.INITIAL_EDITING) barrier = 0;

		int highestSlotZ = 0;
		// A barrier of 0 or 1 restores every slot as saved. A higher barrier keeps only the slots
		// at or past that barrier.
		if (barrier <= 1)
		{
			foreach(SimpleJSON.JSONNode element in jsonMap["slots"].AsArray)
			{
				int w = element.AsObject["w"].AsInt;
				int h = element.AsObject["h"].AsInt;
				int x = element.AsObject["x"].AsInt;
				int z = element.AsObject["z"].AsInt + moveZ;
				GridControl.instance.slotWidthAndHeightIDs[x,z,0] = w;
				GridControl.instance.slotWidthAndHeightIDs[x,z,1] = h;
			}
		}
		else
		{
			// Slots are collected with moveZ applied and sorted by ascending z before the barrier
			// filter.
			List<int[]> slotsPos = new List<int[]>();
			foreach(SimpleJSON.JSONNode element in jsonMap["slots"].AsArray)
			{
				int w = element.AsObject["w"].AsInt;
				int h = element.AsObject["h"].AsInt;
				int x = element.AsObject["x"].AsInt;
				int z = element.AsObject["z"].AsInt + moveZ;

				slotsPos.Add(new int[] {x,z,w,h});
			}

			slotsPos.Sort(CompareSlots);
			int barCount = 1;
			int occupied = 0;
			foreach (int[] a in slotsPos)
			{
				// b pairs the sorted slots: positions 1 and 2 give b 1, positions 3 and 4 give 2,
				// and 5 and 6 give 3. With barrier 2 and six slots, the first two are dropped and
				// slots 3 to 6 are kept.
				int b = Mathf.CeilToInt((float)barCount / 2f);
				if (b >= barrier)
				{
					GridControl.instance.slotWidthAndHeightIDs[a[0],a[1],0] = a[2];
					GridControl.instance.slotWidthAndHeightIDs[a[0],a[1],1] = a[3];
					// highestSlotZ takes the z of the first kept slot, which is the smallest z
					// among the kept slots because of the ascending sort.
					if (occupied == 0) highestSlotZ = a[1];
					occupied++;
				}
				barCount++;
			}
		}
			
		// Must run after gridIDs and the slot sizes are filled and before any obstacle is created.
		GridControl.instance.recreateScenario();

		// An obstacle is created only when its z is at least highestSlotZ + 6. For example, with
		// highestSlotZ 20, an obstacle at z 25 is dropped and one at z 26 is kept. When barrier is
		// 1 or less, highestSlotZ stays 0, so every obstacle at z 6 or more is kept.
		foreach(SimpleJSON.JSONNode element in jsonMap["obstacles"].AsArray)
		{
			int id = element.AsObject["id"].AsInt;
			float x = element.AsObject["x"].AsFloat;
			float z = element.AsObject["z"].AsFloat + moveZ;
			float rx = element.AsObject["rot"].AsObject["x"].AsFloat;
			float ry = element.AsObject["rot"].AsObject["y"].AsFloat;
			float rz = element.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = element.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = element.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = element.AsObject["scale"].AsObject["z"].AsFloat;

			//if there is no slot in this line, do not create the object so it do not stay outside the grid
			if(z >= highestSlotZ + 6)//highestslotz is higher, is the one closer to the castle in Z axis
				ObjectCreationManager.instance.CreateObstacle(id,x,z,rx,ry,rz,scaleX,scaleY,scaleZ);
		}

	}

	/// <summary>
	/// Builds the plain scenario JSON, which uses "id" and an optional "ai" per cell. It writes the
	/// JSON to ScenariosSaves/fileName, or to PlayerPrefs when defenseEditor is true, and returns
	/// it. CURRENT_LOADED_LEVEL is updated only for file saves whose name lacks "__temp".
	/// </summary>
	public static string saveScenarioXml(string fileName,bool defenseEditor = false)
	{
		if(!defenseEditor && !fileName.Contains("__temp"))
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		
		GridControl.instance.cleanSceanrio();
		SimpleJSON.JSONClass map = new SimpleJSON.JSONClass();

		SimpleJSON.JSONArray gridArray = new SimpleJSON.JSONArray();
		SimpleJSON.JSONArray slotsArray = new SimpleJSON.JSONArray();
		SimpleJSON.JSONArray obstaclesArray = new SimpleJSON.JSONArray();

        for (int x = 0; x < 30; x++)
        {
		    for (int z = 0; z < GridControl.WORLD_HEIGHT; z++) {
			    if (GridControl.instance.slotWidthAndHeightIDs [x, z, 0] != 0) {
				    SimpleJSON.JSONClass jsonSlot = new SimpleJSON.JSONClass ();

				    int slotW = GridControl.instance.slotWidthAndHeightIDs [x, z, 0];
				    int slotH = GridControl.instance.slotWidthAndHeightIDs [x, z, 1];
				    int slotX = x;
				    int slotZ = z;

				    jsonSlot ["w"] = new SimpleJSON.JSONData (slotW);
				    jsonSlot ["h"] = new SimpleJSON.JSONData (slotH);
				    jsonSlot ["x"] = new SimpleJSON.JSONData (slotX);
				    jsonSlot ["z"] = new SimpleJSON.JSONData (slotZ);

				    slotsArray.Add (jsonSlot);
			    }

			    if (GridControl.instance.gridIDs [0, x, z] != 0) {
				    SimpleJSON.JSONClass jsonMapOrDef = new SimpleJSON.JSONClass ();

				    int xx = x;
				    int zz = z;
				    int gid = GridControl.instance.gridIDs [0, x, z];//778 remover has id 0 in assets/ss map save
				    // Any cell value above 100000 is also copied into "ai".
				    if (gid > 100000) {
					    jsonMapOrDef ["ai"] = new SimpleJSON.JSONData (gid);
				    }

				    jsonMapOrDef ["x"] = new SimpleJSON.JSONData (xx);
				    jsonMapOrDef ["z"] = new SimpleJSON.JSONData (zz);
				    // 778 is written as 0, and the plain loaders map 0 back to 778.
				    jsonMapOrDef ["id"] = new SimpleJSON.JSONData (gid == 778 ? 0 : gid);

				    GameObject obj = GridControl.instance.gridGameObjects [0, x, z];
				    ObjectID objID = obj != null ? obj.GetComponent<ObjectID> () : null;
				    // The titan check uses the object's own myID rather than the cell value, so a
				    // titan is recognised by its component even though "id" holds gid.
				    if (obj != null && objID != null && gid < 1000000) {
					    int uId = objID.myID;
					    switch (uId) {//if is titan type
						    case Tools.TITAN_5_ID:
						    case Tools.TITAN_11_ID:
						    case Tools.TITAN_12_ID:
							    Titan titan = objID.titanClass;
							    int titanId = -1;
							    // Finds the completedTitans key whose value is this object's
							    // titanClass, then parses that key as an int. If no entry matches,
							    // titanId stays -1 and "ai" becomes 9999. The loaders then ignore
							    // that value, because they accept "ai" only from 10000 up, and the
							    // cell stays 777.
							    foreach (var completedTitan in PlayerManager.Instance.player.completedTitans) {
								    if (completedTitan.Value == titan) {
									    titanId = int.Parse (completedTitan.Key);
									    break;
								    }
							    }
							    jsonMapOrDef ["ai"] = new SimpleJSON.JSONData (10000 + titanId);
							    break;
					    }
				    }

				    if (gid != 777) {
					    gridArray.Add (jsonMapOrDef);
				    }
			    }
		    }
        }
        foreach (GameObject g in ObjectCreationManager.instance.customObstaclesObjects)
        {
            if (g != null)
            {
                SimpleJSON.JSONClass obstJson = new SimpleJSON.JSONClass();

                int id = g.transform.Find("mesh").GetComponent<DragControl>().myID;
                float x = g.transform.position.x;
                float z = g.transform.position.z;
                float rx = g.transform.rotation.eulerAngles.x;
                float ry = g.transform.rotation.eulerAngles.y;
                float rz = g.transform.rotation.eulerAngles.z;
                float scaleX = g.transform.localScale.x;
                float scaleY = g.transform.localScale.y;
                float scaleZ = g.transform.localScale.z;

                obstJson["id"] = new SimpleJSON.JSONData(id);
                obstJson["x"] = new SimpleJSON.JSONData(x);
                obstJson["z"] = new SimpleJSON.JSONData(z);

                SimpleJSON.JSONClass rotJson = new SimpleJSON.JSONClass();
                rotJson["x"] = new SimpleJSON.JSONData(rx);
                rotJson["y"] = new SimpleJSON.JSONData(ry);
                rotJson["z"] = new SimpleJSON.JSONData(rz);
                obstJson.Add("rot", rotJson);

                SimpleJSON.JSONClass scaleJson = new SimpleJSON.JSONClass();
                scaleJson["x"] = new SimpleJSON.JSONData(scaleX);
                scaleJson["y"] = new SimpleJSON.JSONData(scaleY);
                scaleJson["z"] = new SimpleJSON.JSONData(scaleZ);
                obstJson.Add("scale", scaleJson);

                obstaclesArray.Add(obstJson);
            }
        }

		map.Add("grid", gridArray);
		map.Add("slots",slotsArray);
		map.Add("obstacles",obstaclesArray);

		if(!defenseEditor)
		{
			// Only the file branch closes the info window. The editor branch keeps its JSON in
			// PlayerPrefs, and PlayerPrefs.Save writes it to storage at once.
			save("ScenariosSaves/"+fileName,map.ToString());
			UIAndCreationControl.instance.closeInfoWindow();
		}
		else
		{
			PlayerPrefs.SetString(DEFENCE_EDITOR_SAVE_NAME,map.ToString());
			PlayerPrefs.Save();
		}
		
		return map.ToString();
	}

	/// <summary>
	/// Writes a slot prefab as XML with six child elements in a fixed order: name, width, height,
	/// obstacles, unwalkables, towerArea. loadSlotXml reads them by index 0 to 5, so the order must
	/// not change.
	/// </summary>
	public static void saveSlotXml(GameObject slot,string name)
	{
		XmlDocument xml = new XmlDocument();
		xml.InnerXml = "<slot><name></name><width></width><height></height><obstacles></obstacles><unwalkables></unwalkables><towerArea></towerArea></slot>";
		xml.ChildNodes[0].ChildNodes[0].InnerText = name;
		xml.ChildNodes[0].ChildNodes[1].InnerText = slot.GetComponent<SlotControl>().width.ToString();
		xml.ChildNodes[0].ChildNodes[2].InnerText = slot.GetComponent<SlotControl>().height.ToString();

		// The slot's rounded position is the origin, and every stored object position is an offset
		// from it.
		int initialX = Mathf.RoundToInt(slot.transform.position.x);
		int initialZ = Mathf.RoundToInt(slot.transform.position.z);

		string obstaclesXml = string.Empty;
		// For each cell of the slot's width by height area, every obstacle is checked against that
		// cell, so the cost is width times height times the number of obstacles. For example, a
		// slot at (8, 40) with an obstacle at (10.4, 41.6) stores it as x 2, z 2, provided the
		// width and height are both above 2.
		for(int w = 0; w < slot.GetComponent<SlotControl>().width; w++)
		{
			for(int h = 0; h < slot.GetComponent<SlotControl>().height; h++)
			{
				foreach(GameObject g in ObjectCreationManager.instance.customObstaclesObjects)
				{
					if(g != null)
					{
						int x = Mathf.RoundToInt(g.transform.position.x);
						int z = Mathf.RoundToInt(g.transform.position.z);
						if(initialX + w == x && initialZ + h == z)
						{
							// The loader reads attributes by index, so the order id, x, z, rotY,
							// scale matters. Only the y rotation and the x scale are kept.
							obstaclesXml += "<obstacle id=\"" + g.transform.Find("mesh").GetComponent<DragControl>().myID.ToString () +"\" x=\"" + (x-initialX).ToString() + "\" z=\"" + (z-initialZ).ToString() + "\" rotY=\"" + g.transform.rotation.eulerAngles.y + "\" scale=\"" + g.transform.localScale.x + "\"/>";
						}
					}
				}
			}
		}
		// InnerXml parses the joined string into child elements. An empty string leaves the
		// element empty.
		xml.ChildNodes[0].ChildNodes[3].InnerXml = obstaclesXml;

		string unwalkablesXml = string.Empty;
		for(int w = 0; w < slot.GetComponent<SlotControl>().width; w++)
		{
			for(int h = 0; h < slot.GetComponent<SlotControl>().height; h++)
			{
				foreach(GameObject g in GridControl.instance.customUnwalkablesObjects)
				{
					if(g != null)
					{
						int x = Mathf.RoundToInt(g.transform.position.x);
						int z = Mathf.RoundToInt(g.transform.position.z);
						if(initialX + w == x && initialZ + h == z)
						{
							unwalkablesXml += "<unwalkable x=\"" + (x-initialX).ToString() + "\" z=\"" + (z-initialZ).ToString() + "\"/>";
						}
					}
				}
			}
		}
		xml.ChildNodes[0].ChildNodes[4].InnerXml = unwalkablesXml;

		string durableAreaXml = string.Empty;
		for(int w = 0; w < slot.GetComponent<SlotControl>().width; w++)
		{
			for(int h = 0; h < slot.GetComponent<SlotControl>().height; h++)
			{
				foreach(GameObject g in GridControl.instance.customTowersAreaObjects)
				{
					if(g != null)
					{
						int x = Mathf.RoundToInt(g.transform.position.x);
						int z = Mathf.RoundToInt(g.transform.position.z);
						if(initialX + w == x && initialZ + h == z)
						{
							durableAreaXml += "<tower x=\"" + (x-initialX).ToString() + "\" z=\"" + (z-initialZ).ToString() + "\"/>";
						}
					}
				}
			}
		}
		xml.ChildNodes[0].ChildNodes[5].InnerXml = durableAreaXml;

		// The file name is SlotsSaves/_SLOT_ plus the name plus .xml. load strips the .xml again
		// before calling Resources.Load.
		save("SlotsSaves/_SLOT_"+name+".xml",xml.InnerXml);
	}

	/// <summary>
	/// Places a saved slot prefab. When x is -1, it casts a ray from the screen centre and uses the
	/// first hit on layer 9 to set x to 8 and z to the hit z rounded. If nothing on that layer is
	/// hit, x and z stay -1. When x is given, the z argument is used as passed.
	/// </summary>
	public static GameObject loadSlotXml(string name,int x = -1,int z = -1,bool doNotPutIntoArray=false)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(load("SlotsSaves/_SLOT_"+name+".xml"));
		
		int w = int.Parse(xml.ChildNodes[0].ChildNodes[1].InnerText);
		int h = int.Parse(xml.ChildNodes[0].ChildNodes[2].InnerText);

		if(x == -1)
		{
			Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(new Vector2(Screen.width/2f,Screen.height/2f));
			RaycastHit[] hits = Physics.RaycastAll(ray,100);
			foreach(RaycastHit hit in hits)
			{
				if(hit.collider.gameObject.layer == 9)
				{
					x = 8;
					z = Mathf.RoundToInt(hit.point.z);
					break;
				}
			}
		}

		GameObject slotGO = ObjectCreationManager.instance.CreateSlot(w,h,x,z, doNotPutIntoArray);

		foreach(XmlNode node in xml.ChildNodes[0].ChildNodes[3])
		{
			// Attributes are read by position. The fifth attribute, scale, is optional and
			// defaults to 1 for files written without it.
			int id = int.Parse(node.Attributes[0].InnerText);
			int ox = int.Parse(node.Attributes[1].InnerText);
			int oz = int.Parse(node.Attributes[2].InnerText);
			float ry = float.Parse(node.Attributes[3].InnerText);	
			float scale = 1f;

			if(node.Attributes.Count > 4)
			{
				scale = float.Parse(node.Attributes[4].InnerText);
			}

			// The stored offsets are added to the placement cell, and each obstacle is parented to
			// the new slot so it moves with it.
			GameObject g = ObjectCreationManager.instance.CreateObstacle(id,(float)ox + (float)x,(float)oz + (float)z,0,ry,0,scale,scale,scale);
			g.transform.parent = slotGO.transform;
		}

		foreach(XmlNode node in xml.ChildNodes[0].ChildNodes[4])
		{
			int ux = int.Parse(node.Attributes[0].InnerText);
			int uz = int.Parse(node.Attributes[1].InnerText);
			// Each unwalkable marker is placed at y 0 with the prefab's rotation. It is registered
			// in GridControl's list, which saveSlotXml scans, and parented to the slot.
			GameObject gsl = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.unwalkablePrefab,new Vector3((float)ux + x,0,(float)uz + z),UIAndCreationControl.instance.unwalkablePrefab.transform.rotation);
			GridControl.instance.customUnwalkablesObjects.Add(gsl);
			gsl.transform.parent = slotGO.transform;
		}

		foreach(XmlNode node in xml.ChildNodes[0].ChildNodes[5])
		{
			int tx = int.Parse(node.Attributes[0].InnerText);
			int tz = int.Parse(node.Attributes[1].InnerText);
			// Tower area markers follow the same steps, using towersAreaPrefab and
			// customTowersAreaObjects.
			GameObject gta = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.towersAreaPrefab,new Vector3((float)tx + x,0,(float)tz + z),UIAndCreationControl.instance.towersAreaPrefab.transform.rotation);
			GridControl.instance.customTowersAreaObjects.Add(gta);
			gta.transform.parent = slotGO.transform;
		}

		return slotGO;
	}

	/// <summary>
	/// Returns the text of the name element from every TextAsset in Resources/SlotsSaves, not the
	/// file names. LoadXml throws if any of those assets is not XML.
	/// </summary>
	public static List<string> getAllSlotsPrefabsNames()
	{
		TextAsset[] prefabs = Resources.LoadAll<TextAsset>("SlotsSaves");
		List<string> toReturn = new List<string>();
		foreach(TextAsset prefab in prefabs)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(prefab.text);
			toReturn.Add(xml.ChildNodes[0].ChildNodes[0].InnerText);
		}
		return toReturn;
	}

	/// <summary>
	/// Counts the defenses in a plain scenario file by name. It reads "id", accepts the
	/// IsTheIdDefense(false) ids plus id 10, and ids that map to the same name add to one count.
	/// </summary>
	public static ObmelorDictionary<string, int> GetTurretsFromThisLevel(string fileName)
	{
		SimpleJSON.JSONClass jsonMap = SimpleJSON.JSON.Parse(load("ScenariosSaves/"+fileName)).AsObject;
		ObmelorDictionary<string, int> turrets = new ObmelorDictionary<string, int>();
		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int gridID = element.AsObject["id"].AsInt;
			if (Tools.IsTheIdDefense(gridID, false) || gridID == 10)
			{
				string defName = DefenseEditorManager.getDefenseNameBasedOnID(gridID);
				if (turrets.ContainsKey(defName))
					turrets[defName] = turrets[defName] + 1;
				else
					turrets.Add(defName, 1);
			}
		}
		return turrets;
	}

	/// <summary>
	/// Uses the same filter as GetTurretsFromThisLevel, so for the same file it equals the sum of
	/// that dictionary's values.
	/// </summary>
	public static int GetTurretsNumberThisLevel(string fileName)
	{
		SimpleJSON.JSONClass jsonMap = SimpleJSON.JSON.Parse(load("ScenariosSaves/"+fileName)).AsObject;
		int count = 0;
		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int gridID = element.AsObject["id"].AsInt;
			if (Tools.IsTheIdDefense(gridID, false) || gridID == 10)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Counts the IsTheIdDefense(false) ids but leaves out id 10.
	/// </summary>
	public static int GetTurretsNumberThisLevelThatCountsForArtifacts(string fileName)
	{
		SimpleJSON.JSONClass jsonMap = SimpleJSON.JSON.Parse(load("ScenariosSaves/"+fileName)).AsObject;
		int count = 0;
		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int gridID = element.AsObject["id"].AsInt;
			if (Tools.IsTheIdDefense(gridID, false) && gridID != 10)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Counts only the cells whose "id" is 23.
	/// </summary>
	public static int GetEnergyGeneratorsNumberThisLevel(string fileName)
	{
		SimpleJSON.JSONClass jsonMap = SimpleJSON.JSON.Parse(load("ScenariosSaves/"+fileName)).AsObject;
		int count = 0;
		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int gridID = element.AsObject["id"].AsInt;
			if (gridID == 23)
				count++;
		}
		return count;
	}

	/// <summary>
	/// fileName is usually the scenario text itself rather than a file name. Text starting with
	/// "&lt;scenario&gt;" is converted from XML to JSON first. The value "NULL", when forceAlliance
	/// is false, loads the PlayerPrefs copy instead, and the first time that key is missing it is
	/// seeded from ScenariosSaves/1a_1.
	/// </summary>
	public static void loadScenarioXmlDefense(string fileName, int moveZ = 0, bool forceAlliance = false)
	{
		if(!forceAlliance && !fileName.Contains("__temp"))
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		
		GridControl.instance.cleanSceanrio();
        GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
        GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
        for (int x = 0; x < 30; x++) 
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
				GridControl.instance.gridIDs[0,x,z] = 777;

		SimpleJSON.JSONClass jsonMap = new SimpleJSON.JSONClass();
		if(!forceAlliance && fileName == "NULL" && !PlayerPrefs.HasKey(DEFENCE_EDITOR_SAVE_NAME))
		{
			PlayerPrefs.SetString(DEFENCE_EDITOR_SAVE_NAME, load("ScenariosSaves/1a_1"));
		}
		if(!forceAlliance && fileName == "NULL")
			jsonMap = SimpleJSON.JSON.Parse(PlayerPrefs.GetString(DEFENCE_EDITOR_SAVE_NAME)).AsObject;
		else {
			if (fileName.StartsWith ("<scenario>")) {
				fileName = XML_ToJSONTools.XML_ToJSON_BattleMap (fileName);
			}
			jsonMap = SimpleJSON.JSON.Parse(fileName).AsObject;
		}
			
		// With forceAlliance, the cells of the default case get sequential unique ids from 1 in
		// array order. For example, three such cells get 1, 2 and 3. Titan and 0 cells get none.
		int uniqueId2 = 1;
		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int x = element.AsObject["x"].AsInt;
			int z = element.AsObject["z"].AsInt + moveZ;
			int gridID = element.AsObject["id"].AsInt;
			switch (gridID) {
				case Tools.TITAN_5_ID:
				case Tools.TITAN_11_ID:
				case Tools.TITAN_12_ID: 
					// A titan cell takes its "ai" value, for example 10003, only when that value
					// is 10000 or more. Otherwise nothing is written and the cell keeps 777.
					if (element["ai"].AsInt >= 10000)
						GridControl.instance.gridIDs[0,x,z] = element["ai"].AsInt;
					break;
				case 0: GridControl.instance.gridIDs[0,x,z] = 778; break;
				default:
					if(forceAlliance)
					{
						GridControl.instance.gridUniqueIDs[0,x,z] = uniqueId2;
						GridControl.instance.uniqueIdsList.Add(uniqueId2);
						uniqueId2++;
					}
					GridControl.instance.gridIDs[0,x,z] = gridID;
					break;
			}
		}
		
		foreach(SimpleJSON.JSONNode element in jsonMap["slots"].AsArray)
		{
			int w = element.AsObject["w"].AsInt;
			int h = element.AsObject["h"].AsInt;
			int x = element.AsObject["x"].AsInt;
			int z = element.AsObject["z"].AsInt + moveZ;
			GridControl.instance.slotWidthAndHeightIDs[x,z,0] = w;
			GridControl.instance.slotWidthAndHeightIDs[x,z,1] = h;
		}

		// Runs after the grid and slots are filled and before obstacles are created. Unlike the
		// alliance loader, no barrier filter and no z limit are applied.
		GridControl.instance.recreateScenario();

		foreach(SimpleJSON.JSONNode element in jsonMap["obstacles"].AsArray)
		{
			int id = element.AsObject["id"].AsInt;
			float x = element.AsObject["x"].AsFloat;
			float z = element.AsObject["z"].AsFloat + moveZ;
			float rx = element.AsObject["rot"].AsObject["x"].AsFloat;
			float ry = element.AsObject["rot"].AsObject["y"].AsFloat;
			float rz = element.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = element.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = element.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = element.AsObject["scale"].AsObject["z"].AsFloat;

			ObjectCreationManager.instance.CreateObstacle(id,x,z,rx,ry,rz,scaleX,scaleY,scaleZ);
		}
	}

	/// <summary>
	/// A fileName shorter than 100 characters is treated as a resource name, so "level_3" loads
	/// ScenariosSaves/level_3. A longer string is parsed directly as JSON. No moveZ shift is
	/// applied.
	/// </summary>
	public static void loadScenarioXml(string fileName)
	{
		if(!fileName.Contains("__temp"))
			UIAndCreationControl.CURRENT_LOADED_LEVEL = fileName;
		
		GridControl.instance.cleanSceanrio();
        GridControl.instance.gridIDs = new int[6, 30, GridControl.WORLD_HEIGHT];
        GridControl.instance.slotWidthAndHeightIDs = new int[30, GridControl.WORLD_HEIGHT, 2];
        for (int x = 0; x < 30; x++) 
			for (int z = 0; z < GridControl.WORLD_HEIGHT; z++)
				GridControl.instance.gridIDs[0,x,z] = 777;

		SimpleJSON.JSONClass jsonMap = new SimpleJSON.JSONClass();
		if(fileName.Length < 100)
			jsonMap = SimpleJSON.JSON.Parse(load("ScenariosSaves/"+fileName)).AsObject;
		else
			jsonMap = SimpleJSON.JSON.Parse(fileName).AsObject;

		foreach(SimpleJSON.JSONNode element in jsonMap["grid"].AsArray)
		{
			int x = element.AsObject["x"].AsInt;
			int z = element.AsObject["z"].AsInt;
			int gridID = element.AsObject["id"].AsInt;
			switch (gridID) {
				case Tools.TITAN_5_ID:
				case Tools.TITAN_11_ID:
				case Tools.TITAN_12_ID: 
					if (element["ai"].AsInt >= 10000)
						GridControl.instance.gridIDs[0,x,z] = element["ai"].AsInt;
					break;
				case 0: GridControl.instance.gridIDs[0,x,z] = 778; break;
				default:GridControl.instance.gridIDs[0,x,z] = gridID;break;
			}
		}
			
		foreach(SimpleJSON.JSONNode element in jsonMap["slots"].AsArray)
		{
			int w = element.AsObject["w"].AsInt;
			int h = element.AsObject["h"].AsInt;
			int x = element.AsObject["x"].AsInt;
			int z = element.AsObject["z"].AsInt;
			GridControl.instance.slotWidthAndHeightIDs[x,z,0] = w;
			GridControl.instance.slotWidthAndHeightIDs[x,z,1] = h;
		}
		
		GridControl.instance.recreateScenario();
		
		foreach(SimpleJSON.JSONNode element in jsonMap["obstacles"].AsArray)
		{
			int id = element.AsObject["id"].AsInt;
			float x = element.AsObject["x"].AsFloat;
			float z = element.AsObject["z"].AsFloat;
			float rx = element.AsObject["rot"].AsObject["x"].AsFloat;
			float ry = element.AsObject["rot"].AsObject["y"].AsFloat;
			float rz = element.AsObject["rot"].AsObject["z"].AsFloat;
			float scaleX = element.AsObject["scale"].AsObject["x"].AsFloat;
			float scaleY = element.AsObject["scale"].AsObject["y"].AsFloat;
			float scaleZ = element.AsObject["scale"].AsObject["z"].AsFloat;
            
			ObjectCreationManager.instance.CreateObstacle(id,x,z,rx,ry,rz,scaleX,scaleY,scaleZ);
		}
	}

	/// <summary>
	/// Unity asset names carry no extension. Names containing ".meta" or "__temp" are left out of
	/// the list.
	/// </summary>
	public static List<string> getAllScenariosSavesFileNames()
	{
		List<string> toReturn = new List<string>();
		TextAsset[] maps = Resources.LoadAll<TextAsset>("ScenariosSaves");
		foreach(TextAsset map in maps) 
		{
			if(!map.name.Contains(".meta") && !map.name.Contains("__temp"))
				toReturn.Add(map.name);
		}
		return toReturn;
	}

	/// <summary>
	/// The path is relative to the process working directory. FileInfo.Delete does nothing if the
	/// file does not exist.
	/// </summary>
	public static void Delete(string nameOfFile)
	{
		FileInfo file = new FileInfo("./Assets/Resources/"+nameOfFile); 
		file.Delete();
	}

	/// <summary>
	/// Replaces the file rather than appending to it: an existing file is deleted and recreated
	/// through CreateText, which writes UTF-8. The path is relative to the working directory under
	/// ./Assets/Resources.
	/// </summary>
	public static void save(string nameOfFile,string data)
	{
		StreamWriter tw;
		FileInfo theSourceFile = new FileInfo("./Assets/Resources/"+nameOfFile);
		
		if (!theSourceFile.Exists)
		{
			tw = theSourceFile.CreateText();
		}
		else
		{
			theSourceFile.Delete();
			tw = theSourceFile.CreateText();
			
		}
		tw.Write(data);
		tw.Close();
	}

	public static void Rename(string nameOfFile,string newNameOfFile)
	{
		// ".json" is appended to both names. File.Move throws if the target file already exists.
		File.Move("Assets/Resources/ScenariosSaves/"+nameOfFile+".json", "Assets/Resources/ScenariosSaves/"+newNameOfFile+".json");
	}

	public static string load(string nameOfFile)
	{
		// Replace removes every ".json" and ".xml" in the path, because Resources.Load takes paths
		// without extensions. If no asset matches, t1 is null and reading text throws.
		nameOfFile = nameOfFile.Replace (".json", string.Empty).Replace (".xml", string.Empty);
		TextAsset t1 = (TextAsset)Resources.Load(nameOfFile);
		string data = t1.text;
		return data;
	}
}
