/*
 * Presents the popup for opening a building the player does not have yet, then pays for and
 * performs the opening. Init must run first: it stores the building type that Open, PrepareArray
 * and FillBuildingData read, marks each requirement row, and disables the pay button unless every
 * requirement is met. PrepareArray builds a flat, row-major string grid of localized headers plus
 * nine level rows filled by FillBuildingData, then copies it cell by cell into the children of the
 * chosen table. Open checks and removes the level-1 cost, sends the upgrade commands, opens the
 * player's building, refreshes the menus, saves and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuildingClosed : MonoBehaviour
{

    public BuildingRequirement[] requirements;

    public PayResourcesButton btn;
    Action callback;

    [HideInInspector]
    public bool result = false;
    public Text lblTitle;
    public Text lblDesc;
    public Image img;

    public GameObject table4;
    public GameObject table3;
    public GameObject table2;
    
    public GameObject table4content;
    public GameObject table3content;
    public GameObject table2content;

    public Text lblRequirement;
    public GameObject upgradePanel;

    private bool openable;
    BuildingType buildingType;

    private void Start()
    {
    }

    private void Awake()
    {
    }

    void Update()
    {
    }

    public void Init(BuildingType type)
    {
        buildingType = type;
        openable = true;

        // The row shown is for the next level, so a building at level 0 reads requirements[1] and
        // shows the requirement label instead of the upgrade panel.
        int level = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(type) + 1;
        BuildingData buildingD = GameDataManager.Instance.GetBuildingByType(type);

        lblTitle.text = LocalizationManager.Instance.GetText(buildingD.name);
        lblDesc.text = LocalizationManager.Instance.GetText("tid_popup_open_" + buildingD.id + "_desc");

        int i = 0;
        foreach (KeyValuePair<BuildingType, int> requirement in buildingD.requirements[level])
        {
            // Init is evaluated before the &&, so every row is initialized even after an earlier
            // requirement failed; openable stays true only if all rows pass.
            openable = requirements[i].Init(requirement.Key, requirement.Value) && openable;
            requirements[i].gameObject.SetActive(true);
            i++;
        }
        // Slots beyond the requirement count are hidden; the number of requirements must not
        // exceed requirements.Length.
        for (; i < requirements.Length; i++)
        {
            requirements[i].gameObject.SetActive(false);
        }

        img.sprite = SharedImagesManagerEx.Instance.GetBuildingThumb(type);

        // The price is always the level-1 cost, whatever level was computed above.
        btn.SetValues(buildingD.GetUpgradeCost(1)[0], buildingD.GetUpgradeCost(1)[1], true);
        btn.GetComponent<Button>().interactable = openable;

        PrepareArray();

        lblRequirement.gameObject.SetActive(level == 1);
        upgradePanel.gameObject.SetActive(level > 1);
        lblRequirement.text = LocalizationManager.Instance.GetText("tid_info_requirement_" + buildingD.id);
    }

    public void Open()
    {
        int ctitan, cmcr, ccrystal;
        BuildingData buildingD = GameDataManager.Instance.GetBuildingByType(buildingType);

        // On a shortage the no-resources popup receives Open itself as its callback, so the
        // purchase can be retried from there.
        if (!PlayerManager.Instance.player.ResourcesAvailable(buildingD.GetUpgradeCost(1)[0], buildingD.GetUpgradeCost(1)[1], 0, out ctitan, out cmcr, out ccrystal))
        {
            PopupManager.Instance.ShowPopupNoResources(buildingD.GetUpgradeCost(1)[0], buildingD.GetUpgradeCost(1)[1], Open, null);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);

            return;
        }

        PlayerManager.Instance.player.RemoveResources(buildingD.GetUpgradeCost(1)[0], buildingD.GetUpgradeCost(1)[1], 0, "building_open", "upgrade", false);

        // Start and done are sent back to back, so the opening completes here without waiting.
        CommandManager.Instance.SendUpgradeStartCommand(buildingD.type);
        CommandManager.Instance.SendUpgradeDoneCommand(buildingD.type);

        PlayerBuilding playerBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(buildingType);
        playerBuilding.Open();

        MegaManager.Instance.UpdateTopBar();
        MainMenuController.Instance.InitBuildingButtons();

        PlayerManager.Instance.player.SaveData();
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
            case BuildingType.DEFENSE:

            case BuildingType.EXTRACTOR_T:
            case BuildingType.EXTRACTOR_U:
            case BuildingType.ACADEMY:
            case BuildingType.MAIN_BASE:
                auxTransform = table3content;
                columNumber = 3;
                break;
        }

        // Ten rows of columNumber cells: a header row, then levels 1 to 9. FillBuildingData writes
        // level j from index j*numCols, so with 3 columns level 2 fills indices 6, 7 and 8.
        string[] data = new string[columNumber * 10];

        data[0] = LocalizationManager.Instance.GetText("tid_info_level");

        for (int j = 1; j <= columNumber; j++)
        {
            data[j] = LocalizationManager.Instance.GetText("tid_info_title_" + buildingType + "_" + j);
        }

        data = FillBuildingData(columNumber, data);

        table2.gameObject.SetActive(columNumber == 2);
        table3.gameObject.SetActive(columNumber == 3);
        table4.gameObject.SetActive(columNumber == 4);

        for (int i = 0; i < data.Length; i++)
        {
            // Cell i goes to child i, so the table content needs at least data.Length Text
            // children in the same order.
            auxTransform.transform.GetChild(i).GetComponent<Text>().text = data[i];
        }

        return data;
    }

    private string[] FillBuildingData(int numCols, string[] arData)
    {
        String[] a_fusionRanks = GameDataManager.Instance.GetFusionRankTable();

        for (int j = 1; j <= 9; j++) //9 is max level for buildings
        {
            int baseIndex = j * numCols;
            arData[baseIndex] = j.ToString();

            switch (buildingType)
            {
                case BuildingType.HANGAR:
                    // Hangar fills only one data column.
                    arData[baseIndex + 1] = GameDataManager.Instance.hangarTeamLimits[j].ToString();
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
                    break;
                case BuildingType.ACADEMY:
                    // The second column is capped at 6, so level 8 shows 6.
                    arData[baseIndex + 1] = Mathf.Min(6, j).ToString();
                    arData[baseIndex + 2] = GameDataManager.Instance.academyData[j].pilotLevelMax.ToString();
                    break;
            }
        }
        return arData;
    }
}
