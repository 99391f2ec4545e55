/*
 * Builds and runs the PvE radar map. LoadScene reads the current mode's map JSON and the player's
 * progress, creates one ruin per level-artifact key, and groups the ruins into sector panels, of
 * which one is shown at a time. Swipes and the next/back buttons switch sectors, rotate the
 * planet, and refresh the lock overlay, boss portrait, connecting lines and tooltips. Selecting a
 * ruin through ButtonPressed refreshes the battle button, reward icons and highlight effect.
 * BattlePressed then either starts an early level directly or opens the team-selection popup. The
 * ruin list and the controller instance are exposed as statics, and the mode and filter toggles
 * only act once Start has set initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using System.Linq;
using System;

public class SingleMapController : MenuPanelController
{
    /// <summary>
    /// Hidden when the team popup opens, and also handed to the popup's Init.
    /// </summary>
    public GameObject[] canvasesToTurnOff;

    public GameObject canvas3D;

    /// <summary>
    /// Shown only while the visible sector's boss ruin is completed; ManageBosses switches it.
    /// </summary>
    public GameObject defetadhf;

    [HideInInspector]
    public int lastSector;

    ////////////////////////////////////////////
    public Image bossImage;
    public GameObject bossGlowImageObj;
    /// <summary>
    /// Indexed by bossId - 1, so boss ids in the map data are expected to start at 1.
    /// </summary>
    public SpriteHolder[] bossesHolder;
    public GameObject buttonSectorNext;
    public GameObject buttonSectorBack;
    public GameObject locked;
    public Transform planet;
    public GameObject panel3D;
    /// <summary>
    /// Template panel cloned once per sector. Clones go under the same parent, and child i of a
    /// clone holds the i-th ruin of that sector.
    /// </summary>
    public GameObject sector;
    public GameObject completedLevelEffectPrefab;
    public GameObject medalPrefab;
    public GameObject ruinFinishedPrefab;
    public GameObject ruinNOTFinishedPrefab;
    public GameObject ruinIconPrefab;
    public GameObject arrowPrefab;
    public GameObject effectCurrentRuinPrefab;
    public GameObject bossIconPrefab;
    public GameObject artifactToolTipPrefab;
    public GameObject pilotTooltipPrefab;
    public GameObject pieceTooltipPrefab;
    public GameObject fullVictoryTooltipPrefab;
    public Camera thecam;
    public RuinPanel ruinPanel;
    public GameObject clickPanel;
    public GameObject selectTeamPopup;
    public GameObject ruinLockedPopup;
    public Toggle normalToggle;
    public Toggle eliteToggle;
    public Text sectorNumberText;
    public Text sectorNameText;
    public Toggle piecesToggle;
    public Toggle artifactsToggle;
    public Toggle pilotsToggle;

    JSONClass objData;
    RadarBuilding pb;
    public Transform centerT;
    /// <summary>
    /// Set once a swipe has changed sector, and cleared when that touch ends, so one drag moves
    /// exactly one sector instead of one per frame.
    /// </summary>
    private bool _waitToTapUp = false;

    GameObject arrow = null;
    public static SingleMapController instance;

    /// <summary>
    /// Ruin whose rewards, battle button state and highlight are shown; RefreshInfo and
    /// BattlePressed read it without a null check.
    /// </summary>
    private RuinInfo _selectedRuin;
    /// <summary>
    /// Ruin right after the last completed one in list order, assigned in LoadScene; it stays null
    /// when no ruin is completed or when the last completed ruin is the final one.
    /// </summary>
    private RuinInfo _currentRuin;
    [HideInInspector]
    public int _currentSectorId;
    /// <summary>
    /// Each entry pairs a sector panel with the sector name written to sectorNameText.
    /// </summary>
    List<KeyValuePair<GameObject, string>> _sectors = new List<KeyValuePair<GameObject, string>>();
    public static bool WAS_CONQUERED = false;
    /// <summary>
    /// Above zero, Update ignores map input until a single touch ends, then hides the speech and
    /// resets it to 0. LoadScene clears values of 15 or more without showing anything.
    /// </summary>
    public static int WAS_BOSS_KILLED = 0;
    /// <summary>
    /// Filled by LoadScene in the order of the mode's levelArtifacts keys; the static methods and
    /// IsLastRuin index into this order.
    /// </summary>
    public static List<RuinInfo> ruins = new List<RuinInfo>();

    public GameObject dummyTutButton;

    /// <summary>
    /// Level id of the first normal-mode level whose unlock list contains "academy" and whose
    /// minitutorial value is 2; it stays 0 when no level matches.
    /// </summary>
    private int academyLevelId;
    /// <summary>
    /// Highlight effect instance, created lazily and moved onto the selected ruin by
    /// UpdatePositionEffect.
    /// </summary>
    private GameObject eff;
    public Button btnBattle;
    public GameObject rootRewards;
    public GameObject prefabRewards;
    public Text lblLevelName;

    /// <summary>
    /// Drops the scene references so destroyed prefabs and objects are not kept alive. The static
    /// instance is cleared only if it still points here, so a newer controller is left intact.
    /// </summary>
    protected override void OnDestroyInternal()
    {
        // NOTE: clean up all specific references to prefabs
        canvas3D = null;
        defetadhf = null;
        bossGlowImageObj = null;
        buttonSectorNext = null;
        buttonSectorBack = null;
        locked = null;
        planet = null;
        panel3D = null;
        sector = null;
        completedLevelEffectPrefab = null;
        medalPrefab = null;
        ruinFinishedPrefab = null;
        ruinNOTFinishedPrefab = null;
        ruinIconPrefab = null;
        arrowPrefab = null;
        effectCurrentRuinPrefab = null;
        bossIconPrefab = null;
        artifactToolTipPrefab = null;
        pilotTooltipPrefab = null;
        pieceTooltipPrefab = null;
        thecam = null;
        ruinPanel = null;
        clickPanel = null;
        selectTeamPopup = null;
        ruinLockedPopup = null;
        normalToggle = null;
        eliteToggle = null;
        sectorNumberText = null;
        sectorNameText = null;
        piecesToggle = null;
        artifactsToggle = null;
        pilotsToggle = null;
        objData = null;
        pb = null;
        centerT = null;
        arrow = null;
        eff = null;

        // Arrays, the image and the static ruin list go through CleanUpUtils rather than a plain
        // null assignment.
        CleanUpUtils.CleanUp(ref bossesHolder);
        CleanUpUtils.CleanUp(ref bossImage);
        CleanUpUtils.CleanUp(ref canvasesToTurnOff);
        CleanUpUtils.CleanUp(ref ruins);

        if (MegaManager.Instance != null) {
            MegaManager.Instance.callerPanel = null;
        }
        if (SingleMapController.instance == this) {
            SingleMapController.instance = null;
        }
        _selectedRuin = null;
    }

    //POPOUP SELECT TEAM
    public void StartSelectTeamPopup(RuinInfo selectedRuinInfo)
    {
        // The canvases are hidden before the popup is created; the same array is then passed to
        // the popup.
        foreach (GameObject g in canvasesToTurnOff)
        {
            g.SetActive(false);
        }

        // load
        GameObject reference = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("NewUI/PopupSelectTeam");
        selectTeamPopup = ObjectsInstantiator.LoadObject(reference);
        // Parented under canvas3D. Position, size delta, scale and rotation are then reset so the
        // popup takes the layout given by its prefab anchors.
        selectTeamPopup.transform.SetParent(canvas3D.transform);
        selectTeamPopup.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        selectTeamPopup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        selectTeamPopup.transform.localScale = Vector3.one;
        selectTeamPopup.transform.localRotation = Quaternion.Euler(0, 0, 0);
        selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW>().Init(selectedRuinInfo, canvasesToTurnOff);
    }


    /// <summary>
    /// The order of checks matters. A pending boss speech takes all input first, then any open end
    /// screen, ruin panel or team popup blocks swiping, and only then are swipes read.
    /// </summary>
    private void Update()
    {
        if (WAS_BOSS_KILLED > 0)
        {
            // Only a single finger lifting dismisses the speech; multi-touch frames are ignored.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Ended)
                {
                    BoobsSpeachControl.instance.Hide();
                    WAS_BOSS_KILLED = 0;
                }
            }
            return;
        }

        // selectTeamPopup keeps its reference after being created here, so swiping stays blocked
        // while that reference is non-null.
        if (AutoBattleControl.instance.endScreen.gameObject.activeSelf || ruinPanel.gameObject.activeInHierarchy || selectTeamPopup != null)
            return;


        if (!_waitToTapUp)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                Vector2 move = touch.deltaPosition;
                // deltaPosition is the finger's movement since the last frame, so this threshold
                // measures drag speed. A frame moving -75 pixels at sector 1 of 4 advances to
                // sector 2.
                if (move.x <= -60)
                {
                    // Swipes stop at the ends rather than wrapping, even though
                    // ChangeSectorPressed itself wraps.
                    if (_currentSectorId == lastSector - 1)
                    {
                        return;
                    }
                    _waitToTapUp = true;
                    ChangeSectorPressed(true);
                }

            }
        }
        if (!_waitToTapUp)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                Vector2 move = touch.deltaPosition;
                if (move.x >= 60)
                {
                    // A right swipe at the first sector does nothing, just as a left swipe does at
                    // the last.
                    if (_currentSectorId == 0)
                    {
                        return;
                    }
                    _waitToTapUp = true;
                    ChangeSectorPressed(false);
                }

            }
        }

        if (_waitToTapUp)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);

                // The lock is released only when the touch ends, which re-enables swiping on the
                // next drag.
                if (touch.phase == TouchPhase.Ended)
                {
                    _waitToTapUp = false;
                }
            }
        }
    }

    public override void Init3D()
    {
    }

    public override bool CanUpgrade()
    {
        return true;
    }

    public override void Unload3D()
    {
    }

    void Awake()
    {
        SingleMapController.instance = this;
    }

    /// <summary>
    /// Restores normal time, in case a battle scene left it changed. initialized stays false while
    /// the toggles are filled, so toggle handlers triggered by setting isOn return early instead of
    /// reloading the scene.
    /// </summary>
    void Start()
    {
        Time.timeScale = 1f;
        initialized = false;

        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.UpdatePlayerIcon();
        MegaManager.Instance.topBar.ShowPlayerInfo(false);
        ChatManager.Instance.Hide();

        // The radar building is fetched once for the upgrade-related overrides.
        pb = (RadarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.RADAR);
        showUpgradePopup = true;

        Player player = PlayerManager.Instance.player;

        // Ruins and sectors must exist before the filter toggles below fire FilterChanged.
        LoadScene();

        //fills the toggle buttons
        normalToggle.isOn = GlobalVariables.Map.PVE_MODE == PVEMode.NORMAL;
        // Only the toggle of the current mode ends up on; the toggle handlers ignore these changes
        // because initialized is still false.
        eliteToggle.isOn = GlobalVariables.Map.PVE_MODE == PVEMode.ELITE;

        ruinLockedPopup.SetActive(false);

        //shows the proper filter
        if (GlobalVariables.Map.SEARCHING_THIS_ARTIFACT != null)
        {
            artifactsToggle.isOn = true;
        }
        else if (!string.IsNullOrEmpty(GlobalVariables.Map.SEARCHING_THIS_PILOT))
        {
            pilotsToggle.isOn = true;
        }
        else
        {
            piecesToggle.isOn = true;
        }

        // From here on, toggle presses change the mode and reload the scene.
        initialized = true;
    }

    public override InfoPanelType GetInfoPanelType()
    {
        return InfoPanelType.MAIN_MENU;
    }

    public void OnClick()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        // Clicking outside closes the ruin panel together with its click-catching panel.
        if (ruinPanel.gameObject.activeInHierarchy)
        {
            ruinPanel.gameObject.SetActive(false);
            clickPanel.gameObject.SetActive(false);
        }
    }

    public override void Init()
    {

    }

    public override void UpgradeStarted()
    {
        Player player = PlayerManager.Instance.player;
        MegaManager.Instance.topBar.SetPlayerResources();
        MegaManager.Instance.topBar.SetBuildingInfo(GameDataManager.Instance.GetBuildingByType(BuildingType.RADAR), PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.RADAR));
    }

    public override void UpgradePreFinished()
    {
    }

    public void Home()
    {
        // Search state is cleared so the next radar visit starts unfiltered.
        ClearSearchVariables();
        HomePressed();
    }

    public override bool HomePressed()
    {
        // During an active tutorial, leaving is refused without navigating, yet the call still
        // reports true.
        if (TutorialManager.instance.active)
        {
            return true;
        }
        // Navigation is deferred. The loading panel shows first and then calls goToMainMenu.
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(goToMainMenu);
        UILoadingPanelControl.instance.showHide(true);

        UILoadingPanelControl.SHOW_ON_LOAD = true;
        return true;
    }

    public void goToMainMenu()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        // Sound cleanup runs before the scene load that replaces this one.
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
    }

    public override void PopupOpened()
    {
        
    }

    public override void PopupClosed()
    {
        MegaManager.Instance.topBar.UpdateTopBar();
    }

    public override void OnExit()
    {
        
    }

    public void HomeResult(bool b)
    {
        // Only a confirmed result returns to the menu.
        if (b)
        {
            ConnectionManager.Instance.BackToMenu();
        }
    }

    public override void UpgradeFinished()
    {
    }

    public int CompareRandomInts(int a, int b)
    {
        // Both arguments are ignored. Two random values in 0..9 are compared, so the result is -1,
        // 0 or 1 at random.
        return UnityEngine.Random.Range(0, 10).CompareTo(UnityEngine.Random.Range(0, 10));
    }

    public int CompareRuinsPosition(RuinInfo ar, RuinInfo br)
    {
        // Orders ruins by distance from their parent's origin; a ruin at (3,4,0), magnitude 5,
        // sorts before one at (0,0,6).
        Vector3 pa = ar.transform.localPosition;
        float a = pa.magnitude;
        Vector3 pb = br.transform.localPosition;
        float b = pb.magnitude;
        return a.CompareTo(b);
    }

    private IEnumerator CenterCameraOnThisRuin(GameObject obj, RuinInfo ri, int medals, int aId, int aSector, JSONClass json, LevelGeneratorData lvl, bool isBoss, int bossId)
    {
        // Plays the completion effect at the ruin. After 0.5 s the ruin is re-initialised as
        // completed with its medals, followed by a further 0.3 s wait.
        GameObject effect = ObjectsInstantiator.LoadObject(completedLevelEffectPrefab, obj.transform.position, completedLevelEffectPrefab.transform.rotation);
        yield return new WaitForSeconds(0.5f);
        ri.Init("", aId, aSector, json, lvl, true, medals, isBoss, bossId);
        yield return new WaitForSeconds(0.3f);
    }

    public void ChangeSectorPressed(bool next)
    {
        if (next) {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        } else {
            SoundManager.instance.PlayClick(ButtonClicks.BACK);
        }

        // The old sector's panel and the panel3D child of the same index are hidden before the
        // index changes.
        _sectors[_currentSectorId].Key.SetActive(false);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(false);
        if (next)
        {
            _currentSectorId++;

            // The index wraps around. With 3 sectors, pressing next at index 2 gives 0, and
            // pressing back at 0 gives 2.
            if (_currentSectorId > _sectors.Count - 1)
            {
                _currentSectorId = 0;
            }
        }
        else
        {
            _currentSectorId--;

            if (_currentSectorId < 0)
            {
                _currentSectorId = _sectors.Count - 1;
            }
        }
        _sectors[_currentSectorId].Key.SetActive(true);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(true);
        _sectors[_currentSectorId].Key.GetComponent<SectorControl>().Init();

        // The planet turns 68 degrees per sector around Y; index 2 gives 136.
        planet.localRotation = Quaternion.Euler(new Vector3(0, 68 * _currentSectorId, 270));
        MangeButtonsNextandBack();
        // ManageLock must run before ManageBosses, which reads locked.activeSelf to tint the boss
        // portrait.
        ManageLock();
        ManageBosses();
        sectorNameText.text = _sectors[_currentSectorId].Value;
        SelectRandomAmbient.instance.Init();
        DrawLines();
        
        // Tooltips are repositioned after the new sector's ruins become active.
        foreach(var ruin in ruins)
            ruin.UpdateTooltipsPosition();
    }

    private void ManageLock()
    {
        // The lock overlay shows unless a ruin in the visible sector is completed or is the
        // current ruin. Ruins in hidden panels are not active in the hierarchy, so only the shown
        // sector counts.
        bool show = true;
        for (int i = 0; i < ruins.Count; i++)
        {
            if (ruins[i].completed || ruins[i] == _currentRuin)
            {
                if (ruins[i].gameObject.activeInHierarchy)
                {
                    show = false;
                }
            }
        }

        // The global unlock flag hides the overlay regardless of progress.
        if (GlobalVariables.Map.UNLOCK_ALL_RUINS)
        {
            locked.SetActive(false);
        }
        else
        {
            locked.SetActive(show);
        }
    }

    private void ManageBosses()
    {
        bool isBossRuin = false;

        // Only the first active boss ruin is used; the loop breaks after it.
        for (int i = 0; i < ruins.Count; i++)
        {
            if (ruins[i].isBoss && ruins[i].gameObject.activeInHierarchy)
            {
                // The portrait is black while the sector is locked, white while the boss is not
                // yet defeated, and grey once it is.
                bossImage.color = locked.activeSelf ? Color.black : !ruins[i].completed ? Color.white : Color.grey;
                int bossId = ruins[i].bossId;

                bossImage.sprite = bossesHolder[bossId - 1].Sprite;

                UIHelper.SetNativeSizeEx(bossImage, EUIHelperImageSize.NativeSize, 0f, 0f);
                if (ruins[i].completed)
                {
                    defetadhf.SetActive(true);
                }
                else
                {
                    defetadhf.SetActive(false);
                }
                // X is fixed at 188. Boss ids 6, 12 and 15 use a y of 90.94, and all others use
                // 3.0.
                bossImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(188f, bossId == 6 || bossId == 12 || bossId == 15 ? 90.94f : 3.0f);
                isBossRuin = true;
                break;
            }
        }

        // With no boss in this sector, the defeated marker, portrait and glow are all hidden.
        if (!isBossRuin)
        {
            if (defetadhf.activeSelf)
            {
                defetadhf.SetActive(false);
            }
        }

        bossImage.gameObject.SetActive(isBossRuin);
        bossGlowImageObj.SetActive(isBossRuin);
    }

    private void MangeButtonsNextandBack()
    {
        // The end check is tested first. With a single sector, index 0 equals lastSector - 1, so
        // next is hidden and back is shown.
        if (_currentSectorId == lastSector - 1)
        {
            buttonSectorNext.SetActive(false);
            buttonSectorBack.SetActive(true);
        }
        else if (_currentSectorId == 0)
        {
            buttonSectorNext.SetActive(true);
            buttonSectorBack.SetActive(false);
        }
        else
        {
            buttonSectorNext.SetActive(true);
            buttonSectorBack.SetActive(true);
        }
    }

    /// <summary>
    /// Takes a one-based sector number. Sector 3 becomes index 2, and the planet turns to 136
    /// degrees. There is no bounds check, so the number must lie between 1 and the sector count.
    /// </summary>
    public void ChangeSector(int sector)
    {
        _sectors[_currentSectorId].Key.SetActive(false);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(false);

        _currentSectorId = sector - 1;
        _sectors[_currentSectorId].Key.SetActive(true);
        panel3D.transform.GetChild(_currentSectorId).gameObject.SetActive(true);


        _sectors[_currentSectorId].Key.GetComponent<SectorControl>().Init();

        planet.localRotation = Quaternion.Euler(new Vector3(0, 68f * _currentSectorId, 270f));
        MangeButtonsNextandBack();
        ManageLock();
        ManageBosses();
        sectorNameText.text = _sectors[_currentSectorId].Value;
        SelectRandomAmbient.instance.Init();
        DrawLines();
    }

    public void LoadScene()
    {
        //TutorialManager
        if (TutorialManager.instance.activeBattleTutorial == 4)
        {
            // In battle tutorial step 4, a placeholder button is shown on the map.
            dummyTutButton.SetActive(true);
        }

        // Single-touch input keeps Input.GetTouch(0) the only finger seen by the swipe logic in
        // Update.
        Input.multiTouchEnabled = false;

        // The JSON array is read by position. The i-th levelArtifacts key pairs with the i-th
        // entry, so both must hold the ruins in the same order.
        JSONClass data = GameDataManager.Instance.singleMap[GlobalVariables.Map.PVE_MODE];
        // For each mode, maps a level id the player has finished to its medal count, which is
        // passed to RuinInfo.Init as the medals.
        ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>> playerData = new ObmelorDictionary<PVEMode, ObmelorDictionary<int, int>>();
        playerData[PVEMode.NORMAL] = PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL];
        playerData[PVEMode.ELITE] = PlayerManager.Instance.player.availablePveMaps[PVEMode.ELITE];

        //academy level
        foreach (KeyValuePair<int, LevelGeneratorData> n in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL])
        {
            if (n.Value.levelsUnlock.Count > 0 && n.Value.levelsUnlock.Contains("academy"))
            {
                if (GameDataManager.Instance.minitutorialsLevels.ContainsKey(n.Value.levelId) && GameDataManager.Instance.minitutorialsLevels[n.Value.levelId] == 2)
                {
                    academyLevelId = n.Value.levelId;
                    break;
                }
            }
        }

        int count = 0;
        int countSectors = 0;
        GameObject currentPanel = null;

        // A fresh list replaces the static one, so ruins from an earlier load are not kept.
        ruins = new List<RuinInfo>();

        RuinInfo has_node = null;
        int level = 1;
        int current_ruin = 0;
        
        var ruinKeys = GameDataManager.Instance.levelArtifacts[GlobalVariables.Map.PVE_MODE].Keys;
        
        foreach (int ruinId in ruinKeys)
        {
            JSONClass ruin = data[count].AsObject;

            int isBoss = 0;
            // A missing "boss" field means 0. A positive value marks a boss and also serves as its
            // bossId.
            if (ruin["boss"] != null)
            {
                isBoss = ruin["boss"].AsInt;
            }
            bool isBoss2 = isBoss > 0;

            LevelGeneratorData lvl = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][ruinId]; 
            
            // A finished level uses the finished prefab and passes its medal count; an unfinished
            // one passes 0 medals.
            var prefabToLoad = !playerData[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId) ? ruinNOTFinishedPrefab : ruinFinishedPrefab;

            GameObject ruinGameObject = ObjectsInstantiator.LoadObject(prefabToLoad);
            RuinInfo ruinInfo = ruinGameObject.GetComponent<RuinInfo>();
            ruins.Add(ruinInfo);
            ruinInfo.Init(string.Empty, ruinId, lvl.sector, ruin, lvl, playerData[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId), !playerData[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId) ? 0 : playerData[GlobalVariables.Map.PVE_MODE][lvl.levelId], isBoss2, isBoss);
            // A new sector panel starts at the first ruin and whenever a ruin's level is higher
            // than the last. Levels 1,1,1,2,2 create panels at the first and fourth ruin. A lower
            // level joins the current panel.
            if (ruinInfo.level > level || count == 0)
            {
                current_ruin = 0;
                // increase the node if this level is greater than the others, so for each level it will add a new node
                level = ruinInfo.level;
                // create a new node
                currentPanel = ObjectsInstantiator.LoadObject(sector, Vector3.zero, Quaternion.identity);
                currentPanel.transform.parent = sector.transform.parent;
                currentPanel.transform.localPosition = Vector3.zero;
                currentPanel.transform.localScale = Vector3.one;
                // Only the first sector is visible and initialised at load; the others are
                // initialised when switched to.
                currentPanel.SetActive(count == 0);
                currentPanel.GetComponent<SectorControl>().id = countSectors;
                if (count == 0)
                {
                    currentPanel.GetComponent<SectorControl>().Init();
                }
                _sectors.Add(new KeyValuePair<GameObject, string>(currentPanel, lvl.sectorName));
                countSectors++;
                // lastSector follows countSectors, so it ends as the total number of sectors.
                lastSector = countSectors;
            }

                // The ruin sits in slot child current_ruin of its panel, and that slot is moved to
                // the level's map position. Each panel therefore needs at least as many children
                // as its sector has ruins.
                ruinGameObject.transform.parent = currentPanel.transform.GetChild(current_ruin);
                currentPanel.transform.GetChild(current_ruin).localPosition = lvl.pveMapPosition;
                ruinGameObject.transform.localPosition = Vector3.zero;
                // Bosses are scaled 1.6 and other ruins 1.1. Each ruin gets a random spin around
                // its axis, so the look varies between loads.
                ruinGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * (isBoss2 ? 1.6f : 1.1f);
                ruinGameObject.transform.rotation = Quaternion.Euler(-90.0f, UnityEngine.Random.Range(0f, 360f), 0.0f);
                ruinInfo.mySector = currentPanel.transform;
                ruinInfo.UpdateTooltipsPosition();

                // Fixed names are given to ruin ids 1 and 3. The card check runs last, so its name
                // wins when both apply.
                if (ruinId == 1)
                {
                    ruinGameObject.name = "ruin_01";
                }
                if (ruinId == 3)
                {
                    ruinGameObject.name = "ruin_02";
                }
                if (CheckForFirstPilotCardAfterAcademyTutorial(ruinInfo.levelId))
                {
                    ruinGameObject.name = "ruin_with_card";
                }

                // After the loop, has_node holds the last ruin in list order that the player has
                // finished in this mode.
                if (playerData[GlobalVariables.Map.PVE_MODE].ContainsKey(lvl.levelId))
                {
                    has_node = ruinInfo;
                }
                count++;
                current_ruin++;
        }

        int currentSector = 1;
        // With nothing finished, the first ruin is selected and sector 1 stays shown. Otherwise
        // the ruin after the last finished one is selected, and its level becomes the sector.
        if (has_node == null)
        {
            ButtonPressed(ruins[0]);
            sectorNameText.text = _sectors[0].Value;
        }
        else
        {
            int indexest = ruins.IndexOf(has_node);
            if (indexest < ruins.Count - 1)
            {
                _currentRuin = ruins[indexest + 1];
                ButtonPressed(_currentRuin);
                currentSector = _currentRuin.level;

            }
        }
        // A level chosen elsewhere overrides the sector derived from progress.
        if (GlobalVariables.Map.SELECTED_LEVEL != null)
        {
            currentSector = GlobalVariables.Map.SELECTED_LEVEL.sector;
        }
        // Sector 1 is already showing from the build loop, so only other sectors need a switch.
        if (currentSector != 1)
        {
            ChangeSector(currentSector);
        }
        DrawLines();
        ManageLock();
        ManageBosses();
        MangeButtonsNextandBack();
        SelectRandomAmbient.instance.Init();

        if (WAS_BOSS_KILLED > 0)
        {
            // Values of 15 or more are cleared without a speech. Otherwise the speech gets the
            // value plus one, so 3 shows entry 4, except during battle tutorial step 4.
            if (WAS_BOSS_KILLED >= 15)
            {
                WAS_BOSS_KILLED = 0;
            }
            else
            {
                if (TutorialManager.instance.activeBattleTutorial != 4)
                    BoobsSpeachControl.instance.Init(WAS_BOSS_KILLED + 1, true);
            }

        }
        // RefreshInfo runs last, after the final sector has been chosen, to fill the battle button
        // and rewards for _selectedRuin.
        RefreshInfo();
    }
    /// <summary>
    /// True when the normal-mode data for this level gives the pilot key "richy", matched
    /// case-insensitively, a chance above zero, and the level id is greater than academyLevelId.
    /// Normal-mode data is read even in elite mode.
    /// </summary>
    private bool CheckForFirstPilotCardAfterAcademyTutorial(int levelId)
    {
        foreach (KeyValuePair<string, float> p in GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][levelId].pilotsCardsChances)
        {
            if (p.Key.ToLower() == "richy" && p.Value > 0)
            {
                if (levelId > academyLevelId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Creates the effect on first use, then parents it beside the selected ruin at its position
    /// with a fixed 1.81 scale and no local rotation.
    /// </summary>
    private void UpdatePositionEffect()
    {
        if (eff == null)
        {
            CreateArrow();
        }
        eff.transform.parent = _selectedRuin.transform.parent;
        eff.transform.position = _selectedRuin.transform.position;
        eff.transform.localScale = Vector3.one * 1.81f;
        eff.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    private void CreateArrow()
    {
        // Nothing is created without a selection.
        if (_selectedRuin == null)
        {
            return;
        }
        eff = ObjectsInstantiator.LoadObject(effectCurrentRuinPrefab, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// The medal is parented under the panel3D child for the ruin's one-based level, then MedalPvE
    /// is pointed at the ruin and positioned once before being shown.
    /// </summary>
    public GameObject CreateMedal(RuinInfo r)
    {
        GameObject obj;
        obj = ObjectsInstantiator.LoadObject( medalPrefab, Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(instance.panel3D.transform.GetChild(r.level - 1));
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<MedalPvE>().target = r.transform;
        obj.GetComponent<MedalPvE>().updatePosition(false);
        obj.SetActive(true);
        return obj;
    }

    public List<RuinInfo> GetMyLevelAllRuinsCompleted(RuinInfo ruin)
    {
        // Collects the completed ruins that share the given ruin's level, in list order; the
        // result is empty when none are completed.
        List<RuinInfo> all = new List<RuinInfo>();
        for (int i = 0; i < ruins.Count; i++)
        {
            if (ruins[i].level == ruin.level)
            {
                if (ruins[i].completed)
                {
                    all.Add(ruins[i]);
                }
            }
        }
        return all;
    }

    /// <summary>
    /// True for the final ruin overall, when levelId equals the ruin count, or when the next ruin
    /// has a higher level. Indexing by levelId assumes level id n sits at index n - 1. With levels
    /// [1,1,2], the ruin with levelId 2 checks index 2, finds level 2 &gt; 1, and returns true.
    /// </summary>
    private bool IsLastRuin(RuinInfo r)
    {
        if (r.levelId == ruins.Count)
        {
            return true;
        }
        else
        {
            if (ruins[r.levelId - 1 + 1].level > r.level)
            {
                return true;
            }
        }
        return false;
    }

    private void DrawLines()
    {
        // Lines connect ruins only within a sector; the last ruin of each sector draws none.
        for (int i = 0; i < ruins.Count; i++)
        {
            if (IsLastRuin(ruins[i])) { }
            else
            {
                ruins[i].DrawLineToNextRuin(ruins);
            }
        }
    }

    public bool allPrevoiusLevelsCompleted(RuinInfo r)
    {
        // Uses the first ruin found on the previous level to check that whole level. When there is
        // no previous level, as for level 1, the result is true.
        for (int i = 0; i < ruins.Count; i++)
        {
            if (ruins[i].level == r.level - 1)
            {
                List<RuinInfo> all = ruins[i].GetMyLevelAllRuins(ruins);
                bool completed = true;
                for (int j = 0; j < all.Count; j++)
                {
                    if (!all[j].completed)
                    {
                        completed = false;
                        break;
                    }
                }
                return completed;
            }
        }
        return true;
    }

    public static bool allLevelsCompleted(RuinInfo r)
    {
        // Static so it can be called without the instance; it reads the static ruin list.
        List<RuinInfo> all = r.GetMyLevelAllRuins(ruins);
        bool completed = true;
        for (int j = 0; j < all.Count; j++)
        {
            if (!all[j].completed)
            {
                completed = false;
                break;
            }
        }
        return completed;
    }

    public bool allLevelsCompletedExceptThis(RuinInfo r)
    {
        List<RuinInfo> all = r.GetMyLevelAllRuins(ruins);
        bool completed = true;
        for (int j = 0; j < all.Count; j++)
        {
            // The given ruin is skipped, so the result tells whether finishing it would complete
            // its level.
            if (all[j] == r)
            {
                continue;
            }
            if (!all[j].completed)
            {
                completed = false;
                break;
            }
        }
        return completed;
    }

    public void ButtonPressed(RuinInfo ruinInfo)
    {
        // The old selection's light beam is hidden before switching, so only one beam shows.
        if (_selectedRuin != null)
        {
            _selectedRuin.ruinName.HideLightBeam();
        }
        _selectedRuin = ruinInfo;
        RefreshInfo();
    }

    public void RefreshInfo()
    {
        // Whether the player may play the level decides both the battle button and the greyed
        // material; null restores the default material.
        bool canBePlayed = PlayerManager.Instance.player.CanPlayLevel(_selectedRuin.levelId);

        btnBattle.enabled = canBePlayed;
        btnBattle.GetComponent<Image>().material = canBePlayed ? null : SharedImagesManagerEx.Instance.disabledUI;

        _selectedRuin.ruinName.ShowLightBeam(canBePlayed);
        //rewards
        foreach (Transform child in rootRewards.transform)
        {
            Destroy(child.gameObject);
        }
        List<KeyValuePair<int, int>> data = new List<KeyValuePair<int, int>>();


        // Rewards are gathered in order: first-time packages if the level is unfinished in this
        // mode, full-completion packages if it has no medals, and always the ANY_OTHER packages.
        // Each lookup needs an entry for the level id.
        if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(_selectedRuin.levelId))
        {
            MapRewards md = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][_selectedRuin.levelId];
            foreach (KeyValuePair<int, int> n in md.forge_packages)
            {
                data.Add(n);
            }
        }
        if (_selectedRuin.medals == 0)
        {
            MapRewards md = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][_selectedRuin.levelId];
            foreach (KeyValuePair<int, int> n in md.forge_packages)
            {
                data.Add(n);
            }
        }
        {
            MapRewards md = GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][_selectedRuin.levelId];
            foreach (KeyValuePair<int, int> n in md.forge_packages)
            {
                data.Add(n);
            }
        }
        int count = 0;

        foreach (KeyValuePair<int, int> k in data)
        {
            // At most three icons are shown. With two first-time, two full-completion and one
            // other package, the icons are the two first-time ones and the first full-completion
            // one.
            if (count < 3)
            {
                GameObject p = ObjectsInstantiator.LoadObject( prefabRewards);
                p.transform.SetParent(rootRewards.transform);
                p.transform.localScale = Vector3.one * 0.37f;
                p.transform.localRotation = Quaternion.identity;
                p.transform.localPosition = Vector3.zero;
                p.GetComponent<ForgeTypeSmall>().Init(k.Key, k.Value, canBePlayed);
            }
            count++;
        }

        lblLevelName.text = LocalizationManager.Instance.GetText("tid_radar_level_reward", _selectedRuin.levelData.levelCustomName);
        // The highlight effect follows the selection only when the level can be played; otherwise
        // it stays where it was.
        if (canBePlayed)
        {
            UpdatePositionEffect();
        }
    }

    public void NormalTogglePressed()
    {
        // Ignored while Start is still setting the toggles.
        if (!initialized)
            return;

        // Only a toggle turning on acts, so the toggle turning off in the same switch does not
        // reload twice.
        if (normalToggle.isOn)
        {
            GlobalVariables.Map.PVE_MODE = PVEMode.NORMAL;
            StartReload();
        }
    }

    public void EliteTogglePressed()
    {
        if (!initialized)
            return;

        if (eliteToggle.isOn)
        {
            GlobalVariables.Map.PVE_MODE = PVEMode.ELITE;
            StartReload();
        }
    }

    public void StartReload()
    {
        // The reload waits for the loading panel, which then calls reloadScene.
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(reloadScene);
        UILoadingPanelControl.instance.showHide(true);
        UILoadingPanelControl.SHOW_ON_LOAD = true;

        // Hiding both toggles keeps further mode switches from stacking during the load.
        normalToggle.gameObject.SetActive(false);
        eliteToggle.gameObject.SetActive(false);
    }

    public void reloadScene()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        // Reloading the radar scene makes Start and LoadScene rebuild the map with the new
        // PVE_MODE.
        ConnectionManager.Instance.LoadLevelWithIndicator("RadarScene");
    }

    public void FilterChanged()
    {
        if (piecesToggle.isOn)
        {
            foreach (var ruin in ruins)
            {
                // When a level has been chosen elsewhere, only that level's ruin shows the filter
                // info.
                if (GlobalVariables.Map.SELECTED_LEVEL == null || GlobalVariables.Map.SELECTED_LEVEL == ruin.levelData)
                {
                    ruin.ShowPiece();
                }
            }
        }
        else if (artifactsToggle.isOn)
        {
            foreach (var ruin in ruins)
            {
                if (GlobalVariables.Map.SELECTED_LEVEL == null || GlobalVariables.Map.SELECTED_LEVEL == ruin.levelData)
                {
                    if (GlobalVariables.Map.SEARCHING_THIS_ARTIFACT == null || ruin.ConstainsArtifact(GlobalVariables.Map.SEARCHING_THIS_ARTIFACT))
                    {
                        // During an artifact search, the map jumps to the sector named by
                        // SHOW_SECTOR for each matching ruin.
                        if (GlobalVariables.Map.SEARCHING_THIS_ARTIFACT != null)
                        {
                            ChangeSector(GlobalVariables.Map.SHOW_SECTOR);
                        }
                        ruin.ShowArtifact();
                    }
                }
            }
            // The artifact search is consumed by one pass. The final clear below also drops the
            // pilot search and selected level.
            GlobalVariables.Map.SEARCHING_THIS_ARTIFACT = null;
        }
        else if (pilotsToggle.isOn)
        {
            foreach (var ruin in ruins)
            {
                if (GlobalVariables.Map.SELECTED_LEVEL == null || GlobalVariables.Map.SELECTED_LEVEL == ruin.levelData)
                {
                    ruin.ShowPilot();
                }
            }
        }
        else
        {
            // With no filter on, all filter info is hidden and medals are repositioned.
            foreach (var ruin in ruins)
            {
                ruin.HidePilot();
                ruin.HidePiece();
                ruin.HideArtifact();
                if (ruin.medal != null)
                {
                    ruin.medal.GetComponent<MedalPvE>().updatePosition(false);
                }
            }
        }
        ClearSearchVariables();
    }

    private void ClearSearchVariables()
    {
        GlobalVariables.Map.SEARCHING_THIS_ARTIFACT = null;
        GlobalVariables.Map.SEARCHING_THIS_PILOT = null;
        GlobalVariables.Map.SELECTED_LEVEL = null;
    }
    public void ShowLockedRuin()
    {
        ruinLockedPopup.SetActive(true);
    }
    public void CloseLockedRuin()
    {
        ruinLockedPopup.SetActive(false);
    }

    public void BattlePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        // Levels 1 to 5 take a direct path until normal-mode level 5 has been finished. For
        // example, levelId 3 with level 5 unfinished goes direct, while levelId 6 opens the team
        // popup.
        if (_selectedRuin.levelId <= 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
        {
            int missingTitanium = 0;
            int missingUranium = 0;
            int missingNanotech = 0;
            // Checks the titanium and uranium costs only. On a shortage, the popup is given
            // BattlePressed so the attempt can be retried.
            if (!PlayerManager.Instance.player.ResourcesAvailable(_selectedRuin.cost_titanium, _selectedRuin.cost_uranium, 0, out missingTitanium, out missingUranium, out missingNanotech))
            {
                PopupManager.Instance.ShowPopupNoResources(missingTitanium, missingUranium, BattlePressed, null);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                return;
            }
            // Resources are removed before the start command is sent.
            PlayerManager.Instance.player.RemoveResources(_selectedRuin.cost_titanium, _selectedRuin.cost_uranium, 0, "pve_" + _selectedRuin.levelId, "pve", false);
            MegaManager.Instance.topBar.UpdateTopBar();
            SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK, false);
            if (_selectedRuin.isBoss)
            {
                // A boss level loads by the name "boss" plus its bossId; any other level loads by
                // its level id as text.
                UIAndCreationControl.CURRENT_LOADED_LEVEL = string.Format("boss{0}",_selectedRuin.bossId);
            }
            else
            {
                UIAndCreationControl.CURRENT_LOADED_LEVEL = _selectedRuin.levelId.ToString();
            }

            GlobalVariables.ruinLevelGenerationData = _selectedRuin.levelData;
            GlobalVariables.AUTOBATTLE = false;
            // The direct path always fights with the player's titan "1" alone.
            GlobalVariables.SELECTED_TITANS = new Titan[] { PlayerManager.Instance.player.titans["1"] };
            CommandManager.Instance.SendPVEStartCommand(_selectedRuin.levelId, new List<Titan> { PlayerManager.Instance.player.titans["1"] });
            AnalyticsManager.Instance.BattleStart(_selectedRuin.levelId, new List<Titan> { PlayerManager.Instance.player.titans["1"] }, _selectedRuin.maxTitans);
            UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(goToBattleScene);
            UILoadingPanelControl.instance.showHide(true);
        }
        else
        {
            StartSelectTeamPopup(_selectedRuin);
            // After the popup opens, the map selection returns to the current ruin.
            if (_currentRuin != null)
            {
                ButtonPressed(_currentRuin);
            }
        }
    }

    private void goToBattleScene()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        // The caller panel is cleared before switching to the battle scene.
        MegaManager.Instance.callerPanel = null;
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }
}
