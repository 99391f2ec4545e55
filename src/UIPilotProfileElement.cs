/*
 * Shows one level on a pilot's profile with its city and sector names. A medal appears when the
 * normal-mode map value is 1, and a lock when the player cannot play the level. Pressing it clears
 * building context, stores the level and pilot in globals, and loads the battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotProfileElement : MonoBehaviour
{
	public Text lblCity;
	public Text lblSector;
	public GameObject locked;
	public GameObject medal;

	public LevelGeneratorData data;
	public string pilot;
	
	public void Init(LevelGeneratorData lgd, string aPilot)
	{
		this.data = lgd;
		lblCity.text = lgd.levelCustomName;
		lblSector.text = lgd.sectorName;
		this.pilot = aPilot;
		
		// The key is checked first, so a level missing from the normal-mode maps shows no medal.
		medal.gameObject.SetActive(PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(lgd.levelId) && PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL][lgd.levelId] == 1);
		locked.gameObject.SetActive(!PlayerManager.Instance.player.CanPlayLevel(lgd.levelId));
		
	}

	public void ButtonPressed()
	{
		// Building and caller context is cleared so the battle starts from no building panel.
		MegaManager.Instance.currentPlayerBuilding = null;
		MegaManager.Instance.topBar.currentBuilding = null;
		MegaManager.Instance.callerPanel = null;
		MegaManager.Instance.topBar.DeactivateBuildingInfo();

		
		GlobalVariables.Map.SELECTED_LEVEL = data;
		GlobalVariables.Map.SEARCHING_THIS_PILOT = pilot;
		MainMenuController.Instance.LoadBattle();
	}		
}
