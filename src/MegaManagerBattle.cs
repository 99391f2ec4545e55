/*
 * Sets up and tears down a battle scene. Awake resets the static battle state and picks the level
 * kind: tutorial, alliance war, PvP map, boss, or numbered PvE level. Start then shapes the UI for
 * that kind, and InitBattle builds the grid from a scenario string. PvP and alliance scenarios
 * arrive through asynchronous callbacks that call InitBattle later, while PvE calls it directly
 * from Start. Alliance war battles end through Quit, which posts the defenses' remaining armor
 * before returning to the alliance scene. AutoBattle resolves a PvE fight by random rolls weighted
 * by titan power and pilot skill against the level difficulty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Scene-level battle controller; other code reaches the live component through the static instance
/// set in Awake.
/// </summary>
public class MegaManagerBattle : MonoBehaviour
{
    private const string _JERRYS_MAC_ADRESS = "0A1B2C3D4E5F";

    /// <summary>
    /// Data object from the alliance map status request; its "hash" entry selects which defense
    /// scenario GotMapStatus downloads next.
    /// </summary>
    public static JSONClass ALLIANCE_MAP_STATUS;
    /// <summary>
    /// Set in Awake: 1 in the tutorial, the alliance or defense building level for PvP, the ruin
    /// levelId for bosses, or the parsed level name for numbered PvE levels.
    /// </summary>
    public static int LEVEL_TYPE;
    /// <summary>
    /// Set in Awake beside LEVEL_TYPE; for PvE levels it comes from the sector field rather than
    /// the level id.
    /// </summary>
    public static int LEVEL;

    public bool isPvP;
    public bool tacticalMode;
    /// <summary>
    /// Number of moves allowed in tactical mode, copied from level generator data; tacticalMode is
    /// set true exactly when this value is non-zero.
    /// </summary>
    public uint tactiaclMoves;
    public bool destroyAllMode;
    public bool isSelfDefenseTest = false;
    public GameObject introRoot;
    public GameObjectHolder introPrefab;
    public GameObject intro;
    /// <summary>
    /// Stays 1.0 unless the RETREAT_ARMOR global exists, in which case Awake replaces it with that
    /// value.
    /// </summary>
    public float armorRetreatMultiplier = 1.0f;
    /// <summary>
    /// Static, so it outlives the component; Awake recreates it empty and OnDestroy cleans it up.
    /// </summary>
    public static List<PlayerPilot> pilotsCloned;
    public TitansAsBossesPveManager titansBossesManger;
    public string pvpName;
    public GameObject putTitanEditorCanvas;
    public UnityEngine.UI.InputField titanID;
    public List<GameObject> titansOnButtons = new List<GameObject>();
    public GameObject retreatButton;
    public static MegaManagerBattle instance;

    /// <summary>
    /// Unique ids of defenses destroyed in an alliance battle; GetResult reports each of them with
    /// armor 0.
    /// </summary>
    public List<int> destroyedDefenses = new List<int>();

    private string su = "625803af66c6865ee973906a6cd8acef";

    void OnDestroy()
    {
        this.intro = null;
        this.titansBossesManger = null;
        this.putTitanEditorCanvas = null;
        this.titanID = null;
        this.retreatButton = null;
        this.introRoot = null;
        // pilotsCloned is static, so it has to be cleaned here or it would carry into the next
        // scene.
        CleanUpUtils.CleanUp(ref pilotsCloned);

        // Clears the static reference only if it still points here, so a newer manager that
        // already assigned itself in Awake keeps its reference.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Deadline for an alliance war battle, in the same units as Utils.GetTimestamp; zero means no
    /// deadline is running.
    /// </summary>
    private int tsEditing;
    void Update()
    {
        int ts = Utils.GetTimestamp();
        // Zeroing the deadline before calling Quit makes the quit run once instead of on every
        // frame after the deadline.
        if (tsEditing > 0 && tsEditing <= ts)
        {
            tsEditing = 0;
            Quit();
        }
    }

    public void LoadIntro()
    {
        // The game counts as finished while the intro plays; OnIntroFinished clears the flag
        // again.
        GlobalVariables.GAME_FINISHED = true;
        GameObject go = GenericSingleton<CachingLoader>.Instance.Load(introPrefab);
        go.transform.SetParent(this.introRoot.transform, false);
        go.SetActive(true);
        // Intro receives one action to set up the intro and one to run when it ends.
        Intro.instance.Init(new System.Action(IntroControl.instance.initIntro), new System.Action(OnIntroFinished));
    }
    private void OnIntroFinished()
    {
        // Frees the cached intro prefab first, then lifts immunity and starts the battle sequence
        // before clearing GAME_FINISHED.
        GenericSingleton<CachingLoader>.Instance.Destroy(this.introPrefab, true);
        Battle0Controller.instance.RemoveImmunity();
        Battle0Controller.instance.StartSequance();
        GlobalVariables.GAME_FINISHED = false;
    }

    public void Quit()
    {
        // Shows the loading panel and runs ContinueQuit as its callback with no extra delay.
        UILoadingPanelControl.instance.showHide(true);
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.ContinueQuit);
        UILoadingPanelControl.instance.waitBeforeCallback = 0.0f;
    }

    private void ContinueQuit()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        // The result is computed once so the command and the service call receive the same string.
        string res = this.GetResult();
        CommandManager.Instance.SendAlliancePVPWonderAttackEndCommand(ObjectCreationManager.ALL_TITANS_ON_GRID, res);

        // Common request fields from Utils plus the "result" JSON are posted to the alliance map
        // service.
        ObmelorDictionary<string, string> fields = Utils.CreateCommonDictionary("-1");
        fields.Add("result", res);
        // Both Saved and NotSaved load AllianceScene, so the player leaves the battle whether or
        // not the post succeeds.
        PVPCommunicationManager.Instance.StartCallService("alliance/map", "POST", fields, Saved, NotSaved);
    }

    /// <summary>
    /// Builds a JSON object keyed by defense unique id with remaining armor. For example,
    /// destroyedDefenses [7, 3] sorts to 3, 7 and gives "3":0 and "7":0. A live defense with id 12
    /// and 450 armor then adds "12":450. The string is returned and also logged.
    /// </summary>
    private string GetResult()
    {
        JSONClass json = new JSONClass();

        this.destroyedDefenses.Sort();
        foreach (int k in this.destroyedDefenses)
        {
            json.Add(k.ToString(), new JSONData(0));
        }

        foreach (BattleObject b in ObjectCreationManager.ALL_DEFENSES)
        {
            // Entries that are null or have no obj are skipped, so only live defenses contribute
            // their current armor here.
            if (b == null || b.obj == null)
            {
                continue;
            }

            json.Add(b.objectId.uniqueId.ToString(), new JSONData(b.statsControl.getCurrentArmor()));
        }

        Debug.Log("PVA RESOULT: " + json.ToString());
        return json.ToString();
    }

    private void Saved(JSONClass json)
    {
        Debug.Log(json.ToString());
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
    }

    /// <summary>
    /// Same exit path as Saved; only the logged text differs.
    /// </summary>
    private void NotSaved(string msg)
    {
        Debug.Log(msg);
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
    }

    /// <summary>
    /// Runs before Start and before any scenario download. It resets static state that would
    /// otherwise persist from the previous scene, then chooses how the level is identified and
    /// loaded.
    /// </summary>
    void Awake()
    {
        instance = this;
        if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
        {
            // Deadline = lock start + attacking time. For example, 1000 + 600 gives 1600, and
            // Update calls Quit on the first frame whose timestamp is 1600 or more.
            tsEditing = GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.attackingTime;
        }
        ChatManager.Instance.Hide();

        // Falls back to 1.0 when the globals table has no RETREAT_ARMOR key.
        this.armorRetreatMultiplier = !GameDataManager.Instance.globals.ContainsKey(GLOBAL.RETREAT_ARMOR.ToString()) ? 1.0f : GameDataManager.Instance.GetGlobal(GLOBAL.RETREAT_ARMOR).AsFloat;

        pilotsCloned = new List<PlayerPilot>();
        // An ALLIANCE exit target from the previous scene is kept; any other value is cleared, and
        // Start may set it again.
        if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
        {
            GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
        }
        // AStar's height limit becomes a one-element list holding the grid's world height.
        List<int> temp = new List<int>();
        temp.Add(GridControl.WORLD_HEIGHT);
        AStar.MAX_Z = temp;
        Tools.passThroughTiles = new List<Vector3[]>();

        MoveAndSelectComponent.NEXT_ATTACK_FROM_AI_TITAN = false;
        TitansPilotComponent.chargeUsed = false;

        // These static flags survive scene loads, so each battle starts from clean values.
        GlobalVariables.LEVEL_WON = 0;
        GlobalVariables.PAUSE = false;
        GlobalVariables.TACTICAL_PAUSE_USED = false;
        GlobalVariables.GAME_FINISHED = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
        GlobalVariables.SPEED_UP_EXTRACTORS = 0f;

        CameraControl.DRAGGING = false;
        CameraControl.ZOOMING = false;
        CameraControl.FOCUS_ON_DEPLOYED_TITAN = false;
        CameraControl.DELTA_MOVE = 0f;

        DragControl.OMMIT_NEXT_TAP = false;
        InfoBattlePanelManager.INFO_POPUP_ON = false;
        GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK = false;

        GlobalVariables.Statistics.reset();

        StatsControl.ALL_BARS = new List<GameObject>();

        // With a non-empty alliance name that NodeJS.Test accepts together with su, the
        // invincibility cheat flag is turned on.
        if (!string.IsNullOrEmpty(PlayerManager.Instance.player.playerAllianceName) && NodeJS.Test(PlayerManager.Instance.player.playerAllianceName, this.su))
        {
            GlobalVariables.Cheat.INVINCIBIL = true;
        }

        // Normal speed, slowed to 0.9 during the tutorial; multi-touch is enabled only outside the
        // tutorial.
        Time.timeScale = 1f;
        if (TutorialManager.instance.active)
        {
            Time.timeScale = 0.9f;
        }

        GlobalVariables.IN_PLAY_MODE = true;
        if (!TutorialManager.instance.active)
        {
            Input.multiTouchEnabled = true;
        }

        // Branch order matters. The tutorial overrides everything. Alliance war and plain PvP both
        // need a map name, and bosses are detected by "boss" in the level name. Any other level
        // name must parse as an integer, because int.Parse throws otherwise.
        if (TutorialManager.instance.active)
        {
            MegaManagerBattle.LEVEL_TYPE = 1;
            MegaManagerBattle.LEVEL = 1;
        }
        else if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE && !string.IsNullOrEmpty(GlobalVariables.PvP.MAP_NAME))
        {
            int lvl = MegaManagerAllianceDefense.allianceInfo["level"].AsInt;
            // A player whose alliance building is at level 0 plays at level 1, whatever the
            // alliance info says.
            if (PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE).currentLevel == 0)
            {
                lvl = 1;
            }

            MegaManagerBattle.LEVEL_TYPE = lvl;
            MegaManagerBattle.LEVEL = lvl;
            this.GetThePvPAllianceMap();
        }
        else if (!string.IsNullOrEmpty(GlobalVariables.PvP.MAP_NAME))
        {
            int l = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel;
            // Defense building level 0 is likewise raised to 1 for both level fields.
            if (PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel == 0)
            {
                l = 1;
            }

            MegaManagerBattle.LEVEL_TYPE = l;
            MegaManagerBattle.LEVEL = l;
            this.GetThePvPMap(GlobalVariables.PvP.MAP_NAME);
        }
        else if (UIAndCreationControl.CURRENT_LOADED_LEVEL.Contains("boss"))
        {
            this.titansBossesManger = new TitansAsBossesPveManager(GameDataManager.Instance.bossesData);
            MegaManagerBattle.LEVEL_TYPE = GlobalVariables.ruinLevelGenerationData.levelId;
            MegaManagerBattle.LEVEL = GlobalVariables.ruinLevelGenerationData.sector;
            // Boss levels read their tactical and destroy-all settings from the level generator
            // entry for the ruin levelId.
            this.tacticalMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].tacticalModeMoves != 0;
            this.tactiaclMoves = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].tacticalModeMoves;
            this.destroyAllMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].destroyAllMode;
        }
        else
        {
            MegaManagerBattle.LEVEL_TYPE = int.Parse(UIAndCreationControl.CURRENT_LOADED_LEVEL);
            MegaManagerBattle.LEVEL = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].sector;
            this.tacticalMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].tacticalModeMoves != 0;
            this.tactiaclMoves = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].tacticalModeMoves;
            this.destroyAllMode = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].destroyAllMode;
        }

        // The map name is kept in pvpName and cleared globally; GetThePvPMap already received it
        // as an argument above.
        this.pvpName = GlobalVariables.PvP.MAP_NAME;
        GlobalVariables.PvP.MAP_NAME = string.Empty;

        if (!GlobalVariables.IN_PLAY_MODE)
        {
            this.titansBossesManger = new TitansAsBossesPveManager(GameDataManager.Instance.bossesData);
        }
    }

    /// <summary>
    /// Two-step load: first the wonder owner status, then the defense scenario selected by that
    /// status's hash.
    /// </summary>
    private void GetThePvPAllianceMap()
    {
        // A PvP level of 0 is treated as 1.
        if (GlobalVariables.PvP.LEVEL == 0)
        {
            GlobalVariables.PvP.LEVEL = 1;
        }

        this.isPvP = true;
        GlobalVariables.SELECTED_TITANS = null;
        AllianceDefenseEditorManager.GetTheDefenseScenarioWonderOwnerStatus(this.GotMapStatus, this.DidntGetMapStatus);
    }

    /// <summary>
    /// Stores the status data statically, then requests the scenario using its "hash" value;
    /// failure goes to DidntGetMap.
    /// </summary>
    void GotMapStatus(JSONClass json)
    {
        Debug.Log(json);
        MegaManagerBattle.ALLIANCE_MAP_STATUS = json["data"].AsObject;
        AllianceDefenseEditorManager.GetTheDefenseScenario(this.GotMap, this.DidntGetMap, MegaManagerBattle.ALLIANCE_MAP_STATUS["hash"].Value);
    }

    /// <summary>
    /// Any failed request sends the player out through the loading panel and
    /// onCompletedLoadingScreen.
    /// </summary>
    void DidntGetMapStatus(string msg)
    {
        Debug.Log(msg);
        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.onCompletedLoadingScreen);
        UILoadingPanelControl.instance.showHide(true);
    }

    void GotMap(JSONClass json)
    {
        Debug.Log(json.ToString());
        // Titans from the downloaded data are stored statically; the map object is serialized back
        // to a string because InitBattle takes a string scenario.
        MegaManagerAllianceDefense.titansFromMap = json["data"].AsObject["titans"].AsObject;
        this.InitBattle(json["data"].AsObject["map"].AsObject.ToString());
        UILoadingPanelControl.instance.showHide(false);
    }

    void DidntGetMap(string msg)
    {
        Debug.Log(msg);
        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.onCompletedLoadingScreen);
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// A level name equal to the player's own user id means a self-defense test. It loads the
    /// locally saved "defenseEditorSave" scenario with the player's own building level and stats,
    /// and nothing is downloaded. Any other name downloads the scenario.
    /// </summary>
    void GetThePvPMap(string levelName)
    {
        if (levelName == ConnectionManager.userID)
        {
            this.isPvP = true;
            this.isSelfDefenseTest = true;

            GlobalVariables.PvP.LEVEL = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE);
            GlobalVariables.PvP.PVP_MODE = PvPMode.ATTACK_BATTLE;
            GlobalVariables.PvP.T = PlayerManager.Instance.player.GetTitanium();
            GlobalVariables.PvP.U = PlayerManager.Instance.player.GetUranium();
            GlobalVariables.PvP.TROFIEZ = PlayerManager.Instance.player.trophies;
            // Nothing is bet or won in a self test: trophy bet, artifacts and pieces are all zero.
            GlobalVariables.PvP.TROFIEZ_BET = new TrophiesData(0, 0);
            GlobalVariables.PvP.ARTIFACTS = 0;
            GlobalVariables.PvP.PIECES = 0;

            GlobalVariables.SELECTED_TITANS = null;
            this.InitBattle(PlayerPrefs.GetString("defenseEditorSave"));
            return;
        }
        if (GlobalVariables.PvP.LEVEL == 0)
        {
            GlobalVariables.PvP.LEVEL = 1;
        }

        this.isPvP = true;
        GlobalVariables.SELECTED_TITANS = null;

        // StartCoroutine is passed so the download can run as a coroutine on this component; the
        // result arrives in CallbackWhenFinishedDownloadingScenario.
        DefenseEditorManager.GetTheDefenseScenario(
            this.CallbackWhenFinishedDownloadingScenario
            , StartCoroutine
            , true
            , levelName
            , true
        );
    }

    /// <summary>
    /// v reports success; on failure the loading panel leads to onCompletedLoadingScreen, which
    /// leaves the scene.
    /// </summary>
    void CallbackWhenFinishedDownloadingScenario(bool v, string xmlValue)
    {
        if (v)
        {
            this.InitBattle(xmlValue);
            UILoadingPanelControl.instance.showHide(false);
        }
        else
        {
            UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
            UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(onCompletedLoadingScreen);
            UILoadingPanelControl.instance.showHide(true);
        }

    }

    /// <summary>
    /// The counter starts at 1, so only even positions (2nd, 4th, ...) are tested, and the last
    /// right and last left slots are excluded. With slots A, B, C, D, only B and D are checked,
    /// unless one of them is a last slot.
    /// </summary>
    public void UpdateSlotBarriers()
    {
        Transform rightSlot = Tools.GetLastRightSlot();
        Transform leftSlot = Tools.GetLastLeftSlot();
        int i = 1;

        foreach (GameObject slot in ObjectCreationManager.instance.slotsObjects)
        {
            if ((i % 2 == 0) && slot != rightSlot.gameObject && slot != leftSlot.gameObject)
            {
                slot.GetComponent<SlotControl>().testForHavingDefensesAndUpdate();
            }
            i = i + 1;
        }
    }

    /// <summary>
    /// Runs after Awake; for PvP the scenario may still be downloading, so InitBattle is called
    /// here only for non-PvP battles.
    /// </summary>
    void Start()
    {
        Handheld.StopActivityIndicator();
        SoundManager.instance.PlayMusic(Music.MID_BATTLE, true, false, Music.MID_MAIN_THEME_LOOP);

        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.HideResources();

        if (this.isPvP)
        {
            // The top bar's primary back button exits through the loading panel.
            MegaManager.Instance.topBar.primeryBackButtonAction = this.PvPBackButtonPressed;
            if (GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                UIManager.instance.canvas.SetActive(true);

                UIManager.instance.panelTitans.SetActive(false);
                UIManager.instance.panelPause.SetActive(false);

                UIManager.instance.pvpPanelRoot.SetActive(true);
                UIManager.instance.buttonExit.SetActive(true);
                UIManager.instance.pvpBackButtonPanel.SetActive(true);

                MegaManager.Instance.topBar.SetPVPInfo(MegaManagerAllianceDefense.allianceInfo["name"].Value, GlobalVariables.PvP.TROFIEZ, GlobalVariables.PvP.U, GlobalVariables.PvP.T);
                MegaManager.Instance.topBar.ShowPVP();
            }
            else if (GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES || GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES_ALLIANCE)
            {
                UIManager.instance.pvpPanelRoot.SetActive(false);
                UIManager.instance.canvas.SetActive(false);
                UIManager.instance.pvpBackButtonPanel.SetActive(true);
                // Check-defenses mode returns to the PvP panel, while the alliance variant returns
                // to the alliance scene.
                GlobalVariables.PvP.EXIT_TARGET = (GlobalVariables.PvP.PVP_MODE == PvPMode.CHECK_DEFENSES) ? PvPExitTarget.PVP_PANEL : PvPExitTarget.ALLIANCE;
                // A pending force-to-main-menu request overrides the exit target with NULL, which
                // makes onCompletedLoadingScreen load MainMenuScene; the request flag is consumed.
                if (GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU)
                {
                    GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU = false;
                    GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.NULL;
                }
            }
            else
            {
                UIManager.instance.canvas.SetActive(true);

                UIManager.instance.panelTitans.SetActive(false);
                UIManager.instance.panelPause.SetActive(false);

                if (!this.isSelfDefenseTest)
                {
                    // The enemy player's random seed is handed to the end sequence; a self test
                    // has no enemy, so it is skipped.
                    EndSequenceManager.RANDOM_SEED_TS = GlobalVariables.PvP.ENEMY_PLAYER.InitRandomSeed();
                }

                UIManager.instance.pvpPanelRoot.SetActive(true);
                UIManager.instance.buttonExit.SetActive(true);
                // The back button appears only in scout battles, and the retreat button only in
                // attack or revenge battles.
                UIManager.instance.pvpBackButtonPanel.SetActive(GlobalVariables.PvP.PVP_MODE == PvPMode.SCOUT_BATTLE);
                TurnOnOffBackretreatButtons(GlobalVariables.PvP.PVP_MODE == PvPMode.SCOUT_BATTLE, GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE || GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE_REVANGE);

                if (GlobalVariables.PvP.EXIT_TARGET != PvPExitTarget.ALLIANCE)
                {
                    GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.PVP_PANEL;
                }
                // Without an alliance name, the label becomes "Player " plus the user id; it is
                // shown only in a self test.
                string s = !string.IsNullOrEmpty(PlayerManager.Instance.player.playerAllianceName) ? PlayerManager.Instance.player.playerAllianceName : "Player " + ConnectionManager.userID;
                MegaManager.Instance.topBar.SetPVPInfo(!this.isSelfDefenseTest ? GlobalVariables.PvP.ENEMY_PLAYER_NAME : s, GlobalVariables.PvP.TROFIEZ, GlobalVariables.PvP.U, GlobalVariables.PvP.T);
                MegaManager.Instance.topBar.ShowPVP();
            }
        }
        else
        {
            UIManager.instance.pvpPanelRoot.SetActive(false);
            // PvE and tutorial levels build from a null scenario string.
            this.InitBattle(null);
        }
    }

    /// <summary>
    /// The back panel and the top bar back button are toggled together, so the button is never
    /// clickable while its panel is hidden.
    /// </summary>
    public void TurnOnOffBackretreatButtons(bool back, bool retret)
    {
        UIManager.instance.pvpBackButtonPanel.SetActive(back);
        MegaManager.Instance.topBar.btnBackPvP.interactable = back;
        this.retreatButton.SetActive(retret);
    }

    /// <summary>
    /// Order matters: static objects are swapped and grid objects initialized before the scenario
    /// is built. Timers, drops, intros and titan buttons then work on the built grid.
    /// </summary>
    public void InitBattle(string xmlValue = null)
    {
        ObjectCreationManager.instance.CheckStaticObjectsAndSwap();
        GridControl.instance.InitObjects();
        GridControl.instance.InitScenario(xmlValue);

        if (GlobalVariables.IN_PLAY_MODE)
        {
            if (this.isPvP && !GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                // The PvP time limit comes from pvpStartData indexed by PvP.LEVEL, which
                // GetThePvPMap raises to at least 1 outside the self test.
                PlayModeUIControl.instance.SetTimer(GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].time);
            }
            else if (this.isPvP && GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                // Remaining time equals the deadline from Awake minus now; with a deadline of 1600
                // and now at 1450, the timer gets 150.
                PlayModeUIControl.instance.SetTimer(GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.attackingTime - Utils.GetTimestamp());
            }
            else
            {
                GlobalVariables.setTheTimePerLevel();
            }

            if (this.tacticalMode)
            {
                PlayModeUIControl.instance.SetMovesText();
            }

            DropsManager.instance.initDrops();

            IntroControl.instance.initDefesnesIntro();
            InfoBattlePanelManager.instance.Init();

            // For PvE levelIds 1 to 5, the retreat button is hidden unless that id is already
            // among the player's available NORMAL maps; other ids keep it.
            if (!MegaManagerBattle.instance.isPvP)
            {
                if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
                {
                    this.retreatButton.SetActive(false);
                }
                else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
                {
                    this.retreatButton.SetActive(false);
                }
                else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
                {
                    this.retreatButton.SetActive(false);
                }
                else if (GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
                {
                    this.retreatButton.SetActive(false);
                }
                else if (GlobalVariables.ruinLevelGenerationData.levelId == 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
                {
                    this.retreatButton.SetActive(false);
                }
            }
        }
        else
        {
            // Outside play mode the intro controller is removed instead of initialized.
            Destroy(IntroControl.instance);
        }

        if (TitanSelectButtonsManager.instance != null)
        {
            UITitanButton.resetAllTitanSelectButtons();
            TitanSelectButtonsManager.instance.StartInitTitansButtons();
        }

        OptimizationManager.instance.Init();

        // The total defense count is recorded for end-of-battle statistics.
        GlobalVariables.Statistics.ALL_TURRETS = ObjectCreationManager.instance.GetNumberOfAllDefenses();

        if (GlobalVariables.BARRIERS_ON)
        {
            this.UpdateSlotBarriers();
        }

        //autobattle
        if (!GlobalVariables.AUTOBATTLE)
        {
            // In autobattle the loading panel stays up; AutoBattle hides it after resolving the
            // fight.
            UILoadingPanelControl.instance.showHide(false);
        }
    }

    /// <summary>
    /// Orders buttons by numeric titan uid, ascending. A uid that isn't a valid integer makes
    /// int.Parse throw during the sort.
    /// </summary>
    public static int CompareTitanButtons(UITitanButton a, UITitanButton b)
    {
        int uidA = int.Parse(a.myTitan.GetComponent<ObjectID>().titanClass.uid);
        int uidB = int.Parse(b.myTitan.GetComponent<ObjectID>().titanClass.uid);
        return uidA.CompareTo(uidB);
    }

    /// <summary>
    /// After a short wait, this compares the summed titan difficulty with the level difficulty and
    /// rolls for a win. On a win, each titan loses armor and turrets destroyed are rolled; on a
    /// loss, all titans are killed. The method ends by starting the win or lose sequence.
    /// </summary>
    public IEnumerator AutoBattle()
    {
        yield return new WaitForSeconds(0.1f);

        NewAutoBattleData data = GameDataManager.Instance.newAutoBattleData;

        int total = 0;
        ObmelorDictionary<Titan, float> dicDiffs = new ObmelorDictionary<Titan, float>();
        int levelDifficulty = GlobalVariables.ruinLevelGenerationData.difficulty;
        int nTitans = 0;

        List<UITitanButton> lButtons = new List<UITitanButton>();
        // Only buttons holding a titan are counted, so nTitans equals the number of sorted
        // buttons.
        foreach (UITitanButton but in UITitanButton.ALL_TITAN_BUTTONS)
        {
            if (but.myTitan != null)
            {
                nTitans++;
                lButtons.Add(but);
            }
        }
        lButtons.Sort(CompareTitanButtons);

        foreach (UITitanButton but in lButtons)
        {
            if (but.myTitan == null)
            {
                continue;
            }

            Titan t = but.myTitan.GetComponent<ObjectID>().titanClass;

            float totalPower = 0;
            float totalLevels = 0;
            // Example: power 1200 with power2difficulty 100 gives 12; skill levels summing to 15
            // with skillLevel2difficulty 5 give 3, so diffTitan is 15.
            totalPower += (float)t.power / (float)data.power2difficulty;

            int levels = 0;
            PlayerPilot pp = t.pilot;
            foreach (int i in pp.skills.Values)
            {
                levels += i;
            }
            totalLevels += (float)levels / (float)data.skillLevel2difficulty;

            int diffTitan = Mathf.RoundToInt(totalPower + totalLevels);
            // Each titan's share of level difficulty: 40 over 2 titans gives 20, so with diffTitan
            // 15 its relative gap is (15 − 20) / 20 = −0.25.
            int levelTitan = Mathf.RoundToInt(levelDifficulty / (float)nTitans);
            total += diffTitan;
            dicDiffs[t] = (float)(diffTitan - levelTitan) / (float)levelTitan;

            UnityEngine.Debug.Log("dicDiffs " + dicDiffs[t]);
        }

        UnityEngine.Debug.LogFormat("<color=orange>levelDifficulty: {0}</color>", levelDifficulty);
        UnityEngine.Debug.LogFormat("<color=orange>total: {0}</color>", total);

        // Overall gap relative to level difficulty: a total of 30 against 40 gives −10 / 40 =
        // −0.25, which selects the roll data.
        float diff = (float)(total - levelDifficulty);
        UnityEngine.Debug.LogFormat("<color=orange>diff: {0}</color>", diff);
        diff /= (float)levelDifficulty;

        UnityEngine.Debug.LogFormat("<color=orange>diff: {0}</color>", diff);
        AutoBattleRollData rollData = GameDataManager.Instance.GetRollData(diff);

        bool hasWon = false;
        bool hasCompleted = false;
        uint rndCompleted = 0;
        int destroyed = 0;
        bool allDestroyed = true;

        // Probabilities are scaled by 10000. A win chance of 0.65 becomes 6500, and the battle is
        // won when the draw is below it.
        uint rndWin = ObmelorRandomManager.Instance.GetRandom();
        UnityEngine.Debug.LogFormat("rndWin {0} / {1}", rndWin, rollData.win);

        if ((long)rndWin < Mathf.RoundToInt(rollData.win * 10000f))
        {
            hasWon = true;

            rndCompleted = ObmelorRandomManager.Instance.GetRandom();
            UnityEngine.Debug.LogFormat("rndCompleted {0}", rndCompleted);

            // The full-completion check is the opposite way: it succeeds when the draw is above
            // completed × 10000.
            if ((long)rndCompleted > Mathf.RoundToInt(rollData.completed * 10000f))
            {
                hasCompleted = true;
            }

            foreach (UITitanButton but in lButtons)
            {
                if (but.myTitan == null)
                {
                    continue;
                }

                Titan t = but.myTitan.GetComponent<ObjectID>().titanClass;

                AutoBattleRollData tRollData = GameDataManager.Instance.GetRollData(dicDiffs[t]);

                // The armor loss fraction is drawn between armorMin and armorMax × 10000, then
                // rounded to two decimals. A draw of 3456 gives 0.35, so a titan with 1000 max
                // armor loses 350: from 800 it drops to 450, and the slider shows 0.45.
                uint rndArmor = ObmelorRandomManager.Instance.GetRandomRange((uint)Mathf.RoundToInt(tRollData.armorMin * 10000f), (uint)Mathf.RoundToInt(tRollData.armorMax * 10000f));
                Debug.Log(t.armor);
                Debug.Log(t.stats.armor);
                float rndRounded = (float)rndArmor / 10000f;
                rndRounded = Mathf.Round(rndRounded * 100f) / 100f;
                int armorToRemove = Mathf.RoundToInt(t.stats.armor * rndRounded);

                // The result is clamped between 0 and full armor, so a loss bigger than the
                // current armor leaves exactly 0.
                uint newArmor = (uint)Mathf.Clamp((t.armor - armorToRemove), 0, t.stats.armor);
                but.armorSlider.value = (float)newArmor / (float)t.stats.armor;

                t.armor = newArmor;
                but.myTitanStatsControl.armor = newArmor;

                // newArmor is unsigned, so this is true only at exactly 0, which kills the titan.
                if (newArmor <= 0)
                {
                    but.myTitanStatsControl.ManualDead();
                }

                UnityEngine.Debug.LogFormat("armor {0}", t.armor);

                if (t.armor > 0)
                {
                    allDestroyed = false;
                }
            }

            // Turrets are counted only if at least one titan survived; if all died, destroyed
            // stays 0.
            if (!allDestroyed)
            {
                int turrets = 0;

                foreach (BattleObject a in ObjectCreationManager.ALL_DEFENSES)
                {
                    if (Tools.IsTheIdDefense(a.objectId.myID))
                    {
                        turrets++;
                    }
                }

                UnityEngine.Debug.LogFormat("turrets {0}", turrets);

                if (!allDestroyed)
                {
                    if (!hasCompleted)
                    {
                        // A partial result scales with the draw. With 10 turrets, completed 0.8
                        // (8000) and a draw of 4000, Lerp gives 5, which is floored.
                        destroyed = Mathf.FloorToInt(Mathf.Lerp(0, turrets, (float)rndCompleted / (rollData.completed * 10000f)));
                    }
                    else
                    {
                        destroyed = turrets;
                    }
                    // XP is the ruin level's xp per destroyed turret, multiplied by the count
                    // destroyed.
                    GlobalVariables.Statistics.XP_EARNED = destroyed * GlobalVariables.ruinLevelGenerationData.xp;
                    DropsManager.instance.AddCollectedDrops(destroyed);
                }
            }
        }
        else
        {
            // On a failed win roll every titan is emptied and killed; rndCompleted and destroyed
            // keep 0.
            foreach (UITitanButton but in lButtons)
            {
                if (but.myTitan == null)
                {
                    continue;
                }

                Titan t = but.myTitan.GetComponent<ObjectID>().titanClass;
                but.armorSlider.value = 0;
                t.armor = 0;
                but.myTitanStatsControl.armor = 0;
                but.myTitanStatsControl.ManualDead();
            }
        }

        // The draw is integer-divided by 100 before rounding, so 4567 is reported as 45.
        EndSequenceManager.instance.autoBattleCompleted = Mathf.RoundToInt(rndCompleted / 100);
        EndSequenceManager.instance.autoBattleTurretsDestroyed = destroyed;

        // A win needs both a successful roll and at least one surviving titan; otherwise the lose
        // sequence runs with the game marked finished.
        if (hasWon && !allDestroyed)
        {
            EndSequenceManager.instance.moveAllTitansToDoorEntrance(TutorialManager.instance.active);
            EndSequenceManager.instance.StartEndSequence(true, true);
        }
        else
        {
            GlobalVariables.GAME_FINISHED = true;
            PlayModeUIControl.instance.LoseGameEndSequence(true);
        }

        // Waits briefly after starting the end sequence, then hides the loading panel left up by
        // InitBattle.
        yield return new WaitForSeconds(0.1f);
        UILoadingPanelControl.instance.showHide(false);
    }

    /// <summary>
    /// The back button shows the loading panel and leaves through onCompletedLoadingScreen after
    /// 0.1.
    /// </summary>
    public void PvPBackButtonPressed()
    {
        UILoadingPanelControl.instance.waitBeforeCallback = 0.1f;
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(this.onCompletedLoadingScreen);
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// Time scale and pause are reset before leaving so the next scene doesn't start paused or
    /// slowed.
    /// </summary>
    private void onCompletedLoadingScreen()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        Time.timeScale = 1f;
        GlobalVariables.PAUSE = false;

        if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE) // in case the battle came from alliance
        {
            ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
        }
        else
        {
            ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
        }
    }
}
