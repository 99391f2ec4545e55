/*
 * Runs a singleton tutorial system. It builds step objects from game data tables: one main
 * tutorial, mini tutorials 1 to 5, battle tutorials 1 to 5 and nine context tutorials. It runs
 * them one at a time through the shared _stepId and advances when a step or the see-through button
 * calls GoToNextStep. A blocker overlay with a movable "button through" hole lets only the
 * highlighted control take taps, and LateUpdate keeps that hole over its target. Each flow must
 * build its table (Prepare*) before its first Execute* call. OnLevelWasLoaded resumes flows after
 * scene loads, and the End* methods undo blockers, time scale and active markers.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Scene names compared with SceneManager.GetActiveScene().name in OnLevelWasLoaded,
    /// CheckCheckPoint and EndTutorialBattle; BattleEditorName is also the scene loaded for
    /// tutorial battles.
    /// </summary>
    private const string MainMenuSceneName = "MainMenuScene";
    private const string RadarSceneName = "RadarScene";
    private const string BattleEditorName = "BattleEditor";
    private const string DefenseEditorName = "DefenseEditor";

    /// <summary>
    /// Names of target objects that LateUpdate recognises when placing the see-through button; each
    /// gets its own screen offset, and the back buttons also get a size multiplier.
    /// </summary>
    private const string SelectTitanButton01 = "select_titan_button_01";
    private const string RadarBattleButton = "radar_battle_button";
    private const string SimpleBackButton = "SimpleBackButton";
    private const string BuildingBackButton = "BuildingBackButton";
    private const string SkillsToggle = "SkillsToggle";

    /// <summary>
    /// PlayerPrefs key that holds "1" once the main tutorial is finished; Reset deletes it, and
    /// EndTutorial and GoToLoginThenToMapRadar set it.
    /// </summary>
    public const string _TUTORIAL_KEY_NAME = "tutorialPassed";

    /// <summary>
    /// Zero is the "no mini tutorial" value; activeMiniTutorial is compared against 0 throughout to
    /// decide whether a mini tutorial is running.
    /// </summary>
    public static class MiniTutorialName { public const int NONE = 0; }

    private const int TutorialXPArraySize = 2;

    /// <summary>
    /// True while the main tutorial runs; OnLevelWasLoaded resumes the main tutorial and counts
    /// battle and radar visits only while it is set.
    /// </summary>
    public bool active = false;

    /// <summary>
    /// Id of the running mini tutorial, used as the outer key of _minitutSteps; the table holds ids
    /// 1 to 5, and 0 means none.
    /// </summary>
    public int activeMiniTutorial;

    /// <summary>
    /// Flags that other code reads to block world input and camera dragging; the Start* and End*
    /// methods and the finger check in LateUpdate set and clear them.
    /// </summary>
    public bool block3dActions = false;
    public bool blockCameraDrag = false;

    public List<int[]> blockTiles = new List<int[]>();

    public GameObject panscan;
    public GameObject canvas;
    public GameObject panel3D;
    public GameObject panel2D;
    public GameObject blocker;
    public GameObject blockerAcademy;
    public GameObject finger;
    [HideInInspector]
    public GameObject blockerBattle;
    public GameObject arrowGridPrefab;
    public ArrowControl arrowControl;
    public PilotPopupControl pilotPopupControl;
    public PilotPopupNewsControl pilotPopupNewsControl;
    public PilotPopupControl pilotPopupLowControl;
    public DragFingerControl dragFingerControl;
    /// <summary>
    /// Number of battle-scene and radar-scene loads during the main tutorial, counted in
    /// OnLevelWasLoaded. battleEntered == 1 hooks the intro callback in StartBattleTutorial, and
    /// radarEntered picks which titan and pilot GoStarightToBattle prepares.
    /// </summary>
    public int battleEntered = 0;
    public int radarEntered = 0;
    public MinitutPieceExplanationSlides minitutSlides;
    public AcademyController academyControl;
    /// <summary>
    /// Level and XP pair shown as a level-up reward when a mini tutorial ends. EndTutorialMini
    /// needs at least two entries and clears the array after showing it, so the reward appears
    /// once.
    /// </summary>
    public int[] playerLevelXpAfterTutorials;

    /// <summary>
    /// Step tables built from game data. _steps is the main tutorial keyed by step id; the others
    /// are keyed first by mini tutorial id, battle tutorial id or context kind, then by step id.
    /// Step ids are expected to run upward from 1, because each flow starts at 1 and advances by
    /// adding 1.
    /// </summary>
    private ObmelorDictionary<int, TutorialStep> _steps;
    private ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>> _minitutSteps;
    private ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>> _battleSteps;
    private ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStep>> _contextSteps;

    /// <summary>
    /// Current step id, shared by every flow; each Start*FirstStep resets it to 1, so only one
    /// flow's position is tracked at a time.
    /// </summary>
    private short _stepId;
    /// <summary>
    /// COUNT marks that no context tutorial is running; GoToNextStep tests for it, and
    /// EndTutorialContext sets it back.
    /// </summary>
    private ContextTutorials _activeContextTutorial = ContextTutorials.COUNT;

    /// <summary>
    /// The "Button" child of the blocker: a see-through hole placed over the one control the player
    /// may touch. Start looks it up, and SetTheButtonThrough repeats the lookup if it is still
    /// null.
    /// </summary>
    private RectTransform _buttonThroughRectTranform;
    private Button _buttonThrough;

    /// <summary>
    /// Set by GoToLoginThenToMapRadar and cleared by OnLevelWasLoaded once the battle scene has
    /// loaded.
    /// </summary>
    public static bool AFTER_LOGIN_GO_TO_MAP = false;
    public static ObmelorDictionary<int, int> availablePveMaps = new ObmelorDictionary<int, int>();

    public CheckPointsManager checkPointsManager;

    public GameObject tapToConitune;

    public int activeBattleTutorial;
    /// <summary>
    /// When a step sets keepForNexttouchStep, the next advance does not deactivate that step but
    /// parks it in _keepForNextTouch. The advance after that deactivates it, so its arrow or popup
    /// stays on screen through one extra step.
    /// </summary>
    public bool keepForNexttouchStep;
    private TutorialStep _keepForNextTouch;

    /// <summary>
    /// Drops scene references and cleans up the step tables and the button so this object holds
    /// nothing after it goes away. The static instance is cleared only if it still points at this
    /// object, so a newer instance set in its own Awake is kept.
    /// </summary>
    private void OnDestroy()
    {
        canvas = null;
        panel3D = null;
        panel2D = null;
        blocker = null;
        finger = null;
        blockerBattle = null;
        arrowGridPrefab = null;
        arrowControl = null;
        pilotPopupControl = null;
        pilotPopupNewsControl = null;
        pilotPopupLowControl = null;
        dragFingerControl = null;
        minitutSlides = null;
        academyControl = null;
        _buttonThroughRectTranform = null;

        CleanUpUtils.CleanUp(ref _steps);
        CleanUpUtils.CleanUp(ref _minitutSteps);
        CleanUpUtils.CleanUp(ref _buttonThrough);

        if (instance == this) {
            instance = null;
        }
    }

    public static TutorialManager instance;

    /// <summary>
    /// The most recent TutorialManager to wake becomes the shared instance used by the step classes
    /// and across scenes.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    public short stepId
    {
        get
        {
            return _stepId;
        }
        set
        {
            _stepId = value;
        }
    }

    public Action callbackWhenSceneLoaded;

    public int sessionNumber;

    /// <summary>
    /// Caches the see-through button and bumps a session counter in PlayerPrefs: with no stored key
    /// the count starts from 0, so the first run stores 1 and the next stores 2.
    /// </summary>
    void Start()
    {
        _buttonThroughRectTranform = blocker.transform.Find("Button").GetComponent<RectTransform>();
        _buttonThrough = _buttonThroughRectTranform.GetComponent<Button>();
        sessionNumber = !PlayerPrefs.HasKey("sessionNumber") ? 0 : PlayerPrefs.GetInt("sessionNumber");
        sessionNumber++;
        PlayerPrefs.SetInt("sessionNumber", sessionNumber);
    }

    /// <summary>
    /// Deleting the key makes the main tutorial count as not passed.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey(_TUTORIAL_KEY_NAME);
    }

    /// <summary>
    /// Ends the tutorial by marking it passed, re-initialising the player and handing over to the
    /// main menu controller's battle load. Camera drag is unblocked first, and the map flag is set
    /// for OnLevelWasLoaded to clear.
    /// </summary>
    public void GoToLoginThenToMapRadar()
    {
        TutorialManager.instance.blockCameraDrag = false;
        TutorialManager.AFTER_LOGIN_GO_TO_MAP = true;
        PlayerPrefs.SetString(TutorialManager._TUTORIAL_KEY_NAME, "1");
        PlayerManager.Instance.SetInitPlayer();
        MainMenuController.Instance.LoadBattleFromTutorialEnd();
    }

    /// <summary>
    /// Picks one titan for a tutorial battle from the number of radar visits: a SHOCK titan on the
    /// first visit, a RANGED one on the second, in both cases the first completed titan with an
    /// unmodified body part. The matching pilot is reset to level 1 with 0 XP, loses two skills and
    /// gets the titan. On any other count the titan list stays empty.
    /// </summary>
    public void GoStarightToBattle(RuinInfo ruin)
    {
        List<Titan> titans = new List<Titan>();
        if (TutorialManager.instance.radarEntered == 0) {
            ruin.levelId = 1;
            foreach (KeyValuePair<string, Titan> tit in PlayerManager.Instance.player.completedTitans) {
                if (tit.Value.body.titanPart.partModification == TitanPartModification.NONE
                    && tit.Value.titanClass == TitanClass.SHOCK) {
                    PlayerManager.Instance.player.pilots["richy"].level = 1;
                    PlayerManager.Instance.player.pilots["richy"].xp = 0;
                    PlayerManager.Instance.player.pilots["richy"].skills.Remove("shield");
                    PlayerManager.Instance.player.pilots["richy"].skills.Remove("trumble");
                    PlayerManager.Instance.player.pilots["richy"].titan = tit.Value;
                    // Clamps current armor to the titan's stats maximum, e.g. armor 120 with stats
                    // armor 100 becomes 100; lower values are left alone.
                    if (tit.Value.armor > tit.Value.stats.armor) {
                        tit.Value.armor = tit.Value.stats.armor;
                    }
                    titans.Add(tit.Value);
                    break;
                }
            }
        } else if (TutorialManager.instance.radarEntered == 1) {
            foreach (KeyValuePair<string, Titan> tit in PlayerManager.Instance.player.completedTitans) {
                if (tit.Value.body.titanPart.partModification == TitanPartModification.NONE
                    && tit.Value.titanClass == TitanClass.RANGED) {
                    PlayerManager.Instance.player.pilots["sergio"].level = 1;
                    PlayerManager.Instance.player.pilots["sergio"].xp = 0;
                    PlayerManager.Instance.player.pilots["sergio"].skills.Remove("protection");
                    PlayerManager.Instance.player.pilots["sergio"].skills.Remove("grace_shot");
                    PlayerManager.Instance.player.pilots["sergio"].titan = tit.Value;
                    if (tit.Value.armor > tit.Value.stats.armor) {
                        tit.Value.armor = tit.Value.stats.armor;
                    }
                    titans.Add(tit.Value);
                    break;
                }
            }
        }
        // The battle always uses level data entry 1 of the PVE_MODE table; the ruin argument has
        // its levelId set only in the first branch and is not passed on.
        LevelGeneratorData lvlData = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][1];
        GoToBattleAndPrepare(lvlData, titans);
    }

    /// <summary>
    /// Publishes the level and titans through global variables for the battle scene and reports the
    /// battle start. It then shows the loading panel with goToBattleScene as the panel's callback,
    /// so the scene load is started through the panel.
    /// </summary>
    public void GoToBattleAndPrepare(LevelGeneratorData ruin, List<Titan> titans)
    {
        UIAndCreationControl.CURRENT_LOADED_LEVEL = ruin.levelId.ToString();
        GlobalVariables.ruinLevelGenerationData = ruin;
        GlobalVariables.SELECTED_TITANS = titans.ToArray();
        AnalyticsManager.Instance.BattleStart(-1, titans, ruin.maxTitans);
        UILoadingPanelControl.instance.callback = goToBattleScene;
        UILoadingPanelControl.instance.showHide(true);
    }

    private void goToBattleScene()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        ConnectionManager.Instance.LoadLevelWithIndicator(BattleEditorName);
    }

    /// <summary>
    /// Decides whether a mini tutorial starts for a level. If game data lists one for the level, it
    /// is skipped (id 0) when the level was not just added and the player already has it among
    /// normal PvE maps. Otherwise its id is stored, the step reset to 1 and analytics told. With no
    /// mini tutorial for the level, activeMiniTutorial keeps its previous value, and that value is
    /// returned.
    /// </summary>
    public int TestIfRunMinitutorial(int level, bool wasAddedNow)
    {
        if (GameDataManager.Instance.minitutorialsLevels.ContainsKey(level)) {
            if (!wasAddedNow && PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(level))
                activeMiniTutorial = 0;
            else {
                activeMiniTutorial = GameDataManager.Instance.minitutorialsLevels[level];
                _stepId = 1;
                AnalyticsManager.Instance.StartTutorial_Mini(activeMiniTutorial);
            }
        }
        return activeMiniTutorial;
    }

    /// <summary>
    /// Starts the main tutorial only when TestTutorial allows it, and returns whether it did.
    /// </summary>
    public bool TestIfRunTutorial()
    {
        if (TestTutorial()) {
            StartTutorial();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The tutorial is needed when the server state reports 0 for the start field of the building
    /// keyed extractor_t.
    /// </summary>
    public bool TestTutorial()
    {
        if (ConnectionManager.Instance.objData["state"].AsObject["buildings"].AsObject["extractor_t"].AsObject["start"].AsInt == 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets up the main tutorial: marks it active and names the loaded level. It fills the selected
    /// titans from the ids under titans_to_remove in the tutorial constants, each value used as a
    /// key into the player's titans. It then sets level data entry 1 of normal PvE, builds the main
    /// step table and deletes the stored user data key.
    /// </summary>
    private void StartTutorial()
    {
        AnalyticsManager.Instance.StartTutorial();
        active = true;
        UIAndCreationControl.CURRENT_LOADED_LEVEL = "tutorial_02";
        var initTitans = GameDataManager.Instance.tutorialConsts["titans_to_remove"].AsArray;
        GlobalVariables.SELECTED_TITANS = new Titan[initTitans.Count];
        int i = 0;
        foreach (var jitan in initTitans) {
            GlobalVariables.SELECTED_TITANS[i] = PlayerManager.Instance.player.titans[jitan.Value];
            i++;
        }

        LevelGeneratorData lvlData = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][1];
        GlobalVariables.ruinLevelGenerationData = lvlData;

        PrepareSteps();
        PlayerPrefs.DeleteKey("userData");
    }

    private void StartMiniTutorial()
    {
        PrepareStepsMini();
    }

    /// <summary>
    /// Arms the release check in LateUpdate: click turns true at the first single-touch end after
    /// this call, and checking then stops.
    /// </summary>
    public void StartChekingIfClick()
    {
        click = false;
        _startCheckingClick = true;
    }

    /// <summary>
    /// Builds step objects for mini tutorials 1 to 5 from game data, choosing the class by the
    /// step's name. A name with no case here is skipped, leaving that id out of the table;
    /// GoToNextStepMini ends the tutorial when the next id is absent. The battle and context
    /// builders recognise four more names, and drag_camera appears only here and in the main table.
    /// </summary>
    private void PrepareStepsMini()
    {
        _minitutSteps = new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>>();
        for (int key = 1; key <= 5; key++) {
            var steps = new ObmelorDictionary<int, TutorialStep>();
            foreach (KeyValuePair<int, TutorialStepData> step in GameDataManager.Instance.minitutorialSteps[key]) {

                switch (step.Value.name) {
                    case "character_dialog":
                        steps.Add(step.Key, new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "touch_screen":
                        steps.Add(step.Key, new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "character_cloud":
                        steps.Add(step.Key, new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "attack_tile":
                        steps.Add(step.Key, new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_destroyed":
                        steps.Add(step.Key, new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "automatic_click":
                        steps.Add(step.Key, new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "camera_move":
                        steps.Add(step.Key, new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "drag_camera":
                        steps.Add(step.Key, new TutorialStepDragCamera(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_end":
                        steps.Add(step.Key, new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "show_planet":
                        steps.Add(step.Key, new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_click":
                        steps.Add(step.Key, new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "load_scene":
                        steps.Add(step.Key, new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "drag_assembler_element":
                        steps.Add(step.Key, new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                }
            }
            _minitutSteps.Add(key, steps);
        }
    }

    /// <summary>
    /// Rebuilds the tables for battle tutorials 1 to 5. Each StartBattleTutorial0x method and
    /// StartMainMenuBattleTutorial calls it, so step objects are new every time a battle tutorial
    /// begins or resumes.
    /// </summary>
    public void PrepareStepsBattle()
    {
        _battleSteps = new ObmelorDictionary<int, ObmelorDictionary<int, TutorialStep>>();
        for (int key = 1; key <= 5; key++) {
            var steps = new ObmelorDictionary<int, TutorialStep>();
            foreach (KeyValuePair<int, TutorialStepData> step in GameDataManager.Instance.battletutorialSteps[key]) {

                switch (step.Value.name) {
                    case "character_dialog":
                        steps.Add(step.Key, new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "touch_screen":
                        steps.Add(step.Key, new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "character_cloud":
                        steps.Add(step.Key, new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "attack_tile":
                        steps.Add(step.Key, new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_destroyed":
                        steps.Add(step.Key, new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "automatic_click":
                        steps.Add(step.Key, new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "camera_move":
                        steps.Add(step.Key, new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_end":
                        steps.Add(step.Key, new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "show_planet":
                        steps.Add(step.Key, new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_click":
                        steps.Add(step.Key, new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "load_scene":
                        steps.Add(step.Key, new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "drag_assembler_element":
                        steps.Add(step.Key, new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_for_deploy":
                        steps.Add(step.Key, new TutorialStepWaitTillDeploy(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_for_move":
                        steps.Add(step.Key, new TutorialStepWaitTillMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_destroyed_all":
                        steps.Add(step.Key, new TutorialStepWaitTillDestroyedAll(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "block":
                        steps.Add(step.Key, new TutorialStepBlockTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                }
            }
            _battleSteps.Add(key, steps);
        }
    }

    /// <summary>
    /// Rebuilds the tables for all nine context tutorials, casting keys 0 to 8 to ContextTutorials;
    /// every context Start*Tut method calls it first.
    /// </summary>
    public void PrepareStepsContext()
    {
        _contextSteps = new ObmelorDictionary<ContextTutorials, ObmelorDictionary<int, TutorialStep>>();
        for (int key = 0; key <= 8; key++) {
            var steps = new ObmelorDictionary<int, TutorialStep>();
            foreach (KeyValuePair<int, TutorialStepData> step in GameDataManager.Instance.contextTutorialSteps[(ContextTutorials)key]) {

                switch (step.Value.name) {
                    case "character_dialog":
                        steps.Add(step.Key, new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "touch_screen":
                        steps.Add(step.Key, new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "character_cloud":
                        steps.Add(step.Key, new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "attack_tile":
                        steps.Add(step.Key, new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_destroyed":
                        steps.Add(step.Key, new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "automatic_click":
                        steps.Add(step.Key, new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "camera_move":
                        steps.Add(step.Key, new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_end":
                        steps.Add(step.Key, new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "show_planet":
                        steps.Add(step.Key, new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_click":
                        steps.Add(step.Key, new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "load_scene":
                        steps.Add(step.Key, new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "drag_assembler_element":
                        steps.Add(step.Key, new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_for_deploy":
                        steps.Add(step.Key, new TutorialStepWaitTillDeploy(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_for_move":
                        steps.Add(step.Key, new TutorialStepWaitTillMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "wait_till_destroyed_all":
                        steps.Add(step.Key, new TutorialStepWaitTillDestroyedAll(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                    case "block":
                        steps.Add(step.Key, new TutorialStepBlockTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                        break;
                }
            }
            _contextSteps.Add((ContextTutorials)key, steps);
        }
    }

    /// <summary>
    /// Builds the main tutorial table in game-data order with the same name-to-class mapping as the
    /// mini tutorials; unrecognised names are left out.
    /// </summary>
    private void PrepareSteps()
    {
        _steps = new ObmelorDictionary<int, TutorialStep>();
        foreach (KeyValuePair<int, TutorialStepData> step in GameDataManager.Instance.tutorialSteps) {

            switch (step.Value.name) {
                case "character_dialog":
                    _steps.Add(step.Key, new TutorialStepPilotDialog(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "touch_screen":
                    _steps.Add(step.Key, new TutorialStepTouchScreen(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "character_cloud":
                    _steps.Add(step.Key, new TutorialStepPilotCloud(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "attack_tile":
                    _steps.Add(step.Key, new TutorialStepTouchScreenAttackTile(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "wait_till_destroyed":
                    _steps.Add(step.Key, new TutorialStepWaitTillDestroyed(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "automatic_click":
                    _steps.Add(step.Key, new TutorialStepAutomaticClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "camera_move":
                    _steps.Add(step.Key, new TutorialStepCameraMove(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "drag_camera":
                    _steps.Add(step.Key, new TutorialStepDragCamera(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "wait_till_end":
                    _steps.Add(step.Key, new TutorialStepWaitTillEnd(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "show_planet":
                    _steps.Add(step.Key, new TutorialStepShowPlanet(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "wait_till_click":
                    _steps.Add(step.Key, new TutorialStepWaitTillClick(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "load_scene":
                    _steps.Add(step.Key, new TutorialStepLoadScene(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
                case "drag_assembler_element":
                    _steps.Add(step.Key, new TutorialStepDragAssemblerElement(step.Key, step.Value.name, step.Value.values, step.Value.commandStep));
                    break;
            }
        }
    }

    /// <summary>
    /// Prepares the first tutorial battle: hides the end-battle button, shows the in-battle blocker
    /// and blocks world input and camera dragging. Only on the first battle entry is step 1
    /// deferred until the intro finishes, through IntroControl's callback.
    /// </summary>
    public void StartBattleTutorial()
    {
        var btn = GameObject.Find("ButtonEndBattle");
        if (btn != null)
            btn.SetActive(false);
        blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        blockerBattle.SetActive(true);
        block3dActions = true;
        blockCameraDrag = true;
        blocker.SetActive(true);

        if (battleEntered == 1)
            IntroControl.instance.callWhenFinishedForTutorial = StartBattleTutorialFirstStep;
    }

    /// <summary>
    /// The three numbered battle tutorial starters differ only in id and first-step method. Each
    /// rebuilds the battle tables, hides the end and retreat buttons, and turns every blocker off
    /// so the steps decide what to block.
    /// </summary>
    public void StartBattleTutorial01()
    {
        PrepareStepsBattle();
        activeBattleTutorial = 1;
        var btn = GameObject.Find("ButtonEndBattle");
        if (btn != null)
            btn.SetActive(false);
        UIManager.instance.retreatButton.SetActive(false);
        blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        blockerBattle.SetActive(false);
        block3dActions = false;
        blockCameraDrag = false;
        blocker.SetActive(false);

        StartBattle01TutorialFirstStep();
    }

    public void StartBattleTutorial02()
    {
        PrepareStepsBattle();
        activeBattleTutorial = 2;
        var btn = GameObject.Find("ButtonEndBattle");
        if (btn != null)
            btn.SetActive(false);
        UIManager.instance.retreatButton.SetActive(false);
        blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        blockerBattle.SetActive(false);
        block3dActions = false;
        blockCameraDrag = false;
        blocker.SetActive(false);

        StartBattle02TutorialFirstStep();
    }

    public void StartBattleTutorial03()
    {
        PrepareStepsBattle();
        activeBattleTutorial = 3;
        var btn = GameObject.Find("ButtonEndBattle");
        if (btn != null)
            btn.SetActive(false);
        UIManager.instance.retreatButton.SetActive(false);
        blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        blockerBattle.SetActive(false);
        block3dActions = false;
        blockCameraDrag = false;
        blocker.SetActive(false);

        StartBattle03TutorialFirstStep();
    }

    /// <summary>
    /// Each context tutorial starter rebuilds the context tables and sets the active kind, which
    /// makes GoToNextStep route to the context flow. It then shows the blocker before running step
    /// 1.
    /// </summary>
    public void StartPvpTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.PVP;
        blocker.SetActive(true);

        StartPVPFirstStep();
    }

    public void StartAllianceMMTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.ALLIANCES_MAIN;
        blocker.SetActive(true);

        StartAllianceMMFirstStep();
    }

    public void StartAllianceTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.ALLIANCES;
        blocker.SetActive(true);

        StartAllianceFirstStep();
    }

    public void StartDefenseTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.DEFENSE;
        blocker.SetActive(true);

        StartDefenseFirstStep();
    }

    public void StartCurrencyTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.CURRENCY;
        blocker.SetActive(true);

        StartCurrencyFirstStep();
    }

    public void StartPilotUpgradeTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.PILOT_UPGRADE;
        blocker.SetActive(true);

        StartPilotUpgradeFirstStep();
    }

    public void StartRankupTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.RANKUP;
        blocker.SetActive(true);

        StartRankupFirstStep();
    }

    public void StartSpeedupTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.SPEEDUPS;
        blocker.SetActive(true);

        StartSpeedupFirstStep();
    }

    /// <summary>
    /// Unlike the other context starters, this one runs in battle. It hides the battle buttons and
    /// leaves the blockers off, as the battle tutorials do.
    /// </summary>
    public void StartTitanDeploymentTut()
    {
        PrepareStepsContext();
        activeContextTutorial = ContextTutorials.TITAN_DEPLOYMENT;

        var btn = GameObject.Find("ButtonEndBattle");
        if (btn != null)
            btn.SetActive(false);
        UIManager.instance.retreatButton.SetActive(false);
        blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
        blockerBattle.SetActive(false);
        block3dActions = false;
        blockCameraDrag = false;
        blocker.SetActive(false);

        StartTitanDeploymentFirstStep();
    }

    [HideInInspector]
    public ContextTutorials activeContextTutorial
    {
        get
        {
            return _activeContextTutorial;
        }
        set
        {
            _activeContextTutorial = value;
        }
    }

    /// <summary>
    /// The battle first-step methods give the grid door and the last left slot fixed object names
    /// before step 1 runs; the first tutorial also sets TitansPilotComponent.blockSkill01.
    /// </summary>
    public void StartBattle01TutorialFirstStep()
    {
        TitansPilotComponent.blockSkill01 = true;
        GridControl.instance.doorObject.name = "doors";
        Transform lastSlot = Tools.GetLastLeftSlot();
        lastSlot.gameObject.name = "last_left_slot";
        _stepId = 1;
        ExecuteStepBattle(_battleSteps[activeBattleTutorial][1]);
    }

    public void StartBattle02TutorialFirstStep()
    {
        GridControl.instance.doorObject.name = "doors";
        Transform lastSlot = Tools.GetLastLeftSlot();
        lastSlot.gameObject.name = "last_left_slot";
        _stepId = 1;
        ExecuteStepBattle(_battleSteps[activeBattleTutorial][1]);
    }

    public void StartBattle03TutorialFirstStep()
    {
        GridControl.instance.doorObject.name = "doors";
        Transform lastSlot = Tools.GetLastLeftSlot();
        lastSlot.gameObject.name = "last_left_slot";
        _stepId = 1;
        ExecuteStepBattle(_battleSteps[activeBattleTutorial][1]);
    }

    /// <summary>
    /// Each context first-step method resets the step to 1 and runs entry 1 of its kind.
    /// ExecuteStepContext reads activeContextTutorial, so the kind must already be set.
    /// </summary>
    public void StartPVPFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.PVP][1]);
    }

    public void StartAllianceMMFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.ALLIANCES_MAIN][1]);
    }

    public void StartAllianceFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.ALLIANCES][1]);
    }

    public void StartDefenseFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.DEFENSE][1]);
    }

    public void StartCurrencyFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.CURRENCY][1]);
    }

    public void StartPilotUpgradeFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.PILOT_UPGRADE][1]);
    }

    public void StartRankupFirstStep()
    {
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.RANKUP][1]);
    }

    /// <summary>
    /// Raises the tutorial canvas sorting order to 128 for the speedup steps;
    /// StartMainMenuBattleTutorial uses 100.
    /// </summary>
    public void StartSpeedupFirstStep()
    {
        canvas.GetComponent<Canvas>().sortingOrder = 128;
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.SPEEDUPS][1]);
    }

    public void StartTitanDeploymentFirstStep()
    {
        GridControl.instance.doorObject.name = "doors";
        Transform lastSlot = Tools.GetLastLeftSlot();
        lastSlot.gameObject.name = "last_left_slot";
        _stepId = 1;
        ExecuteStepContext(_contextSteps[ContextTutorials.TITAN_DEPLOYMENT][1]);
    }

    /// <summary>
    /// Restarts a mini tutorial in the main menu: the table is rebuilt, the step reset to 1 and the
    /// blocker shown. activeMiniTutorial must already hold an id from 1 to 5, as set by
    /// TestIfRunMinitutorial.
    /// </summary>
    void StartMainMenuMiniTutorial()
    {
        _stepId = 1;

        StartMiniTutorial();

        blocker.SetActive(true);
        ExecuteStepMini(_minitutSteps[activeMiniTutorial][_stepId]);
    }

    /// <summary>
    /// Resumes a battle tutorial at a given step; OnLevelWasLoaded and CheckCheckPoint use it. E.g.
    /// for battle 1, step 12, the tables are rebuilt, step 11's leftovers are deactivated, then
    /// step 12 runs.
    /// </summary>
    public void StartMainMenuBattleTutorial(int battle, short step)
    {
        canvas.GetComponent<Canvas>().sortingOrder = 100;
        blocker.SetActive(true);
        activeBattleTutorial = battle;
        _stepId = step;

        PrepareStepsBattle();

        //Okay, handle with care, as this is the only way
        //for a cancelleation of skills in level map from
        //forcing user to resume tutorial previous state
        if (_stepId - 1 > 0)
            DeactivateSkillDependecies(_battleSteps[activeBattleTutorial][_stepId - 1]);

        ExecuteStepBattle(_battleSteps[battle][_stepId]);
    }

    /// <summary>
    /// Reuses the current battle table and step, so PrepareStepsBattle must have run and both ids
    /// must already be set.
    /// </summary>
    void StartRadarBattle01Tutorial()
    {
        blocker.SetActive(true);
        ExecuteStepBattle(_battleSteps[activeBattleTutorial][_stepId]);
    }

    /// <summary>
    /// Continues the main tutorial after the main menu loads. A step below 5 jumps to 46; otherwise
    /// the tutorial moves one step on, so 3 becomes 46 and 50 becomes 51.
    /// </summary>
    void StartMainMenuTutorial()
    {
        active = true;
        blocker.SetActive(true);
        if (_stepId < 5) {
            _stepId = 46;
        } else {
            _stepId++;
        }

        ExecuteStep(_steps[_stepId]);
    }

    /// <summary>
    /// Runs step 1 of the main tutorial in the battle scene, naming the door and last left slot and
    /// blocking input first. blockerBattle must already have been found by StartBattleTutorial.
    /// </summary>
    public void StartBattleTutorialFirstStep()
    {
        GridControl.instance.doorObject.name = "doors";
        Transform lastSlot = Tools.GetLastLeftSlot();
        lastSlot.gameObject.name = "last_left_slot";
        blockerBattle.SetActive(true);
        block3dActions = true;
        blockCameraDrag = true;
        _stepId = 1;

        ExecuteStep(_steps[1]);
    }

    /// <summary>
    /// Runs the current main step only when it is marked activatedManually. GoToNextStep leaves
    /// _stepId on such a step when it ends the flow, and this method is how that step gets run
    /// later.
    /// </summary>
    public void ExecutePlanetShow()
    {
        if (_steps[_stepId].activatedManually)
            ExecuteStep(_steps[_stepId]);
    }

    /// <summary>
    /// Mini tutorial 1 opens the piece explanation slides on its second step, alongside the step
    /// itself.
    /// </summary>
    public void ExecuteStepMini(TutorialStep step)
    {
        if (activeMiniTutorial == 1 && _stepId == 2) {
            TutorialManager.instance.minitutSlides.gameObject.SetActive(true);
            TutorialManager.instance.minitutSlides.Init(1);
        }
        AnalyticsManager.Instance.Tutorial_Mini(activeMiniTutorial, _stepId);
        step.Start();
    }

    public void ExecuteStep(TutorialStep step)
    {
        AnalyticsManager.Instance.Tutorial(_stepId);
        step.Start();
    }

    /// <summary>
    /// The analytics flag is true when the step id equals the table's count, which is the last step
    /// when ids run from 1 to N. Every battle step also lets the checkpoint manager register a
    /// checkpoint for this tutorial and step.
    /// </summary>
    public void ExecuteStepBattle(TutorialStep step)
    {
        AnalyticsManager.Instance.BattleTutorial(activeBattleTutorial, _stepId, _battleSteps[activeBattleTutorial].Count == _stepId);
        checkPointsManager.CheckForCheckPointAndRegister(activeBattleTutorial, _stepId);
        step.Start();
    }

    /// <summary>
    /// Restarts from a checkpoint using the next entry in the list, so it does nothing unless index
    /// checkPoint + 1 exists: with 3 checkpoints, 1 proceeds and 2 returns. Checkpoint 0 reloads
    /// the first tutorial battle with titan "1", at normal speed and unpaused. It also sets
    /// runPvEStartCommand so the PvE start command is sent after the load. Any other value resumes
    /// the battle and step stored in the next checkpoint, but only when already in the main menu.
    /// </summary>
    public void CheckCheckPoint(int checkPoint)
    {
        if (checkPointsManager.checkPoints.Count <= checkPoint + 1)
            return;

        if (checkPoint == 0) {
            TutorialManager.instance.panscan.SetActive(false);
            UILoadingPanelControl.SHOW_ON_LOAD = true;
            GlobalVariables.PAUSE = false;
            Time.timeScale = 1f;
            GlobalVariables.SELECTED_TITANS = new[] { PlayerManager.Instance.player.titans["1"] };
            UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";
            LevelGeneratorData lvlData = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][1];
            GlobalVariables.ruinLevelGenerationData = lvlData;

            instance.runPvEStartCommand = true;
            AnalyticsManager.Instance.BattleStart(GlobalVariables.ruinLevelGenerationData.levelId, GlobalVariables.SELECTED_TITANS, GlobalVariables.ruinLevelGenerationData.maxTitans);
            ConnectionManager.Instance.LoadLevelWithIndicator(BattleEditorName);
        }
        else {
            activeBattleTutorial = checkPointsManager.checkPoints[checkPoint + 1].gotoBattle;
            string lvlName = SceneManager.GetActiveScene().name;
            if (lvlName == MainMenuSceneName) {
                StartMainMenuBattleTutorial(activeBattleTutorial, checkPointsManager.checkPoints[checkPoint + 1].gotoStep);
            }
        }
    }

    /// <summary>
    /// Reports the context step with the kind in lower case and whether it is the last step, then
    /// starts it.
    /// </summary>
    public void ExecuteStepContext(TutorialStep step)
    {
        AnalyticsManager.Instance.ContextTutorial(activeContextTutorial.ToString().ToLower(), _stepId, _contextSteps[_activeContextTutorial].Count == _stepId);

        step.Start();
    }

    /// <summary>
    /// Advances the context tutorial. It ignores multi-touch, optionally drops the see-through
    /// button's listeners, and ends the tutorial if the current step is missing. The next step runs
    /// only when it exists and is not manual. Otherwise the tutorial ends; when the next step is
    /// manual, the step id moves onto it with _doNotDeactivateTut set.
    /// </summary>
    public void GoToNextStepContext(bool ommitNextButtonThrough = false)
    {
        if (Input.touchCount > 1)
            return;

        if (ommitNextButtonThrough)
            _buttonThrough.onClick.RemoveAllListeners();

        if (_contextSteps == null)
            return;

        if (!_contextSteps[activeContextTutorial].ContainsKey(_stepId)) {
            EndTutorialContext();
            return;
        }

        if (!_contextSteps[activeContextTutorial][_stepId].activatedManually
            && !keepForNexttouchStep) {
            DeactivateSkillDependecies(_contextSteps[activeContextTutorial][_stepId]);
        }

        // Order matters here: the kept step is released after the current step's deactivation
        // check and before the current step is parked, so at most one step is kept at a time.
        if (_keepForNextTouch != null) {
            DeactivateSkillDependecies(_keepForNextTouch);
            _keepForNextTouch = null;
        }

        if (keepForNexttouchStep) {
            _keepForNextTouch = _contextSteps[activeContextTutorial][_stepId];
        }

        keepForNexttouchStep = false;

        if (_contextSteps[activeContextTutorial].ContainsKey(_stepId + 1)
            && !_contextSteps[activeContextTutorial][_stepId + 1].activatedManually) {
            _stepId++;

            // Slot highlights left by the previous step are destroyed before the next context step
            // starts.
            foreach (var objA in pilotPopupControl.slotHighlights) {
                Destroy(objA);
            }

            ExecuteStepContext(_contextSteps[activeContextTutorial][_stepId]);
        } else {
            if (_contextSteps[activeContextTutorial].ContainsKey(_stepId + 1)
                && _contextSteps[activeContextTutorial][_stepId + 1].activatedManually) {
                _doNotDeactivateTut = true;
                _stepId++;
            }

            EndTutorialContext();
        }
    }

    /// <summary>
    /// Applies the same advance rules as the context flow to the battle tables.
    /// </summary>
    public void GoToNextStepBattle(bool ommitNextButtonThrough = false)
    {
        if (Input.touchCount > 1)
            return;

        if (ommitNextButtonThrough)
            _buttonThrough.onClick.RemoveAllListeners();

        if (_battleSteps == null)
            return;

        if (!_battleSteps[activeBattleTutorial].ContainsKey(_stepId)) {
            EndTutorialBattle();
            return;
        }

        if (!_battleSteps[activeBattleTutorial][_stepId].activatedManually
            && !keepForNexttouchStep) {
            DeactivateSkillDependecies(_battleSteps[activeBattleTutorial][_stepId]);
        }

        if (_keepForNextTouch != null) {
            DeactivateSkillDependecies(_keepForNextTouch);
            _keepForNextTouch = null;
        }

        if (keepForNexttouchStep) {
            _keepForNextTouch = _battleSteps[activeBattleTutorial][_stepId];
        }

        keepForNexttouchStep = false;

        if (_battleSteps[activeBattleTutorial].ContainsKey(_stepId + 1)
            && !_battleSteps[activeBattleTutorial][_stepId + 1].activatedManually) {
            _stepId++;

            // These three steps are not run here: the id is advanced and the flow stops.
            // OnLevelWasLoaded later starts exactly these steps (battle 1 step 12, battle 2 step
            // 10, battle 3 step 7) through StartMainMenuBattleTutorial once the main menu loads.
            if ((activeBattleTutorial == 1 && _stepId == 12) //Exception for first skill tutorial
            || (activeBattleTutorial == 2 && _stepId == 10)  //Exception for second skill tutorial
            || (activeBattleTutorial == 3 && _stepId == 7))  //Exception for third skill tutorial
                return;

            ExecuteStepBattle(_battleSteps[activeBattleTutorial][_stepId]);
        } else {
            // When the next step is manual, _doNotDeactivateTut keeps activeBattleTutorial set
            // through EndTutorialBattle, so OnLevelWasLoaded can resume that tutorial in the main
            // menu.
            if (_battleSteps[activeBattleTutorial].ContainsKey(_stepId + 1)
                && _battleSteps[activeBattleTutorial][_stepId + 1].activatedManually) {
                _doNotDeactivateTut = true;
                _stepId++;
            }

            EndTutorialBattle();
        }
    }

    /// <summary>
    /// Advances the mini tutorial with the same rules and ends it when the current step is missing.
    /// Unless _doNotDeactivateTut is set, EndTutorialMini then resets activeMiniTutorial to 0.
    /// </summary>
    public void GoToNextStepMini(bool ommitNextButtonThrough = false)
    {
        if (Input.touchCount > 1)
            return;

        if (!_minitutSteps[activeMiniTutorial].ContainsKey(_stepId)) {
            EndTutorialMini();
            return;
        }

        if (ommitNextButtonThrough)
            _buttonThrough.onClick.RemoveAllListeners();

        if (_minitutSteps == null)
            return;

        if (!_minitutSteps[activeMiniTutorial][_stepId].activatedManually
            && !keepForNexttouchStep) {
            DeactivateSkillDependecies(_minitutSteps[activeMiniTutorial][_stepId]);
        }

        if (_keepForNextTouch != null) {
            DeactivateSkillDependecies(_keepForNextTouch);
            _keepForNextTouch = null;
        }

        if (keepForNexttouchStep) {
            _keepForNextTouch = _minitutSteps[activeMiniTutorial][_stepId];
        }

        keepForNexttouchStep = false;

        if (_minitutSteps[activeMiniTutorial].ContainsKey(_stepId + 1)
            && !_minitutSteps[activeMiniTutorial][_stepId + 1].activatedManually) {
            _stepId++;
            ExecuteStepMini(_minitutSteps[activeMiniTutorial][_stepId]);
        } else {
            if (_minitutSteps[activeMiniTutorial].ContainsKey(_stepId + 1)
                && _minitutSteps[activeMiniTutorial][_stepId + 1].activatedManually) {
                _doNotDeactivateTut = true;
                _stepId++;
            }
            EndTutorialMini();
        }
    }

    /// <summary>
    /// Overload with no argument, which leaves the see-through button's listeners in place.
    /// </summary>
    public void GoToNextStep()
    {
        GoToNextStep(false);
    }

    /// <summary>
    /// Single entry point for advancing. It forwards to the battle, mini or context flow, in that
    /// priority, according to which is active, and only otherwise advances the main tutorial.
    /// Listener clearing happens here, so the flows are called without the flag. A missing current
    /// main step just returns instead of ending the tutorial.
    /// </summary>
    public void GoToNextStep(bool ommitNextButtonThrough)
    {
        if (Input.touchCount > 1)
            return;

        if (ommitNextButtonThrough)
            _buttonThrough.onClick.RemoveAllListeners();

        if (activeBattleTutorial != 0) {
            GoToNextStepBattle();
            return;
        }

        if (activeMiniTutorial != 0) {
            GoToNextStepMini();
            return;
        }

        if (activeContextTutorial != ContextTutorials.COUNT) {
            GoToNextStepContext();
            return;
        }

        if (_steps == null)
            return;

        if (!_steps.ContainsKey(_stepId))
            return;

        if (!_steps[_stepId].activatedManually
            && !keepForNexttouchStep) {
            DeactivateSkillDependecies(_steps[_stepId]);
        }

        if (_keepForNextTouch != null) {
            DeactivateSkillDependecies(_keepForNextTouch);
            _keepForNextTouch = null;
        }

        if (keepForNexttouchStep) {
            _keepForNextTouch = _steps[_stepId];
        }

        keepForNexttouchStep = false;

        // A manual next step ends the main tutorial without its completion work.
        // _doNotDeactivateTut makes EndTutorial skip analytics, the init-state command and
        // clearing active, and the step id moves onto that manual step for ExecutePlanetShow or a
        // later scene load.
        if (_steps.ContainsKey(_stepId + 1)) {
            if (!_steps[_stepId + 1].activatedManually) {
                _stepId++;
                ExecuteStep(_steps[_stepId]);
            } else {
                _doNotDeactivateTut = true;
                _stepId++;
                EndTutorial();
            }
        } else {
            EndTutorial();
        }
    }

    /// <summary>
    /// Performs the target's action directly, clicking its Button or else switching its Toggle on.
    /// It then advances the mini tutorial if one is running, or the general flow otherwise.
    /// </summary>
    public void SetTheButtonThroughAutomatic(GameObject obj)
    {
        Button btn = obj.GetComponent<Button>();
        Toggle tgl = obj.GetComponent<Toggle>();
        if (btn != null) {
            btn.onClick.Invoke();
        } else {
            tgl.isOn = true;
        }

        if (activeMiniTutorial != 0) {
            GoToNextStepMini();
        } else {
            GoToNextStep();
        }
    }

    /// <summary>
    /// Places the see-through button over a target, routes its click to ButtonThroughClicked for
    /// that target, and records the target for LateUpdate to track. drag and tap_to_continue are
    /// stored in fields that the click handler and LateUpdate read. The blocker is shown only
    /// outside battle tutorials, which keep it off.
    /// </summary>
    public void SetTheButtonThrough(GameObject obj, Vector2 position, Vector3 scale, Vector2 size, bool drag = false, bool tap_to_continue = false)
    {
        _drag = drag;
        this.tap_to_continue = tap_to_continue;

        if (instance.activeBattleTutorial == 0)
            blocker.SetActive(true);

        if (_buttonThroughRectTranform == null) {
            _buttonThroughRectTranform = blocker.transform.Find("Button").GetComponent<RectTransform>();
            _buttonThrough = _buttonThroughRectTranform.GetComponent<Button>();
        }

        if (activeBattleTutorial == 0 || !_battleSteps[activeBattleTutorial][_stepId].justTap)
            _buttonThroughRectTranform.gameObject.SetActive(true);

        _buttonThroughRectTranform.gameObject.SetActive(true);
        _buttonThroughRectTranform.anchoredPosition = position;
        _buttonThroughRectTranform.localScale = scale;
        _buttonThroughRectTranform.sizeDelta = size;

        // Old listeners are removed first, so a tap never runs a handler left over from an earlier
        // step.
        _buttonThrough.onClick.RemoveAllListeners();

        _buttonThrough.onClick.AddListener(delegate()
        {
            ButtonThroughClicked(obj);
        });
        _buttonThroughRectTranform.GetComponent<ButtonThroughControl>().Init(obj, drag);

        // tap_to_continue enlarges the hole 15000 times so a tap anywhere hits it. LateUpdate
        // applies this again every frame, because it resets the scale from the target.
        if (tap_to_continue) {
            _buttonThroughRectTranform.localScale *= 15000;
        }

        _buttonObj = obj;
    }

    public Vector2 GetTheButtonThroughPosition()
    {
        return _buttonThroughRectTranform.anchoredPosition;
    }

    private bool _doNotDeactivateTut = false;
    private bool _drag;
    private bool tap_to_continue;

    /// <summary>
    /// Handles a tap on the see-through button. In a battle tutorial, a justTap step only hides the
    /// hole and does not advance. Otherwise the target is triggered for the player: a Button is
    /// invoked, or else a Toggle is switched on. A child Button is searched for only when the
    /// object has neither. Unless the step is a drag step, the hole is then hidden and the tutorial
    /// advances.
    /// </summary>
    private void ButtonThroughClicked(GameObject obj)
    {
        if (Input.touchCount > 1)
            return;

        if (activeBattleTutorial != 0) {
            if (_battleSteps[activeBattleTutorial][_stepId].justTap) {
                _buttonThroughRectTranform.gameObject.SetActive(false);
                return;
            }
        }

        if (!tap_to_continue) {
            Button btn = obj.GetComponent<Button>();
            Toggle tgl = obj.GetComponent<Toggle>();
            if (btn == null && tgl == null) {
                btn = obj.GetComponentInChildren<Button>();
            }
            if (btn == null) {
                if (tgl != null) {
                    tgl.isOn = true;
                }
            } else {
                if (_drag && activeMiniTutorial == 4)  //If was supposed to drag for build something, do not perform click
                    return;

                // An exception from the target's own handler is logged instead of propagating, so
                // the tutorial still advances; the target button's listeners are then removed.
                try {
                    btn.onClick.Invoke();
                } catch (Exception e) {
                    Debug.LogException(e);
                }

                btn.onClick.RemoveAllListeners();
            }
        } else {
            // For tap-to-continue nothing is clicked; the grid is told to ignore the next tap so
            // it does not act on this one.
            GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        }

        // Drag steps leave the hole visible and do not advance from here.
        if (_drag)
            return;

        _buttonThroughRectTranform.gameObject.SetActive(false);

        if (activeMiniTutorial != 0) {
            GoToNextStepMini();
        } else {
            // Before the main flow advances, the last waiting dialog step is flagged
            // doNotSetCondition.
            if (TutorialStepPilotDialog.lastOneWaitStep != null) {
                TutorialStepPilotDialog.lastOneWaitStep.doNotSetCondition = true;
            }
            GoToNextStep();
        }
    }

    public void StartPlanetShow()
    {
        UIManager.instance.canvasTutorialPlanet.SetActive(true);
    }

    /// <summary>
    /// Shows the finger and starts its drag animation from its current position to half a screen
    /// width to the left; on a 1920-pixel-wide screen that is from x to x - 960.
    /// </summary>
    public void InitFingerDrag()
    {
        finger.SetActive(true);
        RectTransform tr = finger.GetComponent<RectTransform>();
        _initPositionForFinger = tr.anchoredPosition;
        dragFingerControl.Init(_initPositionForFinger, _initPositionForFinger - Vector2.right * Screen.width / 2);

    }

    public bool click = false;
    private bool _startCheckingClick = false;
    private Vector2 _initPositionForFinger;
    public bool runPvEStartCommand = false;

    /// <summary>
    /// Runs after other updates each frame. It catches a single-touch release, finishes the
    /// drag-camera step and keeps the see-through button aligned with its target.
    /// </summary>
    void LateUpdate()
    {
        if (_startCheckingClick && Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                click = true;
                _startCheckingClick = false;
            }
        }

        // The drag step ends once the finger hint is showing and the camera is being dragged near
        // the doors. The hint's tween is cancelled and it is hidden, input is blocked, the camera
        // delta zeroed and the tutorial advanced.
        if (finger.activeSelf && CameraControl.DRAGGING
        && CameraControl.instance.checkIfCameraAroundDoors(true)) {
            LeanTween.cancel(finger);
            finger.SetActive(false);
            blockCameraDrag = true;
            block3dActions = true;
            CameraControl.DELTA_MOVE = 0f;
            GoToNextStep();
        }
        // Tracking the target every frame keeps the hole over it when the target moves. Some
        // targets get fixed offsets, and the back buttons also grow by 1.8: a 100 x 60 back button
        // gives a 180 x 108 hole shifted by (50, -50).
        if (_buttonThroughRectTranform.gameObject.activeInHierarchy && _buttonObj != null) {
            var trans = new Vector2(0f, 0f);
            var mult = 1f;
            if (_buttonObj.name == SelectTitanButton01) {
                trans = new Vector2(-190f, -150f);
            }
            if (_buttonObj.name == SkillsToggle) {
                trans = new Vector2(230f, 60f);
            }
            if (_buttonObj.name == RadarBattleButton) {
                trans = new Vector2(-150f, 160f);
            }
            if (_buttonObj.name == SimpleBackButton || _buttonObj.name == BuildingBackButton) {
                trans = new Vector2(50f, -50f);
                mult = 1.8f;
            }
            if (_buttonObj.name == "xpInitialSlider") {
                trans = new Vector2(0f, 55f);
            }
            if (_buttonObj.name == "panelBonus") {
                trans = new Vector2(250f, 0f);
            }

            //Converting world position on screen to local canvas position.
            _buttonThroughRectTranform.anchoredPosition = (Vector2)Tools.GetScreenPositionFromWorldPosition(_buttonObj.transform.position, 0f) + trans;
            _buttonThroughRectTranform.localScale = _buttonObj.transform.localScale;
            // A target without a RectTransform gets a 300 x 300 hole; a hole that ends up with
            // zero width takes the size of the target's parent.
            _buttonThroughRectTranform.sizeDelta = (_buttonObj.GetComponent<RectTransform>() == null) ? new Vector2(300, 300) : 
                _buttonObj.GetComponent<RectTransform>().sizeDelta;
            _buttonThroughRectTranform.sizeDelta *= mult;
            if (Mathf.Approximately(_buttonThroughRectTranform.sizeDelta.x, 0f))
            {
                _buttonThroughRectTranform.sizeDelta = _buttonObj.transform.parent.GetComponent<RectTransform>().sizeDelta;
            }

            if (tap_to_continue) {
                _buttonThroughRectTranform.localScale *= 15000;
            }
        }
    }

    GameObject _buttonObj;

    /// <summary>
    /// Undoes what a step left behind. Real time resumes if the step paused and the game is not
    /// paused, and the step clears its own dependencies. Popups, arrows, the finger or the planet
    /// canvas are then hidden according to the step kind. Dialog and touch steps keep an arrow that
    /// was set up manually (isManuall).
    /// </summary>
    private void DeactivateSkillDependecies(TutorialStep step)
    {
        if (step.pause && !GlobalVariables.PAUSE) {
            Time.timeScale = 1f;
        }

        step.ClearDependencies();
        Debug.Log(step.name);
        switch (step.name) {
            case "character_dialog":
                pilotPopupControl.gameObject.SetActive(false);
                pilotPopupNewsControl.gameObject.SetActive(false);
                pilotPopupLowControl.gameObject.SetActive(false);
                if (!arrowControl.isManuall)
                    arrowControl.gameObject.SetActive(false);

                break;
            case "touch_screen":
                if (!arrowControl.isManuall)
                    arrowControl.gameObject.SetActive(false);
                break;
            case "character_cloud":
                arrowControl.gameObject.SetActive(false);
                break;
            case "attack_tile":
                arrowControl.gameObject.SetActive(false);
                break;
            case "wait_till_destroyed":
                break;
            case "automatic_click":
                break;
            case "camera_move":
                break;
            case "drag_camera":
                break;
            case "wait_till_end":
                break;
            case "wait_till_destroyed_all":
            case "wait_for_move":
            case "wait_for_deploy":
                pilotPopupControl.gameObject.SetActive(false);
                pilotPopupNewsControl.gameObject.SetActive(false);
                pilotPopupLowControl.gameObject.SetActive(false);
                arrowControl.gameObject.SetActive(false);
                break;
            case "show_planet":
                UIManager.instance.canvasTutorialPlanet.SetActive(false);
                break;
            case "wait_till_click":
                break;
            case "load_scene":
                break;
            case "drag_assembler_element":
                arrowControl.gameObject.SetActive(false);
                finger.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Finishes a context tutorial: sends the end command and records the kind among the player's
    /// context tutorials as its lower-case name, so PILOT_UPGRADE gives "pilot_upgrade". It then
    /// clears the active kind, hides the blockers and arrow, and restores the time scale unless the
    /// game is paused.
    /// </summary>
    void EndTutorialContext()
    {
        CommandManager.Instance.SendTutorialEndCommand(activeContextTutorial.ToString().ToLower());
        PlayerManager.Instance.player.contextTutorials.Add(activeContextTutorial.ToString().ToLower());
        activeContextTutorial = ContextTutorials.COUNT;

        _doNotDeactivateTut = false;

        block3dActions = false;
        blocker.SetActive(false);
        if (blockerBattle != null)
            blockerBattle.SetActive(false);
        arrowControl.gameObject.SetActive(false);

        if (!GlobalVariables.PAUSE)
            Time.timeScale = 1f;
    }

    /// <summary>
    /// Finishes or suspends a battle tutorial; activeBattleTutorial is cleared unless a manual step
    /// is pending. In the main menu scene, the goal button that OnLevelWasLoaded hid comes back,
    /// and player info is shown when inMainMenu is set.
    /// </summary>
    void EndTutorialBattle()
    {
        var lvlName = SceneManager.GetActiveScene().name;
        Debug.Log("End");
        if (!_doNotDeactivateTut) {
            activeBattleTutorial = 0;
        }

        _doNotDeactivateTut = false;

        block3dActions = false;
        if (lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(true);
            MainMenuController.Instance.RefreshBars();
        }
        blocker.SetActive(false);
        if (blockerBattle != null)
            blockerBattle.SetActive(false);
        arrowControl.gameObject.SetActive(false);
        if (!GlobalVariables.PAUSE)
            Time.timeScale = 1f;
        if (lvlName == MainMenuSceneName
            && MainMenuStaticVariables.inMainMenu) {
            MegaManager.Instance.topBar.ShowPlayerInfo(true);
        }
    }

    /// <summary>
    /// Finishes a mini tutorial and stores "1" under "minitut_0" plus its id, e.g. "minitut_03" for
    /// tutorial 3; these are the keys EndTutorial deletes. Tutorial 2 then points an arrow at the
    /// ruin with a card. A pending level-up reward is shown once and cleared.
    /// </summary>
    void EndTutorialMini()
    {
        AnalyticsManager.Instance.EndTutorial_Mini(activeMiniTutorial);
        PlayerPrefs.SetString("minitut_0" + activeMiniTutorial.ToString(), "1");

        if (activeMiniTutorial == 2)
            ShowArrowOnRuinWithCard();

        if (!_doNotDeactivateTut) {
            activeMiniTutorial = 0;
        }

        _doNotDeactivateTut = false;

        block3dActions = false;
        blocker.SetActive(false);
        if (blockerBattle != null)
            blockerBattle.SetActive(false);

        if (!GlobalVariables.PAUSE)
            Time.timeScale = 1f;

        if (playerLevelXpAfterTutorials != null && playerLevelXpAfterTutorials.Length > 1) {
            PopupManager.Instance.ShowLevelUpReward(playerLevelXpAfterTutorials[0], playerLevelXpAfterTutorials[1], null);
            playerLevelXpAfterTutorials = null;
        }
    }

    /// <summary>
    /// Jumps to the end of the main tutorial. With keys 1 to 60, _stepId becomes 60, so step 61 is
    /// absent and EndTutorial does its full completion work.
    /// </summary>
    public void ForceEndTutorial()
    {
        _doNotDeactivateTut = false;
        _stepId = (short)_steps.Count;
        EndTutorial();
    }

    /// <summary>
    /// Ends or suspends the main tutorial. Without _doNotDeactivateTut it reports the end, sends
    /// the init-state command and clears active. Only when no step follows the current one are
    /// camera dragging unblocked, the mini tutorial flags and two defense keys deleted, and the
    /// passed key set. Player data is saved in every case.
    /// </summary>
    void EndTutorial()
    {
        if (!_doNotDeactivateTut) {
            AnalyticsManager.Instance.EndTutorial();
            CommandManager.Instance.SendInitStateCommand();
            active = false;
        }

        _doNotDeactivateTut = false;

        block3dActions = false;
        blocker.SetActive(false);
        if (blockerBattle != null)
            blockerBattle.SetActive(false);

        if (!GlobalVariables.PAUSE)
            Time.timeScale = 1f;
        if (!_steps.ContainsKey(_stepId + 1)) {
            TutorialManager.instance.blockCameraDrag = false;
            PlayerPrefs.DeleteKey("minitut_01");
            PlayerPrefs.DeleteKey("minitut_02");
            PlayerPrefs.DeleteKey("minitut_03");
            PlayerPrefs.DeleteKey("minitut_04");
            PlayerPrefs.DeleteKey("minitut_05");
            PlayerPrefs.DeleteKey("lastLevelShowedDefenses");
            PlayerPrefs.DeleteKey("defenseEditorSave");
            PlayerPrefs.SetString(TutorialManager._TUTORIAL_KEY_NAME, "1");
        }
        PlayerManager.Instance.player.SaveData();
    }

    private Coroutine _delayedCall;

    /// <summary>
    /// Only one delayed call is pending at a time: starting one cancels the previous, so the two
    /// arrow-polling methods below cancel each other's polls.
    /// </summary>
    public void DelayedCall(Action callBack, float delay)
    {
        CancelDelayedCall();
        _delayedCall = StartCoroutine(DelayedCallCourutine(callBack, delay));
    }

    public void CancelDelayedCall()
    {
        if (_delayedCall != null)
            StopCoroutine(_delayedCall);
    }

    /// <summary>
    /// With a time scale of 0, a scaled wait would never end, so the delay is counted in real
    /// seconds instead.
    /// </summary>
    System.Collections.IEnumerator DelayedCallCourutine(Action callBack, float delay)
    {
        if (Time.timeScale > 0f) {
            yield return new WaitForSeconds(delay);
        } else {
            yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
        }

        callBack();
    }

    /// <summary>
    /// Returns the command step number of the current mini tutorial step; a mini tutorial must be
    /// active and its table built.
    /// </summary>
    public int GetCurrentStep()
    {
        return _minitutSteps[activeMiniTutorial][_stepId].commandStep;
    }

    /// <summary>
    /// Polls every 0.1 seconds through DelayedCall until the ruin object exists, then attaches the
    /// arrow to it; ShowArrowOnRuinWithCard works the same way.
    /// </summary>
    public void ShowArrowOnFirstRuin()
    {
        GameObject ruin = GameObject.Find("ruin_01");

        if (ruin == null) {
            DelayedCall(ShowArrowOnFirstRuin, 0.1f);
            return;
        }

        arrowControl.gameObject.SetActive(true);
        arrowControl.InitManuall(ruin, "up", 50f, true);
    }

    public void ShowArrowOnRuinWithCard()
    {
        GameObject ruin = GameObject.Find("ruin_with_card");

        if (ruin == null) {
            DelayedCall(ShowArrowOnRuinWithCard, 0.1f);
            return;
        }

        arrowControl.gameObject.SetActive(true);
        arrowControl.InitManuall(ruin, "up", 50f, true);
    }

    public void InitBattle0()
    {
        Battle0Controller.instance.Init();
    }

    /// <summary>
    /// Resumes tutorials after each scene load. Camera dragging is reset, and a defense context
    /// tutorial blocks input in the defense editor. In the main menu, battle tutorials 1 to 3
    /// continue at the step where GoToNextStepBattle stopped, 4 and 5 at step 1, and a mini
    /// tutorial restarts. While the main tutorial is active, time runs at 0.9, a one-shot callback
    /// fires, and the battle, main menu and radar scenes each get their own handling.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        CameraControl.DRAGGING = false;
        var lvlName = SceneManager.GetActiveScene().name;

        if (lvlName == BattleEditorName && AFTER_LOGIN_GO_TO_MAP) {
            AFTER_LOGIN_GO_TO_MAP = false;
        }
        if (activeContextTutorial == ContextTutorials.DEFENSE && lvlName == DefenseEditorName) {
            blockerBattle = UIManager.instance.canvas.transform.Find("TutBlocker").gameObject;
            blockerBattle.SetActive(true);
            block3dActions = true;
            blocker.SetActive(true);
        }

        if (activeBattleTutorial == 1 && lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(false);
            StartMainMenuBattleTutorial(1, 12);
        }

        if (activeBattleTutorial == 2 && lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(false);
            StartMainMenuBattleTutorial(2, 10);
        }

        if (activeBattleTutorial == 3 && lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(false);
            StartMainMenuBattleTutorial(3, 7);
        }

        if (activeBattleTutorial == 4 && lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(false);
            StartMainMenuBattleTutorial(4, 1);
        }

        if (activeBattleTutorial == 5 && lvlName == MainMenuSceneName) {
            MegaManager.Instance.topBar.goalButton.gameObject.SetActive(false);
            StartMainMenuBattleTutorial(5, 1);
        }

        if (activeMiniTutorial != 0 && lvlName == MainMenuSceneName)
            StartMainMenuMiniTutorial();

        if (lvlName == MainMenuSceneName
            && ConnectionManager.Instance != null
            && ConnectionManager.Instance.loadingPanelForTutorial != null)
            ConnectionManager.Instance.loadingPanelForTutorial.SetActive(false);

        if (active) {
            Time.timeScale = 0.9f;
            if (callbackWhenSceneLoaded != null) {
                callbackWhenSceneLoaded();
                callbackWhenSceneLoaded = null;
            }
            if (lvlName == BattleEditorName) {
                // Battle initialisation waits 0.3 seconds after the load, and battleEntered counts
                // this entry, so the first battle makes it 1 for StartBattleTutorial.
                Invoke("InitBattle0", 0.3f);
                battleEntered++;
            } else if (lvlName == MainMenuSceneName) {
                StartMainMenuTutorial();
            } else if (lvlName == RadarSceneName) {
                radarEntered++;
            }
        } else if (runPvEStartCommand) {
            // Set by CheckCheckPoint for checkpoint 0 and cleared before the coroutine starts, so
            // the command is sent once per checkpoint restart.
            runPvEStartCommand = false;
            StartCoroutine(SendSpecialCommand());
        }
    }

    /// <summary>
    /// Waits 0.1 seconds after the load, then sends a PvE start for level 1 with a clone of the
    /// player's first titan whose uid is set to "1".
    /// </summary>
    IEnumerator SendSpecialCommand()
    {
        yield return new WaitForSeconds(0.1f);
        var tit = PlayerManager.Instance.player.GetFirstTitan().Clone();
        tit.uid = "1";
        List<Titan> lt = new List<Titan>();
        lt.Add(tit);
        CommandManager.Instance.SendPVEStartCommand(1, lt, true);
    }
}
