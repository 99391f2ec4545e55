/*
 * Drives a building's button on the main menu. Init looks up the player's building of this type,
 * shows built or empty visuals by level, and shows a progress bar while this building has a
 * pending upgrade. Update counts that upgrade down each frame and swaps the bar for the completed
 * marker when time runs out. A press reports a closed building, starts the hangar's loading, or
 * opens the building's panel, which GetPanel loads once and caches. Subclasses can add cleanup
 * through OnDestroyInternal.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingButton : MonoBehaviour {

	public BuildingType buildingType;
	public string buildingTypeString;
	
	public Text lblBuildingName;
	
	public GameObjectHolder buildingPanelPrefab;
	public RectTransform buildingPanel;
	public Slider progressBar;
	public Text timer;
	public Text lblLevel;
	public GameObject completed;
	
	public GameObject data;

	public Image buildingBuildImg;
	public Button buildingBuildArea;
	public Button buildingEmptyArea;
	
	public GameObject[] evoParticles;
	
	protected bool initialized;
	
	protected PlayerBuilding building;

	private void OnDestroy () {
		OnDestroyInternal ();

		completed = null;
		building = null;
		lblBuildingName = null;
		buildingPanel = null;
		progressBar = null;
		timer = null;
		lblLevel = null;
		data = null;

		CleanUpUtils.CleanUp(ref evoParticles);
		CleanUpUtils.CleanUp(ref buildingBuildImg);
		CleanUpUtils.CleanUp(ref buildingBuildArea);
		CleanUpUtils.CleanUp(ref buildingEmptyArea);
	}

	protected virtual void OnDestroyInternal () {
	}
	
	public virtual void Init()
	{
		// The lowercase type name is the key into the player's upgradeInfo for Update and the
		// press handlers, so it is set before any early return.
		buildingTypeString = buildingType.ToString().ToLower();
		
		// Inactive buttons and the COUNT type stop here, leaving initialized false.
		if(!gameObject.activeSelf || buildingType == BuildingType.COUNT)
			return; 
		
		// A test build hides every button except the radar, but setup still continues.
		if(Utils.isTestVersion() && buildingType != BuildingType.RADAR)
			gameObject.SetActive(false);
		
		building = PlayerManager.Instance.GetBuildingByBuldingType(buildingType);
		
		// Without a matching building, Init returns before initialized is set.
		if(building == null)
			return;
		
		// Level 0 means not yet built, so only the empty area shows; any higher level shows the
		// built image, data and build area.
		if (buildingBuildImg != null)
			buildingBuildImg.gameObject.SetActive (building.currentLevel > 0);
		if(data != null)
			data.gameObject.SetActive(building.currentLevel > 0);
		if (buildingBuildArea != null)
			buildingBuildArea.gameObject.SetActive (building.currentLevel > 0);
		if (buildingEmptyArea != null)
			buildingEmptyArea.gameObject.SetActive (building.currentLevel == 0);
		
		lblBuildingName.text = building.buildingData.name;
		lblLevel.text = building.currentLevel.ToString();
		
		
		//SHOW OR HIDE UPGRADE INFO
		UpgradeInfo info = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingTypeString) ? PlayerManager.Instance.player.upgradeInfo[buildingTypeString] : null;
		// The bar shows only when the pending upgrade belongs to this exact building object.
		progressBar.gameObject.SetActive(info != null && info.building != null && info.building == building);
		
		// This overrides the earlier level-only setting: data is also hidden while this building
		// is upgrading.
		if (data != null)
			data.gameObject.SetActive (building.currentLevel > 0 && (info == null || info.building == null || info.building != building));
		if(completed != null)
			completed.gameObject.SetActive(false);
		
		
		initialized = true;
		
		SetImage();
	}
	
	public RectTransform GetPanel(Transform parent, bool load = true)
	{
		// The panel is loaded once through CachingLoader and reused; with load false, a panel not
		// yet loaded comes back null.
		if(buildingPanel == null)
		{
			if(load)
			{
				buildingPanel = CachingLoader.Instance.Load(buildingPanelPrefab).GetComponent<RectTransform>();
				if (buildingPanel != null)
					buildingPanel.transform.SetParent(parent, false);
			}
		}
		
		return buildingPanel;
	}
	
	public void ReleasePanel()
	{
		CachingLoader.Instance.Destroy(buildingPanelPrefab);
	}
	
	public void SetImage()
	{
		if(building == null)
			return;
		
		// evo is indexed by level minus 1, so level 3 reads evo[2]. A value above 1 swaps in the
		// level-2 sprite, while levels 0 and 1 keep the current sprite.
		if(building.currentLevel > 1)
		{
			int evo = building.buildingData.evo[building.currentLevel - 1];
		
			if(evo > 1)
				buildingBuildImg.sprite = MainMenuImagesManager.Instance.GetBuildingLevel2(building.buildingType);
    
        }
                
		if(evoParticles != null  && building.currentLevel > 0 )
		{
			for(int i=0; i<evoParticles.Length; i++)
			{
				// Only the particle object whose 1-based position equals the current evo value is
				// active; for example, evo 2 activates evoParticles[1].
				evoParticles[i].SetActive(i+1 == building.buildingData.evo[building.currentLevel - 1]);
			}
		}
	}

	public void OnButtonPressed()
	{
		// Presses with more than one touch, such as pinches, are ignored.
		if (Input.touchCount > 1)
			return;


		int currentLevel = building.currentLevel;
		if(currentLevel == 0)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			PopupManager.Instance.ShowPopupBuildingClosed(buildingType);	
		}
		else if( buildingType == BuildingType.HANGAR)
		{
			MainMenuController.Instance.StartLoading(this);
		}
		else
		{
			OpenBuilding(false);
		}
	}

	public void OpenBuildingInstant()
	{
		OpenBuilding(true);
	}

	public void OpenBuilding(bool instant)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		MainMenuController.Instance.BuildingButtonClicked(buildingType, GetPanel(MainMenuController.Instance.renderCanvas.transform), instant);
		
	}
	
	public virtual void SpeedupPressed()
	{
		UpgradeInfo info = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingTypeString) ? PlayerManager.Instance.player.upgradeInfo[buildingTypeString] : null;
		
		// Opens the building that owns the pending upgrade, then triggers the top bar's speedup;
		// an upgradeInfo entry for this type must exist.
		MainMenuController.Instance.BuildingButtonClicked(info.building.buildingType);
		MegaManager.Instance.topBar.buildingInfo.SpeedupPressed();
	}
	
	void Update () {
		
		UpgradeInfo info = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingTypeString) ? PlayerManager.Instance.player.upgradeInfo[buildingTypeString] : null;
		
		
		
		if(progressBar.gameObject.activeSelf && info != null && info.building != null && info.building == building)
		{
			// Seconds left are the upgrade's end timestamp minus the current timestamp.
			int remainingTime = info.upgradeTime - Utils.GetTimestamp();
			int now = (int)Time.time;
			
			if(remainingTime > 0)
			{
				_buttonTextLastUpdateTime = now;
				timer.text = Utils.SecondsToTimer(remainingTime);
				// The progress value is given the upgrade's start (end minus the next level's
				// upgrade time) and that duration, and is clamped to at least 0.15.
				progressBar.value =  Mathf.Max(0.15f,	Utils.GetProgressBarValue(info.upgradeTime - info.building.buildingData.GetUpgradeTime(info.building.currentLevel + 1), info.building.buildingData.GetUpgradeTime(info.building.currentLevel + 1), null));
			}
			else
			{
				// Once time is up, the bar is hidden and the completed marker shown. The hidden
				// bar also fails the activeSelf check on later frames, so this block stops
				// running.
				progressBar.gameObject.SetActive(false);
				completed.gameObject.SetActive(true);
			}
		}
	}

	private int _buttonTextLastUpdateTime;

	public void CallUpdate()
	{
		// Lets other code run the same countdown refresh outside the frame loop.
		Update ();
	}
	
	public void ClaimPressed()
	{
		UpgradeInfo info = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingTypeString) ? PlayerManager.Instance.player.upgradeInfo[buildingTypeString] : null;
		// Like SpeedupPressed, this opens the building that owns the pending upgrade and needs an
		// upgradeInfo entry for this type.
		MainMenuController.Instance.BuildingButtonClicked(info.building.buildingType);
	}
}
