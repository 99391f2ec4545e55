/*
 * Runs the alliance defense map editor: it downloads the alliance map, builds the slots and scene,
 * tracks how many turrets each slot may still take, turns single taps into defense or titan
 * placements, and posts the edited map back. Init must run before CreateScenario, because
 * BuildScenario reads the slots array. Every download path, whether the map arrives, lacks a grid
 * or fails, ends in CallbackWhenFinishedDownloadingScenario, then BuildScenario, then
 * FinishBuldingScenario. PrepareSlotsData fills the per-slot dictionary that the placement checks
 * and UpdateSlots later find by z range. Titan changes collect in titansAdded and titansRemoved
 * until SaveScenario sends them with the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Obmelor.UI;
using Obmelor.Download;

public class AllianceDefenseEditorManager : MonoBehaviour
{
	public static bool SCENARIO_INITIATED;
	/// <summary>
	/// Drops the popup, prefab and slot references and empties the UI-control list and slot
	/// dictionary. The static instance is cleared only while it still points here, so a newer
	/// manager that already ran Awake keeps its registration.
	/// </summary>
	private void OnDestroy()
	{
		this.newDefensesPopupControl = null;
		this.defensesEvoPopup = null;
		this.repairTooltipPrefab = null;
		this.turretsPerSlotPrefab = null;
		this.bubblePrefab = null;
		this.selectTitanPopup = null;
		this.slots = null;
		this.slotsReversed = null;
		CleanUpUtils.CleanUp<UISlotTurretsControl>(ref this.draftControlsOfUiSlots);
		CleanUpUtils.CleanUp<GameObject, object[]>(ref this._eachSlotAndNumberOfTurrets);
		if (AllianceDefenseEditorManager.instance == this)
		{
			AllianceDefenseEditorManager.instance = null;
		}
	}

	/// <summary>
	/// Registers the singleton and creates the collections before Init or any network callback can
	/// use them: the titan and repair lists, the UI-control list and the slot dictionary.
	/// </summary>
	private void Awake()
	{
		AllianceDefenseEditorManager.instance = this;
		
		this._eachSlotAndNumberOfTurrets = new ObmelorDictionary<GameObject, object[]>();
		this.draftControlsOfUiSlots = new List<UISlotTurretsControl>();
		this.titansAdded = new List<KeyValuePair<int, string>>();
		this.titansRemoved = new List<int>();
		this.defensesRepaired = new List<int>();
	}

	/// <summary>
	/// Instance entry point for a UI button; it passes this editor's own popup to the static
	/// version.
	/// </summary>
	public void TestTitanPressed()
	{
		TestTitanPressed(this.selectTitanPopup);
	}

	// The titan button of both editors: the selected icon cancelled, then the select-team popup opened or closed.
	public static void TestTitanPressed(SelectTeamPopupControl_NEW selectTitanPopup)
	{
		if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
		{
			// When the active icon is the titan button itself, the press only switches that icon
			// off and the popup is left as it is.
			if (DefenseIconControl.CURRENT_DEFENSE_ICON == DefensesBottomPanel.instance.titanButtonControl)
			{
				DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				DefenseIconControl.CURRENT_DEFENSE_ICON = null;
				return;
			}
			DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			DefenseIconControl.CURRENT_DEFENSE_ICON = null;
		}
		// Init runs after every toggle, whether the popup has just opened or closed.
		selectTitanPopup.gameObject.SetActive(!selectTitanPopup.gameObject.activeSelf);
		selectTitanPopup.Init(null, null, false, -1,null);
	}

	/// <summary>
	/// Resets the loading flag, time scale and pause before loading the BattleEditor scene, so that
	/// scene does not start frozen.
	/// </summary>
	private void onCompletedLoadingScreen()
	{
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		Time.timeScale = 1f;
		GlobalVariables.PAUSE = false;
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}

	/// <summary>
	/// Keeps the per-slot turret budget and the slot types, and builds a reversed copy: slots
	/// {3,5,4} give slotsReversed [4,5,3]. The same values also go to the bottom panel.
	/// </summary>
	public void Init(ObmelorDictionary<string, int> defenses, int[] slotsValue, int turretsPerSlotValue, int maxTitansValue)
	{
		this.turretsPerSlot = turretsPerSlotValue;
		this.slots = slotsValue;
		this.slotsReversed = new List<int>();
		for (int i = this.slots.Length-1; i >= 0; i--)
		{
			this.slotsReversed.Add(this.slots[i]);
		}

		DefensesBottomPanel.instance.Init(defenses, slotsValue, turretsPerSlotValue, maxTitansValue);
	}

	/// <summary>
	/// In initial editing the map is fetched straight away with an empty hash, so the alliance's
	/// own map id is used. Otherwise the map status is fetched first, because its hash selects the
	/// map.
	/// </summary>
	public void CreateScenario()
	{
		if (MegaManagerAllianceDefense.INITIAL_EDITING)
		{
			AllianceDefenseEditorManager.GetTheDefenseScenario(new Action<SimpleJSON.JSONClass>(this.GotMap), new Action<string>(this.DidntGetMap), string.Empty);
			return;
		}
		GetThePvPAllianceMap();
	}

	private void GetThePvPAllianceMap()
	{
		GetTheDefenseScenarioWonderOwnerStatus(new Action<SimpleJSON.JSONClass>(GotMapStatus), new Action<string>(DidntGetMapStatus));
	}

	/// <summary>
	/// The status data is stored globally, and its "hash" field becomes the map parameter of the
	/// follow-up request, so this request has to finish first.
	/// </summary>
	private void GotMapStatus(SimpleJSON.JSONClass json)
	{
		Debug.Log(json);
		MegaManagerBattle.ALLIANCE_MAP_STATUS = json["data"].AsObject;
		GetTheDefenseScenario(new Action<SimpleJSON.JSONClass>(GotMapWithStatus), new Action<string>(DidntGetMap), MegaManagerBattle.ALLIANCE_MAP_STATUS["hash"].Value);
		
	}

	/// <summary>
	/// A failed status request shows the loading panel with Quit as its immediate callback. The
	/// editor therefore exits instead of falling back to the local map, which is what DidntGetMap
	/// does.
	/// </summary>
	private void DidntGetMapStatus(string msg)
	{
		Debug.Log(msg);
		UILoadingPanelControl.instance.waitBeforeCallback = 0f;
		UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(MegaManagerAllianceDefense.instance.Quit);
		UILoadingPanelControl.instance.showHide(true);

	}

	/// <summary>
	/// Keeps the titans from the response and hides the loading panel. As in GotMap, a map object
	/// without a "grid" key counts as no map and leads to the local fallback.
	/// </summary>
	private void GotMapWithStatus(SimpleJSON.JSONClass json)
	{
		Debug.Log(json.ToString());
		MegaManagerAllianceDefense.titansFromMap = json["data"].AsObject["titans"].AsObject;

		UILoadingPanelControl.instance.showHide(false);
		if (!json["data"].AsObject["map"].AsObject.ContainsKey("grid"))
		{
			this.CallbackWhenFinishedDownloadingScenario(false, new SimpleJSON.JSONClass());
		}
		else
		{
			this.CallbackWhenFinishedDownloadingScenario(true, json["data"].AsObject);		
		}
	}

	/// <summary>
	/// Sends a GET to alliance/map/edit. An empty mapHash, which is the default, is replaced by the
	/// "map" field of the alliance info, so only a non-empty hash overrides it.
	/// </summary>
	public static void GetTheDefenseScenario(Action<SimpleJSON.JSONClass> callback, Action<string> errorCallback, string mapHash = "")
	{
		ObmelorDictionary<string, string> commonDictionary = Utils.CreateCommonDictionary("-1");
		commonDictionary.Add("map", (!(mapHash == string.Empty)) ? mapHash : MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["map"].Value);
		PVPCommunicationManager.Instance.StartCallService("alliance/map/edit", "GET", commonDictionary, callback, errorCallback);
	}

	/// <summary>
	/// Sends the same common parameters to alliance/map without a map parameter.
	/// </summary>
	public static void GetTheDefenseScenarioWonderOwnerStatus(Action<SimpleJSON.JSONClass> callback, Action<string> errorCallback)
	{
		ObmelorDictionary<string, string> commonDictionary = Utils.CreateCommonDictionary("-1");
		PVPCommunicationManager.Instance.StartCallService("alliance/map", "GET", commonDictionary, callback, errorCallback);
	}

	/// <summary>
	/// A response whose data.map lacks "grid" is passed on as a failure with an empty object, and
	/// that triggers the local fallback.
	/// </summary>
	private void GotMap(SimpleJSON.JSONClass json)
	{
		Debug.Log(json.ToString());
		if (!json["data"].AsObject["map"].AsObject.ContainsKey("grid"))
		{
			this.CallbackWhenFinishedDownloadingScenario(false, new SimpleJSON.JSONClass());
		}
		else
		{
			this.CallbackWhenFinishedDownloadingScenario(true, json["data"].AsObject);		
		}
	}
	/// <summary>
	/// A network error takes the same path as a map without a grid: the locally saved map is built.
	/// </summary>
	private void DidntGetMap(string msg)
	{
		Debug.Log(msg.ToString());
		this.CallbackWhenFinishedDownloadingScenario(false, new SimpleJSON.JSONClass());		
	}

	/// <summary>
	/// On success, map is the response's data object, which holds both "titans" and "map". On
	/// failure the argument is ignored: the map saved under ScenariosSaves/alliancemap is parsed,
	/// built shifted 280 along z, and posted at once with no callbacks so the server receives a
	/// map.
	/// </summary>
	private void CallbackWhenFinishedDownloadingScenario(bool v, SimpleJSON.JSONClass map)
	{
		if (v)
		{
			
			MegaManagerAllianceDefense.titansFromMap = map["titans"].AsObject;
			Debug.Log("TITANS OBJ: " + MegaManagerAllianceDefense.titansFromMap.ToString());
			this.BuildScenario(map["map"].AsObject, 0,false);
		}
		else
		{

			string mapString = SaveLoadManager.load("ScenariosSaves/alliancemap");
			
			map = SimpleJSON.JSON.Parse(mapString).AsObject;
			
			this.BuildScenario(map, 280,true);
			SaveScenario(null, null);
		}
	}

	/// <summary>
	/// The forced path hands the map to the scenario loader as a string. The normal path uses the
	/// alliance loader with the JSON object. Both take the same z shift.
	/// </summary>
	private void BuildScenario(SimpleJSON.JSONClass map, int moveZ = 0,bool forceRedoForAllianceWarMap = false)
	{
		if (forceRedoForAllianceWarMap)
		{
			SaveLoadManager.loadScenarioXmlDefense(map.ToString(),moveZ, true);
		}
		else
		{
			SaveLoadManager.loadAllianceScenarioXmlDefense(map, moveZ);
		}
		// Counts the slot types the map did not create. With 6 slots and 4 slot objects this gives
		// 2. The value also feeds the new-options popup.
		this.addSlots = this.slots.Length - ObjectCreationManager.instance.slotsObjects.Count;
		if (MegaManagerAllianceDefense.INITIAL_EDITING)
		{
			// Missing slots are only created during initial editing. The returned list is not
			// used, because FinishBuldingScenario then prepares every slot object with initial set
			// to true.
			this.CreateSlots(this.addSlots, this.slots);
		}
		this.FinishBuldingScenario(null, true);
	}

	/// <summary>
	/// Order matters: the camera and grid are set up around the end slots first, and
	/// PrepareSlotsData then fills the slot dictionary before the bottom panel counts and
	/// UpdateTurretsPerSlotNumber read it. The loading panel is hidden last.
	/// </summary>
	private void FinishBuldingScenario(List<GameObject> newSlots = null, bool initial = true)
	{
		CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
		CameraControl.instance.setTheCamaeraPositionAndRotation();
		GridControl.instance.turnOnOffUnwakables(false, true);
		GridControl.instance.updateSlotsTextures();
		GridControl.instance.createAdditionalSlotsOnBorders(true);
		// The free camera is limited between 3.5 past the last left slot's mesh and 4 short of the
		// last right slot's mesh along z.
		CameraControl.instance.setLimitsToFreeCamera(Tools.GetLastLeftSlot().Find("mesh").position.z + 3.5f, Tools.GetLastRightSlot().Find("mesh").position.z - 4f);
		// The flash effect is placed 6 units behind the last left slot and lifted 0.01, probably
		// so it does not flicker against the ground.
		GridControl.instance.slotFlash = ObjectsInstantiator.LoadObject(EffectsManager.instance.slotFlash, Tools.GetLastLeftSlot().position + Vector3.back * 6f + Vector3.up * 0.01f, EffectsManager.instance.slotFlash.transform.rotation);
		GridControl.instance.slotFlash.SetActive(true);
		EffectsManager.instance.turnOnOffFlashingLastLeftSlot(true);
		this.PrepareSlotsData(newSlots, initial);
		DefensesBottomPanel.instance.UpdateTurretsNumber(initial);
		DefensesBottomPanel.instance.UpdateTitansNumber(initial);
		this.UpdateTurretsPerSlotNumber();

		SetStatsManager.instance.initSetStatsToAllObjects();
		
		if (GlobalVariables.BARRIERS_ON)
			this.UpdateSlotBarriers();
		DefenseEditorManager.SCENARIO_INITIATED = true;
		UILoadingPanelControl.instance.showHide(false);
	}

	/// <summary>
	/// Because the counter starts at 1, only the 2nd, 4th and other even-numbered entries of
	/// slotsObjects are tested, and the two end slots are skipped. With 5 slots, entries 2 and 4
	/// are updated unless one of them is an end slot.
	/// </summary>
	public void UpdateSlotBarriers()
	{
		Transform lastRightSlot = Tools.GetLastRightSlot();
		Transform lastLeftSlot = Tools.GetLastLeftSlot();
		int num = 1;
		foreach (GameObject current in ObjectCreationManager.instance.slotsObjects)
		{
			if (num % 2 == 0 && current != lastRightSlot.gameObject && current != lastLeftSlot.gameObject)
			{
				current.GetComponent<SlotControl>().testForHavingDefensesAndUpdate(false);
			}
			num++;
		}
	}


	/// <summary>
	/// Each UI control gets the current turretsPerSlot. A negative result from UpdateMaxNumber
	/// means the control is skipped. Any other result is added to the remaining count of the slot
	/// that owns the control's target. This relies on PrepareSlotsData having already added an
	/// entry for that slot.
	/// </summary>
	private void UpdateTurretsPerSlotNumber()
	{
		using (List<UISlotTurretsControl>.Enumerator enumerator = this.draftControlsOfUiSlots.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UISlotTurretsControl current = enumerator.Current;
				int turretsPerSlotOldValue = current.UpdateMaxNumber(this.turretsPerSlot);
				if (turretsPerSlotOldValue < 0)
				{
					continue;
				}
				using (List<GameObject>.Enumerator enumerator2 = ObjectCreationManager.instance.slotsObjects.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						GameObject current2 = enumerator2.Current;
						if (current != null && current.target != null && current.target.parent.gameObject == current2)
						{
							// Entry [1] holds the remaining turret count as a boxed int, so it is
							// cast on reading and written back whole.
							int num = (int)this._eachSlotAndNumberOfTurrets[current2][1];
							num += turretsPerSlotOldValue;
							this._eachSlotAndNumberOfTurrets[current2][1] = num;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only when the alliance level is above the level stored in PlayerPrefs, which reads as 0
	/// when unset. Each turret type's gain is its count at this level minus its count at the
	/// previous level, or the full count at level 1. For example, canon 4 against 2 gives a gain of
	/// 2.
	/// </summary>
	public void InitNewOptionsDefensesPopup()
	{
		int num = MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt;
		if (num > PlayerPrefs.GetInt("lastLevelShowedDefenses"))
		{
			string initialSelection = null;
			ObmelorDictionary<string, int> obmelorDictionary = new ObmelorDictionary<string, int>();
			ObmelorDictionary<string, int> obmelorDictionary2 = (num != 1) ? GameDataManager.Instance.allianceData.defenseBuildingData[num - 1].turrets : null;
			ObmelorDictionary<string, int> turrets = GameDataManager.Instance.allianceData.defenseBuildingData[num].turrets;
			bool flag = false;
			foreach (KeyValuePair<string, int> current in turrets)
			{
				int num2 = current.Value;
				if (obmelorDictionary2 != null)
				{
					// This assumes the previous level's turret table holds every key of the
					// current level.
					num2 = current.Value - obmelorDictionary2[current.Key];
				}
				if (num2 > 0)
				{
					obmelorDictionary.Add(current.Key, num2);
				}
				if (num2 > 0)
				{
					// A gained type that had none at the previous level becomes the initial
					// selection. If there are several, the last one in enumeration order wins.
					if (obmelorDictionary2 == null || obmelorDictionary2[current.Key] == 0)
					{
						initialSelection = current.Key;
					}
					flag = true;
				}
			}
			// The points gain works like the turret gain: the difference from the previous level,
			// or the whole value at level 1.
			int num3 = (num != 1) ? (GameDataManager.Instance.allianceData.defenseBuildingData[num].points - GameDataManager.Instance.allianceData.defenseBuildingData[num - 1].points) : GameDataManager.Instance.allianceData.defenseBuildingData[num].points;
			
			// The popup is shown and the level remembered only when something changed: a turret
			// gain, a points gain or added slots.
			if (flag || num3 > 0 || this.addSlots > 0)
			{
				PlayerPrefs.SetInt("lastLevelShowedDefenses", num);
				this.newDefensesPopupControl.gameObject.SetActive(true);
				this.newDefensesPopupControl.Init(initialSelection, obmelorDictionary, num3, this.addSlots);
			}
		}
	}

	/// <summary>
	/// Returns without work for a non-initial call with no new slots. Otherwise the slots are
	/// sorted, and each one is paired with the UI control whose target is the slot's
	/// SlotTurretsTarget child. That control starts at the full turretsPerSlot, and the dictionary
	/// entry becomes {control, turretsPerSlot}.
	/// </summary>
	private void PrepareSlotsData(List<GameObject> newSlots = null, bool initial = true)
	{
		int num = 1;
		if (newSlots == null && !initial)
		{
			return;
		}
		List<GameObject> sortedSlotsFromList = Tools.GetSortedSlotsFromList((newSlots != null) ? newSlots : ObjectCreationManager.instance.slotsObjects);
		foreach (GameObject current in sortedSlotsFromList)
		{
			UISlotTurretsControl uISlotTurretsControl = null;
			using (List<UISlotTurretsControl>.Enumerator enumerator2 = this.draftControlsOfUiSlots.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					UISlotTurretsControl current2 = enumerator2.Current;
					if (current2.target == current.transform.Find("SlotTurretsTarget"))
					{
						uISlotTurretsControl = current2;
						break;
					}
				}
			}
			int num2 = this.turretsPerSlot;
			// A matching control has to exist for every slot, because the found control is used
			// without a check.
			uISlotTurretsControl.Init(num2);
			this._eachSlotAndNumberOfTurrets.Add(current, new object[]
			{
				uISlotTurretsControl,
				num2
			});
			num++;
		}
	}

	

	/// <summary>
	/// The count is taken once before the loop, so the slot types are read backwards from the
	/// unused front of slotsValue. With length 6 and count 4, i=1 reads index 1 and i=2 reads index
	/// 0. The last left slot is read again on each pass, so every new slot lands 6 further toward
	/// -z.
	/// </summary>
	private List<GameObject> CreateSlots(int number, int[] slotsValue)
	{
		int count = ObjectCreationManager.instance.slotsObjects.Count;
		List<GameObject> list = new List<GameObject>();
		for (int i = 1; i <= number; i++)
		{
			int num = slotsValue[slotsValue.Length - count - i];
			List<string> list2 = SaveLoadManager.getAllSlotsPrefabsNames();
			Transform lastLeftSlot = Tools.GetLastLeftSlot();
			int x = Mathf.RoundToInt(lastLeftSlot.transform.position.x);
			int num2 = Mathf.RoundToInt(lastLeftSlot.transform.position.z);
			List<string> list3 = new List<string>();
			foreach (string current in list2)
			{
				if (!(current == "empty"))
				{
					// Every prefab name other than "empty" has to begin with an integer slot type
					// before its first space. Names whose type matches the wanted one become
					// random candidates.
					int num4 = int.Parse(current.Split(new char[]
					{
						' '
					})[0]);
					if (num4 == num)
					{
						list3.Add(current);
					}
				}
			}
			string prefabName = list3[UnityEngine.Random.Range(0, list3.Count)];
			GameObject gameObject = SaveLoadManager.loadSlotXml(prefabName, x, num2 - 6, false);
			gameObject.GetComponent<SlotControl>().registerSlot();
			gameObject.GetComponent<SlotControl>().unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
			list.Add(gameObject);
			List<GameObject> list4 = new List<GameObject>();
			// Every towersArea clone under the new slot is gathered and then destroyed.
			foreach (Transform t in gameObject.transform)
			{
				if (t.name == "towersArea(Clone)")
				{
					list4.Add(t.gameObject);
				}
			}
			foreach (GameObject current2 in list4)
			{
				UnityEngine.Object.Destroy(current2);
			}
			
		}
		// Returns null rather than an empty list when number is 0 or less.
		if (list.Count == 0)
		{
			return null;
		}
		return list;
	}

	/// <summary>
	/// Serializes the current map, then POSTs it to alliance/map/edit together with the titan
	/// change list, as a coroutine on this object. The player data save runs right away, without
	/// waiting for the response. Both callbacks may be null, as on the fallback path.
	/// </summary>
	public void SaveScenario(System.Action<SimpleJSON.JSONClass> callback,System.Action<string> callbackError)
	{
		MegaManagerAllianceDefense.instance.doNotShowPopup = true;
		this._currentScenarioXml = SaveLoadManager.saveAllianceScenarioXml();

		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
		dict.Add("map", this._currentScenarioXml);
		dict.Add("titans",this.GetTitansForMapArrayString());
		StartCoroutine(ConnectionManager.Instance.CallService("alliance/map/edit", "POST", dict, callback, callbackError, ConnectionManager.SERVICE.GAME));

		PlayerManager.Instance.player.SaveData();
	}

	public void AddedRepairedDefense(int id)
	{
		this.defensesRepaired.Add(id);
	}
	/// <summary>
	/// Lists each addition as an object with "id" and "ref", followed by each removal as an object
	/// with "id" only. Added (12, ref) and removed 5 give two objects, the second without a ref.
	/// </summary>
	public string GetTitansForMapArrayString()
	{
		SimpleJSON.JSONArray arr = new SimpleJSON.JSONArray();
		foreach (KeyValuePair<int,string> pair in this.titansAdded)
		{
			SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
			obj["id"] = new SimpleJSON.JSONData(pair.Key);
			obj["ref"] = new SimpleJSON.JSONData(pair.Value);
			arr.Add(obj);
		}
		foreach (int id in this.titansRemoved)
		{
			SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
			obj["id"] = new SimpleJSON.JSONData(id);

			arr.Add(obj);
		}
		return arr.ToString();
	}
	/// <summary>
	/// Uses the part of each ref after the first underscore as the key, with the unique id as the
	/// value. A ref "abc_t3" gives the key "t3", and any further underscore cuts the key short.
	/// </summary>
	public SimpleJSON.JSONClass GetTitansForCommand()
	{
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
		
		foreach (KeyValuePair<int, string> pair in this.titansAdded)
		{
			obj[pair.Value.Split('_')[1]] = new SimpleJSON.JSONData(pair.Key);
		}

		return obj;
	}


	/// <summary>
	/// First cancels a pending removal of the same id. It then finds the titan whose defense has
	/// this unique id, with the last match winning, and looks up that titan's key among the
	/// player's titans. If nothing matches, the key stays empty and the ref ends in "_".
	/// </summary>
	public void AddedTitan(int id)
	{
		if (this.titansRemoved.Contains(id))
		{
			this.titansRemoved.Remove(id);
		}

		Titan titan = null;
		foreach (BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
		{
			if (obj == null || obj.obj == null || obj.objectId == null)
				continue;
			if (obj.objectId.uniqueId == id)
				titan = obj.objectId.titanClass;
		}

		
		string myRefTitanId = string.Empty;
		foreach (KeyValuePair<string, Titan> pair in PlayerManager.Instance.player.titans)
		{
			if (pair.Value == titan)
			{
				myRefTitanId = pair.Key;
				break;
			}
		}

		Debug.Log(titan + " | " + id + " | " + myRefTitanId + " | " + ConnectionManager.userID + "_" + myRefTitanId);
		this.titansAdded.Add(new KeyValuePair<int, string>(id,ConnectionManager.userID + "_" + myRefTitanId));

	}

	/// <summary>
	/// Rebuilds the same (id, ref) pair that AddedTitan stored; KeyValuePair equality compares both
	/// fields. The addition is dropped if present, and the id is recorded as removed in every case.
	/// A titan added and removed in one session therefore only reaches the server as a removal.
	/// </summary>
	public void RemovedTitan(int id)
	{

		Titan titan = null;
		foreach (BattleObject obj in ObjectCreationManager.ALL_DEFENSES)
		{
			if (obj == null || obj.obj == null || obj.objectId == null)
				continue;
			if (obj.objectId.uniqueId == id)
				titan = obj.objectId.titanClass;
		}

		string myRefTitanId = string.Empty;
		foreach (KeyValuePair<string, Titan> pair in PlayerManager.Instance.player.titans)
		{
			if (pair.Value == titan)
			{
				myRefTitanId = pair.Key;
				break;
			}
		}

		if (this.titansAdded.Contains(new KeyValuePair<int, string>(id,ConnectionManager.userID + "_" + myRefTitanId)))
		{
			this.titansAdded.Remove(new KeyValuePair<int, string>(id, ConnectionManager.userID + "_" + myRefTitanId));
		}
		this.titansRemoved.Add(id);
	}

	/// <summary>
	/// A slot covers the rounded z of its position up to 5 more, inclusive, matching the spacing of
	/// 6. A slot at z 12 covers 12 to 17. Placement needs turrets left in that slot and the bottom
	/// panel accepting the removal of one defense of this name. If the panel refuses, the loop goes
	/// on to later slots.
	/// </summary>
	public bool CheckIfCanPlaceDefenseOnThisSlotAndManage(int z, string defenseName)
	{
		bool result = false;
		int theIDOfThisDefense = getDefenseIDBasedOnName(defenseName);
		foreach (GameObject current in ObjectCreationManager.instance.slotsObjects)
		{
			int num = Mathf.RoundToInt(current.transform.position.z);
			if (z >= num && z <= num + 5)
			{
				int num2 = (int)this._eachSlotAndNumberOfTurrets[current][1];
				if (num2 > 0 && DefensesBottomPanel.instance.RemoveDefense(defenseName))
				{
					this.UpdateSlots(z, -1);
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Adds i to the first slot whose z range contains z and copies the new count to its UI
	/// control. A call with -1 uses up one turret.
	/// </summary>
	public void UpdateSlots(int z, int i)
	{
		foreach (GameObject current in ObjectCreationManager.instance.slotsObjects)
		{
			int num = Mathf.RoundToInt(current.transform.position.z);
			if (z >= num && z <= num + 5)
			{
				int num2 = (int)this._eachSlotAndNumberOfTurrets[current][1];
				num2 += i;
				this._eachSlotAndNumberOfTurrets[current][1] = num2;
				(this._eachSlotAndNumberOfTurrets[current][0] as UISlotTurretsControl).currentTurrets = num2;
				break;
			}
		}
	}

	/// <summary>
	/// Applies the same range and remaining-count test as the managing version, but changes no
	/// counts or panel state.
	/// </summary>
	public bool CheckIfCanPlaceDefenseOnThisSlot(int z, string defenseName)
	{
		int theIDOfThisDefense = getDefenseIDBasedOnName(defenseName);
		foreach (GameObject current in ObjectCreationManager.instance.slotsObjects)
		{
			int num = Mathf.RoundToInt(current.transform.position.z);
			if (z >= num && z <= num + 5)
			{
				int num2 = (int)this._eachSlotAndNumberOfTurrets[current][1];
				if (num2 > 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Arms defense placement. Update reads the name on the next qualifying tap.
	/// </summary>
	public void initDeployOfThisDefense(string name)
	{
		this._currentDeployingName = name;
		this.deployingDefense = true;
	}

	public void setCameraToRightSlot()
	{
		CameraControl.instance.target = Tools.GetLastRightSlot().Find("mesh");
	}

	/// <summary>
	/// Cancels any active icon and clears bubbles before opening and initializing the evolution
	/// popup.
	/// </summary>
	public void DefensesEvolutionPopupClick()
	{
		if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
		{
			DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
		}
		UIManager.instance.CheckForBubbleAndCleanUp();
		this.defensesEvoPopup.gameObject.SetActive(true);
		this.defensesEvoPopup.Init();
	}

	/// <summary>
	/// Sends the upgrade command before the popup is hidden.
	/// </summary>
	public void DefensesEvolutionPopupClickExit()
	{
		this.defensesEvoPopup.SendDefensesUpgradeCommand();
		this.defensesEvoPopup.gameObject.SetActive(false);
	}

	private void Update()
	{
		
		// Multi-touch is left to camera gestures, so no grid input or door creation happens on
		// those frames.
		if (Input.touchCount > 1)
		{
			return;
		}
		// The door is created the first frame none exists. Its armor comes from alliance level
		// data in the defense editor, from the PvP level in PvP, and otherwise from the level
		// generator data. Object 7 matches "wonder" in the name table.
		if (GridControl.instance.doorObject == null)
		{
			int armor = 0;
		
			if (GridControl.instance.isDefenseEditor)
			{
				armor = GameDataManager.Instance.allianceData.defenseBuildingData[MegaManagerAllianceDefense.allianceInfo["alliance"].AsObject["level"].AsInt].doorArmor;
			}
			else 
			if (MegaManagerBattle.instance.isPvP)
			{
				armor = GameDataManager.Instance.allianceData.defenseBuildingData[GlobalVariables.PvP.LEVEL].doorArmor;
			}
			else // scenario
			{
                armor = (int)GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].doorArmor;
			}
			GridControl.instance.doorObject = ObjectCreationManager.instance.createObject(ObjectCreationManager.instance.objects[7], 7, GridControl.DOORS_POSITION[0], GridControl.DOORS_POSITION[1], true, true, "-1", armor);
		}
		if (ChatManager.Instance.chatController.opened)
		{
			return;
		}
		if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
		{
			return;
		}
		// A default pair, with a null key and a null titan, means no titan is waiting, so the tap
		// is handled as defense placement.
		if (this.deplyingTitan.Equals(default(System.Collections.Generic.KeyValuePair<string, Titan>)))
		{
			if (this.deployingDefense)
			{
				// A door is never placed by a tap.
				if (this._currentDeployingName == "door")
				{
					return;
				}
				if (Input.touchCount == 1)
				{
					Touch touch = Input.GetTouch(0);
					// A tap only counts when the touch ends with a camera drag of at most 22, so
					// dragging the view places nothing. The first ray hit on layer 9 decides the
					// cell.
					if (touch.phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
						RaycastHit[] array = Physics.RaycastAll(ray, 100f);
						RaycastHit[] array2 = array;
						for (int i = 0; i < array2.Length; i++)
						{
							RaycastHit raycastHit = array2[i];
							if ((raycastHit.collider).gameObject.layer == 9)
							{
								GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
								int num = Mathf.RoundToInt(raycastHit.point.x);
								int num2 = Mathf.RoundToInt(raycastHit.point.z);
								GameObject gameObject = ObjectCreationManager.instance.createObject(GridControl.instance.GetDefensePrefab(AllianceDefenseEditorManager.getDefenseIDBasedOnName(this._currentDeployingName)), AllianceDefenseEditorManager.getDefenseIDBasedOnName(this._currentDeployingName), num, num2, true, false, "-1", 1);
								ObjectID component = gameObject.GetComponent<ObjectID>();
								// The grid is registered once with true. Only when that succeeds
								// and the slot budget has been taken does the defense get a unique
								// id and stats and get registered again with false. Any failure
								// removes the object from both global lists and destroys it.
								if (GridControl.instance.registerMeOnGrid(component.myID, gameObject, num, num2, true, gameObject.GetComponent<StatsControl>()))
								{
									if(this.CheckIfCanPlaceDefenseOnThisSlotAndManage(num2, this._currentDeployingName))
									{
										component.uniqueId = GridControl.instance.GetFirstUniqueId();
										SetStatsManager.instance.SetStatstoThisDefense(gameObject, false);
										GridControl.instance.registerMeOnGrid(component.myID, gameObject, num, num2, false, gameObject.GetComponent<StatsControl>());
									}
									else
									{
										ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(gameObject);
										ObjectCreationManager.ALL_DEFENSES.Remove(component.myBattleObject);
										UnityEngine.Object.Destroy(gameObject);
										UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_turrets");
									}
									
								}
								else
								{
									ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(gameObject);
									ObjectCreationManager.ALL_DEFENSES.Remove(component.myBattleObject);
									UnityEngine.Object.Destroy(gameObject);
									UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
								}
								break;
							}
						}
					}
				}
			}
		}
		else if (Input.touchCount == 1)
		{
			Touch touch2 = Input.GetTouch(0);
			if (touch2.phase == TouchPhase.Ended)
			{
				if (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
				{
					Ray ray2 = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
					RaycastHit[] array3 = Physics.RaycastAll(ray2, 100f);
					RaycastHit[] array4 = array3;
					for (int j = 0; j < array4.Length; j++)
					{
						RaycastHit raycastHit2 = array4[j];
						if ((raycastHit2.collider).gameObject.layer == 9)
						{
							GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
							int num3 = Mathf.RoundToInt(raycastHit2.point.x);
							int num4 = Mathf.RoundToInt(raycastHit2.point.z);
							// A titan can only go on a grid cell whose id is 0. An occupied cell
							// shows a message and clears the pending titan.
							if (GridControl.instance.gridIDs[0, num3, num4] == 0)
							{
								GameObject gameObject2 = GridControl.instance.CreateTitian(this.deplyingTitan, num3, num4, false, false, -1);
								ObjectID component2 = gameObject2.GetComponent<ObjectID>();
								// The bottom panel has to accept the titan. If it does, the titan
								// gets an id, is marked as mine and is recorded for saving. If
								// not, it is unregistered and destroyed. Either way the pending
								// titan and the active icon are cleared.
								if (DefensesBottomPanel.instance.RemoveTitan(this.deplyingTitan.Value))
								{
									this.deplyingTitan = default(System.Collections.Generic.KeyValuePair<string, Titan>);
									component2.uniqueId = GridControl.instance.GetFirstUniqueId();
									component2.isMine = true;
									this.AddedTitan(component2.uniqueId);

									if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
									{
										DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
										DefenseIconControl.CURRENT_DEFENSE_ICON = null;
									}
									
								}
								else
								{
									this.deplyingTitan = default(System.Collections.Generic.KeyValuePair<string, Titan>);
									GridControl.instance.unregisterMeFromGrid(component2.myID, num3, num4, gameObject2.GetComponent<StatsControl>());
									ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(gameObject2);
									ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(component2.myBattleObject);
									UnityEngine.Object.Destroy(gameObject2);
									UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_titans");
									if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
									{
										DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
										DefenseIconControl.CURRENT_DEFENSE_ICON = null;
									}
								}
								break;
							}
							UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
							this.deplyingTitan = new KeyValuePair<string, Titan>();
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Maps a defense id to its name. Unknown ids give an empty string. This is the inverse of
	/// getDefenseIDBasedOnName, so 19 gives "cannon_2" and maps back to 19.
	/// </summary>
	public static string getDefenseNameBasedOnID(int ID)
	{
		int num = ID;
		switch (num)
		{
		case 7:
			return "wonder";
		case 4:
			return "canon";
		case 2:
			return "mortar";
		case 3:
			return "missile";
		case 1:
			return "wall";
		case 10:
			return "mine";
		case 9:
			return "tesla";
		case 8:
			return "ghost";
		case 13:
			return "dps";
		case 14:
			return "shield";
		case 23:
			return "generator";
		case 15:
			return "laser";
		case 16:
			return "slow_down";
		case 19:
			return "cannon_2";
		case 17:
			return "mortar_3";
		case 18:
			return "missile_5";
		case 21:
			return "tesla_4";
		case 20:
			return "ghost_6";
		case 22:
			return "tesla_7";
		}
		return string.Empty;
	}

	/// <summary>
	/// Maps a numbered variant to its base name; both tesla variants give "tesla". Base names and
	/// unknown names give an empty string, so callers have to handle that.
	/// </summary>
	public static string getSmallDefenseNameBasedOnBigName(string name)
	{
		switch (name)
		{
		case "cannon_2":
			return "canon";
		case "mortar_3":
			return "mortar";
		case "missile_5":
			return "missile";
		case "tesla_7":
		case "tesla_4":
			return "tesla";
		case "ghost_6":
			return "ghost";
		}
		return string.Empty;
	}

	/// <summary>
	/// Unknown names give 0, an id that the name table does not map back to any name.
	/// </summary>
	public static int getDefenseIDBasedOnName(string name)
	{
		switch (name)
		{
		case "wonder":
			return 7;
		case "canon":
			return 4;
		case "mortar":
			return 2;
		case "missile":
			return 3;
		case "wall":
			return 1;
		case "mine":
			return 10;
		case "tesla":
			return 9;
		case "ghost":
			return 8;
		case "dps":
			return 13;
		case "shield":
			return 14;
		case "generator":
			return 23;
		case "laser":
			return 15;
		case "slow_down":
			return 16;
		case "cannon_2":
			return 19;
		case "mortar_3":
			return 17;
		case "missile_5":
			return 18;
		case "tesla_4":
			return 21;
		case "ghost_6":
			return 20;
		case "tesla_7":
			return 22;
		}
		return 0;
	}

	public GameObject repairTooltipPrefab;

	public GameObject bubblePrefab;

	public GameObject turretsPerSlotPrefab;

	/// <summary>
	/// Set by initDeployOfThisDefense and read by Update; this code does not clear it after a
	/// placement.
	/// </summary>
	[HideInInspector]
	public bool deployingDefense;

	private string _currentDeployingName = string.Empty;

	/// <summary>
	/// The slot type for each position, as passed to Init. CreateSlots reads it from the end toward
	/// the front.
	/// </summary>
	public int[] slots;

	public List<int> slotsReversed;

	/// <summary>
	/// The starting turret budget of each slot, also pushed to every UI control as its maximum.
	/// </summary>
	public int turretsPerSlot;

	/// <summary>
	/// The UI controls, matched to slots through their target transform.
	/// </summary>
	public List<UISlotTurretsControl> draftControlsOfUiSlots;

	/// <summary>
	/// Maps each slot object to {its UI control, remaining turrets as a boxed int}.
	/// </summary>
	private ObmelorDictionary<GameObject, object[]> _eachSlotAndNumberOfTurrets;

	public NewOptionsDefensePopup newDefensesPopupControl;

	public DefenseEvolutionController defensesEvoPopup;

	public SelectTeamPopupControl_NEW selectTitanPopup;

	/// <summary>
	/// The map most recently serialized by SaveScenario.
	/// </summary>
	private string _currentScenarioXml = string.Empty;

	public static AllianceDefenseEditorManager instance;

	/// <summary>
	/// The number of slot types the loaded map lacked, from BuildScenario.
	/// </summary>
	public int addSlots;

	/// <summary>
	/// Repaired defense ids, appended by AddedRepairedDefense.
	/// </summary>
	public List<int> defensesRepaired;

	/// <summary>
	/// The titan waiting to be placed. A default pair means none.
	/// </summary>
	public KeyValuePair<string, Titan> deplyingTitan = default(KeyValuePair<string, Titan>);

	/// <summary>
	/// Pairs of unique id and ref waiting to be sent as additions.
	/// </summary>
	private List<KeyValuePair<int, string>> titansAdded;

	/// <summary>
	/// Unique ids waiting to be sent as removals.
	/// </summary>
	private List<int> titansRemoved;
}
