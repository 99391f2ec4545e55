/*
 * Drives the building info and upgrade popup. Init fills in the requirements, next-level cost and
 * build time, picks between the normal panel and the in-progress panel, and lays out a per-level
 * stats table. While an upgrade of this building type is pending in the player's upgradeInfo,
 * keyed by the lowercase type name, Update refreshes the timer, progress bar and free-or-paid
 * speed-up label every frame. SpeedUp either finishes at once when the remaining time is within
 * the free threshold or hands off to the speed-up popup, whose callback subtracts the time of the
 * spent items and then finishes the upgrade or sends the finish command. FinishSpeedUp notifies
 * the caller panel around applying the upgrade, then drops the pending entry and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuildingUpgrade : MonoBehaviour
{

    public Text               speedupBtnText;
    public GameObject[]       deactiveOnProgress;

    public BuildingRequirement[] requirements;

    public PayResourcesButton btn;
    Action callback;

    [HideInInspector]
    public bool result = false;
    public Text lblTitle;
    public Text lblDesc;

    public Text lblConstructionTime;
    public GameObject normalPanel;
    public GameObject upgradingPanel;
    public Slider progressBar;
    public Text lblTimer;
    public Button btnSpeedUp;

    public MenuPanelController caller;

    private bool openable;
    private BuildingData buildingData;
    BuildingType buildingType;
    private int currentLevel;

    public GameObject table4;
    public GameObject table3;
    public GameObject table2;

    public GameObject table4content;
    public GameObject table3content;
    public GameObject table2content;

    public RectTransform currentLevelMarker2;
    public RectTransform currentLevelMarker3;
    public RectTransform currentLevelMarker4;

    public Text lblRequirement;
    public GameObject upgradePanel;


    private void Start()
    {
    }

    private void Awake()
    {
    }

    void Update()
    {
        // The lookup yields null when no upgrade is pending for this type; the type check below
        // also ignores an entry that belongs to another building.
        UpgradeInfo upgradeInfo = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()) ? PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] : null;
        if (upgradeInfo != null && upgradeInfo.building != null && upgradeInfo.building.buildingData.type == buildingType)
        {
            // Remaining seconds; this reaches zero or goes below once the upgrade time has passed.
            int time = (int)(upgradeInfo.upgradeTime - Utils.GetTimestamp());
            // Rounds up to whole minutes before comparing with the free threshold, so 150 seconds
            // counts as 3 minutes.
            if (Mathf.CeilToInt(time / 60.0f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
            {
                speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_free");
            }
            else
            {
                speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_not_free");
            }

            // Once time is no longer positive, the timer, bar and hidden objects stay as they were
            // last drawn.
            if (time > 0)
            {
                foreach (var obj in deactiveOnProgress)
                {
                    obj.SetActive(false);
                }
                lblTimer.text = Utils.SecondsToTimer(time);

                int credits = GameDataManager.Instance.GetBuildingByType(buildingType).GetSpeedupCost(time);
                // The bar spans 0 to 1.12 and starts at 0.12, so a fresh upgrade already shows a
                // small fill; the start time passed in is the end time minus the next level's
                // duration.
                progressBar.maxValue = 1.12f;
                progressBar.value = 0.12f + Utils.GetProgressBarValue(upgradeInfo.upgradeTime - upgradeInfo.building.buildingData.GetUpgradeTime(upgradeInfo.building.currentLevel + 1), upgradeInfo.building.buildingData.GetUpgradeTime(upgradeInfo.building.currentLevel + 1), null);
            }
        }
    }

    public void Init(MenuPanelController aCaller, BuildingType type)
    {
        // Objects hidden by Update during an earlier showing are re-enabled here; Update hides
        // them again if an upgrade is still running.
        foreach (var obj in deactiveOnProgress)
        {
            obj.SetActive(true);
        }
        caller = aCaller;
        buildingType = type;
        openable = true;

        // Level 0 means not built yet; everything below describes the next level, currentLevel +
        // 1.
        currentLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(type);

        int level = currentLevel + 1;
        buildingData = GameDataManager.Instance.GetBuildingByType(type);
        lblTitle.text = LocalizationManager.Instance.GetText(buildingData.name + " " + (currentLevel <= 0 ? LocalizationManager.Instance.GetText("tid_info_building_closed") : LocalizationManager.Instance.GetText("tid_info_building_level", currentLevel)));
        lblDesc.text = LocalizationManager.Instance.GetText("tid_popup_open_" + buildingData.id + "_desc");

        int i = 0;
        // A building with no requirements table skips the lookup, and all of its requirement slots
        // end up hidden.
        if (buildingData.requirements.Count > 0)
        {
            foreach (KeyValuePair<BuildingType, int> requirement in buildingData.requirements[level])
            {
                // Init runs before the &&, so every slot is set up even after a failed
                // requirement; openable ends true only if all of them pass.
                openable = requirements[i].Init(requirement.Key, requirement.Value) && openable;
                requirements[i].gameObject.SetActive(true);
                i++;
            }
        }
        for (; i < requirements.Length; i++)
        {
            requirements[i].gameObject.SetActive(false);
        }

        btn.SetValues(buildingData.GetUpgradeCost(level)[0], buildingData.GetUpgradeCost(level)[1], true);
        btn.GetComponent<Button>().interactable = openable;

        lblConstructionTime.text = Utils.SecondsToTimer(buildingData.GetUpgradeTime(level));

        UpgradeInfo upgradeInfo = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()) ? PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] : null;
        // The two panels use complementary tests, so exactly one of them is active.
        normalPanel.gameObject.SetActive(upgradeInfo == null || upgradeInfo.building == null || upgradeInfo.building.buildingData.type != type);
        upgradingPanel.gameObject.SetActive(upgradeInfo != null && upgradeInfo.building != null && upgradeInfo.building.buildingData.type == type);

        // With no level yet, there is no current row to mark in any table.
        if (currentLevel == 0)
        {
            currentLevelMarker2.gameObject.SetActive(false);
            currentLevelMarker3.gameObject.SetActive(false);
            currentLevelMarker4.gameObject.SetActive(false);
        }
        else
        {
            currentLevelMarker2.gameObject.SetActive(true);
            currentLevelMarker3.gameObject.SetActive(true);
            currentLevelMarker4.gameObject.SetActive(true);
        }

        PrepareArray();

        // Level 1 means the building is still closed, so only the requirement label is shown.
        lblRequirement.gameObject.SetActive(level == 1);
        upgradePanel.gameObject.SetActive(level > 1);
        lblRequirement.text = LocalizationManager.Instance.GetText("tid_info_requirement_" + buildingData.id);
    }

    public void SpeedUp()
    {
        UpgradeInfo upgradeInfo = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()) ? PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] : null;
        // Precondition: an upgrade for this type is pending in upgradeInfo, since the entry is
        // read directly.
        int time = (int)(upgradeInfo.upgradeTime - Utils.GetTimestamp());
        // Uses the same rounded-minutes test as Update, so the button's free label matches what
        // this does.
        if (Mathf.CeilToInt(time / 60.0f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
        {
            FinishSpeedUp();
        }
        else
        {
            // This popup closes before the speed-up popup opens; FinishSpeedUpButCheck is later
            // called on this component.
            Close();
            PopupManager.Instance.ShowSpeedUp(SpeedUpType.BUILDING_UPGRADE, FinishSpeedUpButCheck, upgradeInfo.upgradeTime, upgradeInfo.building.buildingData.GetUpgradeTime(upgradeInfo.building.currentLevel + 1), null);
        }
    }

    private void FinishSpeedUpButCheck()
    {
        int totalSpeedup = 0;
        // Each used item counts once per use, with its time multiplied by 60 into seconds; an item
        // with time 5 used twice adds 600.
        foreach (var speedupUsed in PopupSpeedUpItems.SPEED_UPS_USED)
        {
            for (int i = 0; i < speedupUsed.Value; i++)
            {
                totalSpeedup += GameDataManager.Instance.speedUps[speedupUsed.Key].time * 60;
            }

        }
        UpgradeInfo upgradeInfo = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()) ? PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] : null;
        // The pending entry is shortened in place, so Update sees the new end time.
        upgradeInfo.upgradeTime -= totalSpeedup;

        // If the items covered the remaining time, the upgrade is finished locally; otherwise only
        // the finish command is sent for the building.
        if (upgradeInfo.upgradeTime <= Utils.GetTimestamp())
        {
            FinishSpeedUp();
        }
        else
        {
            CommandManager.Instance.SendUpgradeFinishCommand(upgradeInfo.building.buildingType);
        }
    }

    private void FinishSpeedUp()
    {
        // UpgradePreFinished and UpgradeFinished bracket SpeedupUpgrade on the caller panel that
        // MegaManager holds.
        MegaManager.Instance.callerPanel.UpgradePreFinished();

        UpgradeInfo upgradeInfo = PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()) ? PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] : null;
        upgradeInfo.SpeedupUpgrade();

        // Bars are refreshed for every type except RADAR, and only when a main menu exists.
        if (buildingType != BuildingType.RADAR && MainMenuController.Instance != null)
        {
            MainMenuController.Instance.RefreshBars();
        }

        MegaManager.Instance.callerPanel.UpgradeFinished();

        // The entry is removed only after SpeedupUpgrade has used it; from then on, Update finds
        // no pending upgrade for this type.
        PlayerManager.Instance.player.upgradeInfo.Remove(buildingType.ToString().ToLower());

        Close();
    }

    public void Close()
    {
        PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, true);
    }

    private string[] PrepareArray()
    {
        var columNumber = 0;
        GameObject auxTransform = null;
        switch (buildingType)
        {
            case BuildingType.HANGAR:
            case BuildingType.ACADEMY:
                // Types with zero columns get no table: all three tables are hidden and
                // PrepareArray returns null.
                columNumber = 0;
                break;
            case BuildingType.STORAGE:
            case BuildingType.MARKET:
                auxTransform = table2content;
                columNumber = 2;
                break;
            case BuildingType.DEFENSE:

            case BuildingType.EXTRACTOR_T:
            case BuildingType.EXTRACTOR_U:

            case BuildingType.MAIN_BASE:
                auxTransform = table3content;
                columNumber = 3;
                break;
            case BuildingType.ALLIANCE:
                auxTransform = table4content;
                columNumber = 4;
                break;
        }

        table2.gameObject.SetActive(columNumber == 2);
        table3.gameObject.SetActive(columNumber == 3);
        table4.gameObject.SetActive(columNumber == 4);

        if (columNumber != 0)
        {
            // Ten rows of columNumber cells. FillBuildingData writes level j from index j*numCols,
            // so level 4 of a 3-column table fills indices 12 to 14.
            string[] data = new string[columNumber * 10];

            data[0] = LocalizationManager.Instance.GetText("tid_info_level");

            for (int j = 1; j <= columNumber; j++)
            {
                data[j] = LocalizationManager.Instance.GetText("tid_info_title_" + buildingData.id.ToLower() + "_" + j);
            }

            data = FillBuildingData(columNumber, data);

            for (int i = 0; i < data.Length; i++)
            {
                Text text = auxTransform.transform.GetChild(i).GetComponent<Text>();

                // i/columNumber is integer division, so it already gives the row index: i = 7 with
                // 3 columns is row 2. Cells past the first row whose row equals currentLevel move
                // the marker.
                if (i > (columNumber - 1) && Mathf.CeilToInt(i/columNumber) == currentLevel)
                {
                    if (columNumber == 2)
                    {
                        // Each level step moves 199.3 units along x from -280, so currentLevel 3
                        // puts the marker at 118.6.
                        currentLevelMarker2.anchoredPosition = new Vector2(-280 + (currentLevel - 1) * 199.3f, currentLevelMarker2.anchoredPosition.y);
                    }
                    else if (columNumber == 3)
                    {
                        currentLevelMarker3.anchoredPosition = new Vector2(-280 + (currentLevel - 1) * 199.3f, currentLevelMarker3.anchoredPosition.y);
                    }
                    else if (columNumber == 4)
                    {
                        currentLevelMarker4.anchoredPosition = new Vector2(-280 + (currentLevel - 1) * 199.3f, currentLevelMarker4.anchoredPosition.y);
                    }
                }
                
                text.text = data[i];
            }
            return data;
        }
        return null;
    }

    private string[] FillBuildingData(int numCols, string[] arData)
    {
        String[] a_fusionRanks = GameDataManager.Instance.GetFusionRankTable();

        for (int j = 1; j <= 9; j++) //9 is max level for buildings
        {
            int baseIndex = j * numCols;
            arData[baseIndex] = j.ToString();

            switch(buildingType)
            {
                case BuildingType.HANGAR:
                    arData[baseIndex + 1] = "????";
                    break;
                case BuildingType.MAIN_BASE:
                    arData[baseIndex + 1] = GameDataManager.Instance.maximumStorages["t"][j].ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.maximumStorages["u"][j].ToString();
                    break;
                case BuildingType.EXTRACTOR_U:
                    arData[baseIndex + 1] = GameDataManager.Instance.extractorsBuildingsData["u"][j].production.ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.extractorsBuildingsData["u"][j].max.ToString();
                    break;
                case BuildingType.EXTRACTOR_T:
                    arData[baseIndex + 1] = GameDataManager.Instance.extractorsBuildingsData["t"][j].production.ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.extractorsBuildingsData["t"][j].max.ToString();
                    break;
                case BuildingType.DEFENSE:
                    // Turrets per slot times slot count, so 2 per slot with 3 slots shows 6.
                    arData[baseIndex + 1] = (GameDataManager.Instance.defenseBuildingData[j].slot_turrets * GameDataManager.Instance.defenseBuildingData[j].slots.Length).ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.defenseBuildingData[j].maxTitans.ToString();
                    break;
                case BuildingType.ACADEMY:
                    arData[baseIndex + 1] = Mathf.Min(6, j).ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.academyData[j].pilotLevelMax.ToString();
                    break;
                case BuildingType.ALLIANCE:
                    // StringBuilder.Insert with a count repeats the string, so a maxQuality cast
                    // to 2 yields three asterisks.
                    arData[baseIndex + 1] = new System.Text.StringBuilder().Insert(0, "*", (int)GameDataManager.Instance.allianceData.sendResources[j].maxQuality + 1).ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.allianceData.sendResources[j].maxRarity.ToString().ToUpper();
                    // The artifact rarity name is lowercased to form the localization key.
                    arData[baseIndex + 3] = LocalizationManager.Instance.GetText("tid_artifact_" + GameDataManager.Instance.allianceData.sendResources[j].maxArtifactRarity.ToString().ToLower());
                    break;
                case BuildingType.MARKET:
                    arData[baseIndex + 1] = "????";
                    break;
                case BuildingType.STORAGE:
                    arData[baseIndex + 1] = "???";
                    break;
            }
           
        }
        return arData;
    }
}
