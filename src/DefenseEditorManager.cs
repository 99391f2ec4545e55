using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The editor of the player's own defense (the DefenseEditor scene), beside AllianceDefenseEditorManager for the
// alliance map: it lays out the saved scenario, keeps how many turrets each slot still takes, places the
// turret or titan being deployed where the player taps, and saves the scenario (kept in PlayerPrefs and sent to the
// game server's player/map, from where a PvP attacker's battle gets it).
public class DefenseEditorManager : MonoBehaviour
{
	public static DefenseEditorManager instance;
	public static bool SCENARIO_INITIATED;

	public GameObject bubblePrefab;
	public GameObject turretsPerSlotPrefab;
	public Button btnDeployTitan;
	public NewOptionsDefensePopup newDefensesPopupControl;
	public DefenseEvolutionController defensesEvoPopup;
	public SelectTeamPopupControl_NEW selectTitanPopup;
	public bool deployingDefense;
	public KeyValuePair<string, Titan> deplyingTitan;
	public List<Titan> defendingTitans = new List<Titan>();
	public List<UISlotTurretsControl> draftControlsOfUiSlots = new List<UISlotTurretsControl>();

	private int[] _slots;
	private int _turretsPerSlot;
	private string _currentDeployingName;
	private readonly Dictionary<GameObject, int> _freeTurretsPerSlot = new Dictionary<GameObject, int>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// The titan button (btnDeployTitan), as the alliance editor's.
	public void TestTitanPressed()
	{
		AllianceDefenseEditorManager.TestTitanPressed(selectTitanPopup);
	}

	public static string getDefenseNameBasedOnID(int id)
	{
		return AllianceDefenseEditorManager.getDefenseNameBasedOnID(id);
	}

	public static int getDefenseIDBasedOnName(string name)
	{
		return AllianceDefenseEditorManager.getDefenseIDBasedOnName(name);
	}

	// The map of the defender named levelName (its player id), as the scenario text GridControl.InitScenario reads.
	public static void GetTheDefenseScenario(Action<bool, string> callback, Func<IEnumerator, Coroutine> startCoroutine, bool pvp, string levelName, bool showLoading)
	{
		ObmelorDictionary<string, string> fields = Utils.CreateCommonDictionary("-1");
		fields["player"] = levelName;
		startCoroutine(ConnectionManager.Instance.CallService("player/map", "GET", fields,
			json => callback(true, json["data"]["map"].ToString()),
			error => callback(false, error)));
	}

	public void Init(ObmelorDictionary<string, int> defenses, int[] slotsValue, int turretsPerSlotValue, int maxTitansValue)
	{
		_slots = slotsValue;
		_turretsPerSlot = turretsPerSlotValue;
		DefensesBottomPanel.instance.Init(defenses, slotsValue, turretsPerSlotValue, maxTitansValue);
	}

	public void CreateScenario()
	{
		// "NULL" loads the saved map, seeded from the shipped default map on the first visit.
		SaveLoadManager.loadScenarioXmlDefense("NULL", 0, false);
		CountFreeTurrets();
		// The bottom panel's tallies recounted from the map, as the alliance editor does (the slots' free turrets are counted above).
		DefensesBottomPanel.instance.UpdateTurretsNumber(false);
		DefensesBottomPanel.instance.UpdateTitansNumber(false);
		SCENARIO_INITIATED = true;
	}

	// After the defense building's upgrade the slots may take more turrets.
	public void CreateScenarioAfterUpgrdae()
	{
		CreateScenario();
	}

	private void CountFreeTurrets()
	{
		_freeTurretsPerSlot.Clear();
		foreach (GameObject slot in ObjectCreationManager.instance.slotsObjects)
		{
			int z = Mathf.RoundToInt(slot.transform.position.z);
			int taken = 0;
			foreach (BattleObject bo in ObjectCreationManager.ALL_DEFENSES)
			{
				if (bo != null && bo.obj != null && bo.objectId.myID != 7 && bo.objectId.titanClass == null)
				{
					int dz = Mathf.RoundToInt(bo.transform.position.z);
					if (dz >= z && dz <= z + 5)
						taken++;
				}
			}
			_freeTurretsPerSlot[slot] = _turretsPerSlot - taken;
		}
		foreach (KeyValuePair<GameObject, int> slot in new List<KeyValuePair<GameObject, int>>(_freeTurretsPerSlot))
			ShowFreeTurrets(slot.Key, slot.Value);
	}

	private GameObject FindSlot(int z)
	{
		foreach (GameObject slot in ObjectCreationManager.instance.slotsObjects)
		{
			int slotZ = Mathf.RoundToInt(slot.transform.position.z);
			if (z >= slotZ && z <= slotZ + 5)
				return slot;
		}
		return null;
	}

	private void ShowFreeTurrets(GameObject slot, int free)
	{
		foreach (UISlotTurretsControl control in draftControlsOfUiSlots)
		{
			if (control != null && control.target != null && control.target.parent.gameObject == slot)
				control.currentTurrets = free;
		}
	}

	public void UpdateSlots(int z, int delta)
	{
		GameObject slot = FindSlot(z);
		if (slot == null || !_freeTurretsPerSlot.ContainsKey(slot))
			return;
		_freeTurretsPerSlot[slot] += delta;
		ShowFreeTurrets(slot, _freeTurretsPerSlot[slot]);
	}

	public bool CheckIfCanPlaceDefenseOnThisSlot(int z, string defenseName)
	{
		GameObject slot = FindSlot(z);
		return slot != null && _freeTurretsPerSlot.ContainsKey(slot) && _freeTurretsPerSlot[slot] > 0;
	}

	public void initDeployOfThisDefense(string name)
	{
		_currentDeployingName = name;
		deployingDefense = true;
	}

	public void SaveScenario(Action callback)
	{
		string map = SaveLoadManager.saveScenarioXml(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME, true);
		PlayerPrefs.SetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME, map);
		ObmelorDictionary<string, string> fields = Utils.CreateCommonDictionary("-1");
		fields.Add("map", map);
		StartCoroutine(ConnectionManager.Instance.CallService("player/map", "POST", fields, json => callback(), error => callback()));
		PlayerManager.Instance.player.SaveData();
	}

	void Update()
	{
		if ((!deployingDefense && deplyingTitan.Value == null) || GlobalVariables.IGNORE_NEXT_TAP_ON_GRID)
			return;
		if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Ended || Mathf.Abs(CameraControl.DELTA_MOVE) > 22f)
			return;
		foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.GetTouch(0).position), 100f))
		{
			if (hit.collider.gameObject.layer != (int)GridLayer.UNITY_TERRAIN_RAYCAST_LAYER)
				continue;
			GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			Place(Mathf.RoundToInt(hit.point.x), Mathf.RoundToInt(hit.point.z));
			return;
		}
	}

	// The tapped tile takes the titan picked in the select-team popup (DeployPressed), else the turret picked in the bottom panel.
	private void Place(int x, int z)
	{
		if (deplyingTitan.Value != null)
		{
			PlaceTitan(x, z);
			return;
		}
		int id = getDefenseIDBasedOnName(_currentDeployingName);
		GameObject defense = ObjectCreationManager.instance.createObject(GridControl.instance.GetDefensePrefab(id), id, x, z, true, false, "-1", 1);
		ObjectID objectId = defense.GetComponent<ObjectID>();
		StatsControl stats = defense.GetComponent<StatsControl>();
		if (GridControl.instance.registerMeOnGrid(id, defense, x, z, true, stats) && CheckIfCanPlaceDefenseOnThisSlot(z, _currentDeployingName)
			&& DefensesBottomPanel.instance.RemoveDefense(_currentDeployingName))
		{
			UpdateSlots(z, -1);
			SetStatsManager.instance.SetStatstoThisDefense(defense, false);
			GridControl.instance.registerMeOnGrid(id, defense, x, z, false, stats);
			deployingDefense = false;
		}
		else
		{
			ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(defense);
			ObjectCreationManager.ALL_DEFENSES.Remove(objectId.myBattleObject);
			Destroy(defense);
			UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
		}
	}

	// As the alliance editor places one, up to the level's titans; a placed titan defends (Titan.defender sends titans_defending).
	private void PlaceTitan(int x, int z)
	{
		KeyValuePair<string, Titan> titan = deplyingTitan;
		deplyingTitan = new KeyValuePair<string, Titan>();
		if (GridControl.instance.gridIDs[0, x, z] != 0)
		{
			UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_invalid_destination");
			return;
		}
		GameObject titanObject = GridControl.instance.CreateTitian(titan, x, z);
		ObjectID objectId = titanObject.GetComponent<ObjectID>();
		if (DefensesBottomPanel.instance.RemoveTitan(titan.Value))
			titan.Value.defender = true;
		else
		{
			GridControl.instance.unregisterMeFromGrid(objectId.myID, x, z, titanObject.GetComponent<StatsControl>());
			ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(titanObject);
			ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(objectId.myBattleObject);
			defendingTitans.Remove(titan.Value);
			Destroy(titanObject);
			UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab, "tid_maximum_titans");
		}
		if (DefenseIconControl.CURRENT_DEFENSE_ICON != null)
		{
			DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
			DefenseIconControl.CURRENT_DEFENSE_ICON = null;
		}
	}
}
