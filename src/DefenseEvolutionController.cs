using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The defenses' evolution popup of the defense editor: a card per defense, the chosen defense or upgrade, and the points spent, sent as one command when the popup closes, or given back for credits.
public class DefenseEvolutionController : MonoBehaviour
{
	public ToggleGroup toggleGroup;
	public GameObject rootDefenses;
	public GameObject defensePrefab;
	public UIDefensePanel defensePanel;
	public UIDefenseUpgradePanel upgradePanel;
	public Text lblPoints;
	private List<UIDefense> _defenses = new List<UIDefense>();
	// Points added this time: turret, evolution, points.
	private Dictionary<string, Dictionary<int, int>> _upgrades = new Dictionary<string, Dictionary<int, int>>();

	void OnDestroy()
	{
		toggleGroup = null;
		rootDefenses = null;
		defensePrefab = null;
		defensePanel = null;
		upgradePanel = null;
		lblPoints = null;
		_defenses.Clear();
	}

	public void Init()
	{
		_upgrades.Clear();
		foreach (UIDefense defense in _defenses)
			Destroy(defense.gameObject);
		_defenses.Clear();
		foreach (KeyValuePair<string, DefenseData> pair in GameDataManager.Instance.defensesData)
		{
			GameObject go = ObjectsInstantiator.LoadObject(defensePrefab);
			go.transform.SetParent(rootDefenses.transform, false);
			go.SetActive(true);
			UIDefense uiDefense = go.GetComponent<UIDefense>();
			uiDefense.Init(pair.Key, pair.Value, this);
			_defenses.Add(uiDefense);
		}
		defensePanel.gameObject.SetActive(false);
		upgradePanel.gameObject.SetActive(false);
		RefreshPoints();
	}

	public void DefensePressed(UIDefense defense)
	{
		upgradePanel.gameObject.SetActive(false);
		defensePanel.gameObject.SetActive(true);
		defensePanel.Init(defense);
	}

	public void UpgradePressed(UIDefenseUpgrade upgrade)
	{
		defensePanel.gameObject.SetActive(false);
		upgradePanel.gameObject.SetActive(true);
		upgradePanel.Init(upgrade);
	}

	public void RefreshPoints()
	{
		DefenseBuilding building = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		int points = GameDataManager.Instance.defenseBuildingData[building.currentLevel].points;
		lblPoints.text = string.Format("{0}/{1}", points - building.usedPoints, points);
	}

	// An upgrade opened the next evolution of a defense: the cards are filled again.
	public void RefreshData()
	{
		foreach (UIDefense defense in _defenses)
			defense.Init(defense.defenseName, defense.defenseData, this);
	}

	public void DefenseUpgraded(string turret, int evo)
	{
		if (!_upgrades.ContainsKey(turret))
			_upgrades[turret] = new Dictionary<int, int>();
		int points;
		_upgrades[turret].TryGetValue(evo, out points);
		_upgrades[turret][evo] = points + 1;
	}

	// The points spent on the evolutions given back for the defense config's price in credits.
	public void ResetPointsPressed()
	{
		int titanium, uranium, credits;
		if (!PlayerManager.Instance.player.ResourcesAvailable(0, 0, GameDataManager.Instance.resetPointsCredits, out titanium, out uranium, out credits))
		{
			PopupManager.Instance.ShowPopupNoCredits(credits);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		PlayerManager.Instance.player.RemoveResources(0, 0, GameDataManager.Instance.resetPointsCredits, "defense_reset", "defense");
		PlayerManager.Instance.player.ResetPoints();
		PlayerManager.Instance.player.SaveData();
		CommandManager.Instance.SendDefenseBuyCommand();
		Init();
	}

	public void SendDefensesUpgradeCommand()
	{
		if (_upgrades.Count > 0)
			CommandManager.Instance.SendDefensesUpgradeCommand(_upgrades);
		_upgrades = new Dictionary<string, Dictionary<int, int>>();
	}
}
