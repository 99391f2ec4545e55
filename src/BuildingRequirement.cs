/*
 * Shows one building-level requirement as a localized line with the building's name and required
 * level, plus an ok or not-ok icon; Init returns whether the player's level of that building meets
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingRequirement : MonoBehaviour {

	public Text lblBuilding;
	public Image imgOk;
	public Image imgKO;

	public bool Init(BuildingType type, int levelRequired)
	{
		BuildingData building = GameDataManager.Instance.GetBuildingByType(type);
		lblBuilding.text = LocalizationManager.Instance.GetText("tid_building_requirement", building.name, levelRequired);
		bool available = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(building.type) >= levelRequired;
		imgOk.gameObject.SetActive(available);
		imgKO.gameObject.SetActive(!available);
		return available;
	}

}
