using UnityEngine;
using UnityEngine.UI;

public class UIArtifactSector : MonoBehaviour 
{
	public GameObject locked;
	public GameObject button;
	
	public Text lblSectorNum;
	public Text lblSectorName;
	
	private int sector;
	
	public Artifact artifact;


	/// <summary>
	/// Clean up before destroying object Pro-Active style
	/// </summary>
	void OnDestroy()
	{
		locked = null;
		button = null;
		lblSectorNum = null;
		lblSectorName = null;
		artifact = null;
	}

	/// <summary>
	/// Init this UI artifact sector with the specified artifact
	/// </summary>
	/// <param name="a">An Artifact</param>
	/// <param name="levelId">A level id.</param>
	public void Init(Artifact a, int levelId)
	{
		this.artifact = a;
		
		bool showBtn = PlayerManager.Instance.player.CanPlayLevel(levelId);
		
		locked.SetActive(!showBtn);
		button.SetActive(showBtn);
		
		LevelGeneratorData lgd = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][levelId];
		
		lblSectorNum.text = string.Format("{0} {1}", LocalizationManager.Instance.GetText("tid_pve_sector"), lgd.sector);
		sector = lgd.sector;
		lblSectorName.text = lgd.levelCustomName;
	}
	
	/// <summary>
	/// Callback for the button click
	/// </summary>
	public void GoToPressed()
	{
		GlobalVariables.Map.SEARCHING_THIS_ARTIFACT = artifact;
		GlobalVariables.Map.SHOW_SECTOR = sector;
		MegaManager.Instance.currentPlayerBuilding = null;
		MegaManager.Instance.topBar.currentBuilding = null;
		MegaManager.Instance.callerPanel = null;
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
		
		MainMenuController.Instance.LoadBattle();
	}
}
