/*
 * Drives the info panel for one extractor building, titanium or the other kind as chosen by
 * extractorType, whose data set is keyed "t" or "u". Start and Init look up the player's building
 * and then fill the per-level stats table, the current-level marker, the sockets, the glows and
 * the gathered amount. Update recolours the collect button every frame and refreshes the amount.
 * collectPressed credits the gathered resources to the player, resets the counter, sends a collect
 * command and saves; upgrade start and pre-finish both call it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NewExtractorTitaniumController : MenuPanelController {

    /// <summary>
    /// The player's building for extractorType. It is unset until Start, Init or collectPressed
    /// resolves it, yet Update reads it every frame.
    /// </summary>
    private IExtractorBuilding _pb;

    /// <summary>
    /// Limits for the current level, cached by setTheCurrentLevelUIs: the max is the progress
    /// denominator and the min is the amount needed to enable collecting.
    /// </summary>
    private int _currentMax;
    private int _currentMin;

    private float _countOneSec;

    public ExtractorStatus status;
    /// <summary>
    /// Indexed by level minus one; each entry needs "Prod" and "Max" children that carry a Text.
    /// </summary>
    public Transform[] statsTexts;
    public RectTransform currentLevelBar;
    public Slider progressBar;
    public Text amountGathered;
    public Button collectButton;

    public Color inactiveStats;
    public Color currentStats;
    public Color higherLevelStats;

    public GameObject[] sockets;
    public GameObject[] glows;

    public ExtractorType extractorType;

    /// <summary>
    /// Drops the UI and building references when the panel is destroyed.
    /// </summary>
    protected override void OnDestroyInternal() {
        currentLevelBar = null;
        _pb = null;
        progressBar = null;
        amountGathered = null;
        CleanUpUtils.CleanUp(ref glows);
        CleanUpUtils.CleanUp(ref sockets);
        CleanUpUtils.CleanUp(ref collectButton);
        CleanUpUtils.CleanUp(ref statsTexts);

    }

    public override void Init3D() {
    }

    public override void Unload3D() {
    }

    public override bool CanUpgrade() {
        return true;
    }

    /// <summary>
    /// Credits and resets the gathered amount before an upgrade completes.
    /// </summary>
    public override void UpgradePreFinished() {
        collectPressed();
    }

    public override InfoPanelType GetInfoPanelType() {
        return InfoPanelType.EXTRACTOR_TITANIUM;
    }

    void Start() {
        _pb = extractorType.Equals(ExtractorType.TITANIUM)?(IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T):(IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_U);
        showUpgradePopup = true;
        setTheUIStats();
        setTheCurrentLevelUIs();
        _pb.updateStats();
    }

	public override void Init() {

        _pb = extractorType.Equals(ExtractorType.TITANIUM) ? (IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T) : (IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_U);
		status = ExtractorStatus.IDLE;
		ChangeStatus();
        setTheUIStats();
        setTheCurrentLevelUIs();
		_pb.updateStats();
	}

    public override void UpgradeFinished() {
        Init();
    }

    public void setTheUIStats() {

        // Entries are keyed by level starting at 1, so key k fills row k-1.
        ObmelorDictionary<int, ExtractorBuildingData> _extractorData = GameDataManager.Instance.extractorsBuildingsData[extractorType.Equals(ExtractorType.TITANIUM)?"t" : "u"];

        foreach (KeyValuePair<int, ExtractorBuildingData> entry in _extractorData) {
            statsTexts[entry.Key - 1].Find("Prod").GetComponent<Text>().text = entry.Value.production.ToString();
            statsTexts[entry.Key - 1].Find("Max").GetComponent<Text>().text = entry.Value.max.ToString();


            // Rows for lower levels are dimmed, the current row is highlighted and higher rows get
            // their own colour; at level 3, rows 1–2 are inactive, row 3 is current and rows 4 and
            // up are higher.
            if (entry.Key < _pb.getCurrentLevel()) {
                statsTexts[entry.Key - 1].Find("Prod").GetComponent<Text>().color = inactiveStats;
                statsTexts[entry.Key - 1].Find("Max").GetComponent<Text>().color = inactiveStats;
            }
            else if (entry.Key == _pb.getCurrentLevel()) {
                statsTexts[entry.Key - 1].Find("Prod").GetComponent<Text>().color = currentStats;
                statsTexts[entry.Key - 1].Find("Max").GetComponent<Text>().color = currentStats;
            }
            else {
                statsTexts[entry.Key - 1].Find("Prod").GetComponent<Text>().color = higherLevelStats;
                statsTexts[entry.Key - 1].Find("Max").GetComponent<Text>().color = higherLevelStats;
            }
        }
    }

    public void setTheCurrentLevelUIs() {

        // Moves the bar to the current level's row, keeping its own x and z.
        Vector3 yPosition = statsTexts[_pb.getCurrentLevel() - 1].GetComponent<RectTransform>().position;
        currentLevelBar.position = new Vector3(currentLevelBar.position.x, yPosition.y, currentLevelBar.position.z);

        _currentMax = GameDataManager.Instance.extractorsBuildingsData[extractorType.Equals(ExtractorType.TITANIUM) ? "t" : "u"][_pb.getCurrentLevel()].max;
        _currentMin = GameDataManager.Instance.extractorsBuildingsData[extractorType.Equals(ExtractorType.TITANIUM) ? "t" : "u"][_pb.getCurrentLevel()].min;

        // Runs up to the building's maxLevel, so sockets must be at least that long, while glows
        // is checked against its length; at level 2 of 5, sockets 0–1 are on and 2–4 are off.
        for (int i = 0; i < _pb.getBuildingData().maxLevel; i++) {
            sockets[i].SetActive(i < _pb.getCurrentLevel());
            if (i < glows.Length)
                glows[i].SetActive(i < _pb.getCurrentLevel());
        }

        updateAmountGathered();
    }

    private void updateAmountGathered() {
        amountGathered.text = Tools.GetFormatedNumberString(_pb.gathered()) + " / " + Tools.GetFormatedNumberString(_currentMax);
        // The ratio is floored at 0.12, so 0 of 500 shows 0.12 and 250 of 500 shows 0.5.
        progressBar.value = Mathf.Max((float)_pb.gathered()/(float)_currentMax, 0.12f);

        // Collecting is enabled only once the gathered amount reaches the level's min.
        if (_pb.gathered() >= _currentMin) {
            collectButton.interactable = true;
        }
        else {
            collectButton.interactable = false;
        }
    }

    /// <summary>
    /// Credits and resets the gathered amount as soon as an upgrade starts.
    /// </summary>
    public override void UpgradeStarted() {
        collectPressed();
    }

    public override void PopupOpened() {
    }

    public override void PopupClosed() {
        ChangeStatus();
    }

	public override void OnExit() {
		initialized = false;
	}

	private void ChangeStatus() {

		if (status == ExtractorStatus.IDLE) {
		}
		ChangeSubStatus();
	}

	private void ChangeSubStatus() {

	}

	private void InitButtons() {
	}


	public override bool HomePressed() {
		MainMenuController.Instance.ReturnToMainMenu(this.gameObject.GetComponent<RectTransform>());
		initialized = false;
		return true;
	}

	public void AlertClosed() {
		MainMenuController.Instance.HomePressed();
	}

    public void collectPressedFromMainManu() {
        collectPressed(true);
    }

    public void collectPressed(bool fromMainMenu = false) {

        // The error sound plays only when the button's normal colour equals Color.red; otherwise
        // the collect sound plays.
        if (collectButton.colors.normalColor == Color.red) {

            SoundManager.instance.playSound(Sounds.SID_ERROR, false);
        }
        else {
            SoundManager.instance.playSound(Sounds.SID_BUTTON_COLLECT_TITANIUM, false);
        }

        // Resolves the building lazily, because a call from the main menu can arrive before Start
        // or Init has run.
        if (_pb == null)
            _pb = extractorType.Equals(ExtractorType.TITANIUM) ? (IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T) : (IExtractorBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_U);

        // Titanium goes in the first resource argument and the other kind in the second; the
        // source label reads, for example, "extractor_t_3" at level 3.
        if (extractorType.Equals(ExtractorType.TITANIUM))
            PlayerManager.Instance.player.AddResources(_pb.gathered(), 0, 0, false, string.Format("extractor_t_{0}", _pb.getCurrentLevel()), "extractor", false);
        else
            PlayerManager.Instance.player.AddResources(0, _pb.gathered(), 0, false, string.Format("extractor_u_{0}", _pb.getCurrentLevel()), "extractor", false);

        MegaManager.Instance.UpdateTopBar(); 
        // Resets after crediting and before refreshing, so the label then shows 0 against the max.
        _pb.resetGathered();

        updateAmountGathered();
        
        // The command uses the same "t"/"u" key as the data lookup; the player data is saved after
        // it.
        CommandManager.Instance.SendExtractorsCollectCommand(extractorType.Equals(ExtractorType.TITANIUM) ? "t" : "u", fromMainMenu);

        PlayerManager.Instance.player.SaveData();
    }

    void Update() {
        // Only exact equality with max picks the orange palette; any other amount gets green. The
        // channels are divided by 255 to fit Unity's 0–1 range, so 204 becomes about 0.8.
        if (_pb.gathered() == _pb.max()) {
            ColorBlock colorBlock = new ColorBlock();
            colorBlock.normalColor = new Color(204, 100, 0, 255) / 255;
            colorBlock.pressedColor = new Color(135, 42, 1, 255) / 255;
            colorBlock.highlightedColor = new Color(204, 100, 0, 255) / 255;
            colorBlock.disabledColor = Color.grey;
            colorBlock.colorMultiplier = 1;
            collectButton.colors = colorBlock;
        }
        else {
            ColorBlock colorBlock = new ColorBlock();
            colorBlock.normalColor = new Color(152, 190, 42, 255) / 255;
            colorBlock.pressedColor = new Color(93, 116, 29, 255) / 255;
            colorBlock.highlightedColor = new Color(152, 190, 42, 255) / 255;
            colorBlock.disabledColor = Color.grey;
            colorBlock.colorMultiplier = 1;
            collectButton.colors = colorBlock;
        }
        // Refreshes every frame so the label, bar and button follow production.
        updateAmountGathered();
    }
}
