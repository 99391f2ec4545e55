/*
 * Main base panel that lists production and storage values for levels 1 to 9, colors each row by
 * how it relates to the base's current level, and moves a marker bar to the current row. Init
 * reads the building and redraws, and UpgradeFinished runs Init again so the new level shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainBaseController : MenuPanelController
{
	MainBaseBuilding pb;
	
	public MainBaseStatus status;

    public Transform[] statsTexts;
    public RectTransform currentLevelBar;
    public Color inactiveStats;
    public Color currentStats;
    public Color higherLevelStats;

    protected override void OnDestroyInternal()
    {
        pb = null;
        currentLevelBar = null;
        CleanUpUtils.CleanUp(ref statsTexts);
    }

    // Use this for initialization
    void Start ()
	{
		showUpgradePopup = true;
	}

	public override void Init3D()
	{
	}

	public override void Unload3D()
	{
	}

	public override bool CanUpgrade()
	{
		return true;
	}

	public override void UpgradePreFinished()
	{
	}
	
	public override InfoPanelType GetInfoPanelType()
	{
		return InfoPanelType.MAIN_MENU;
	}

    public void setTheUIStats()
    {
        ObmelorDictionary<int, ExtractorBuildingData> gatheringData = GameDataManager.Instance.extractorsBuildingsData["t"];
        ObmelorDictionary<int, int> storData = GameDataManager.Instance.maximumStorages["u"];
        ObmelorDictionary<int, int> prodData = GameDataManager.Instance.maximumStorages["t"];

        // Row i-1 shows level i, so both tables must hold keys 1 through 9 and statsTexts needs
        // nine rows, each with Prod and Max children.
        for(int i = 1; i <= 9; i++)
        {
            statsTexts[i-1].Find("Prod").GetComponent<Text>().text = prodData[i].ToString();
            statsTexts[i-1].Find("Max").GetComponent<Text>().text = storData[i].ToString();
            // Levels below the current one get inactiveStats, the current one currentStats and
            // higher ones higherLevelStats; at level 3 that is rows 1-2, row 3 and rows 4-9.
            if(i < pb.currentLevel)
            {
                statsTexts[i-1].Find("Prod").GetComponent<Text>().color = inactiveStats;
                statsTexts[i-1].Find("Max").GetComponent<Text>().color = inactiveStats;
            }

            else if (i == pb.currentLevel)
            {
                statsTexts[i-1].Find("Prod").GetComponent<Text>().color = currentStats;
                statsTexts[i-1].Find("Max").GetComponent<Text>().color = currentStats;
            }

            else
            {
                statsTexts[i-1].Find("Prod").GetComponent<Text>().color = higherLevelStats;
                statsTexts[i-1].Find("Max").GetComponent<Text>().color = higherLevelStats;
            }
        }

        //Move something
        Vector3 pos = statsTexts[pb.currentLevel-1].GetComponent<RectTransform>().position;
        // Only y changes, lining the bar up with the current level's row; currentLevel must be 1
        // through 9 to index statsTexts.
        currentLevelBar.position = new Vector3(currentLevelBar.position.x, pos.y, currentLevelBar.position.z);
    }

	public override void Init()
	{
		pb = (MainBaseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.MAIN_BASE);
		
		status = MainBaseStatus.IDLE;
		
        setTheUIStats();

		ChangeStatus();
    }
	
	public override void UpgradeFinished()
	{
		// Re-runs Init so the stats table and the bar show the new level.
		Init();
		
		MegaManager.Instance.UpdateTopBar();
	}
	
	public override void UpgradeStarted()
	{
	}
	
	public override void PopupOpened()
	{
	}
    
	public override void PopupClosed()
	{
		ChangeStatus();
	}
	
	public override void OnExit()
	{
		initialized = false;
	}
	
	void ChangeStatus()
	{
	}
	
	public override bool HomePressed()
	{
	    MainMenuController.Instance.ReturnToMainMenu(gameObject.GetComponent<RectTransform>());
		initialized = false;
		return true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!initialized)
		{
			return;
		}
	}
}
