/*
 * Resets static game state when the defense editor scene loads, then builds the editor from the
 * player's defense building level. Awake clears the pause, camera, drag, statistics and tap flags,
 * sets the path-finder's height barrier and restores normal time scale. Start builds the grid and
 * the editor; ReLoad rebuilds after an upgrade without reinitialising the grid objects. Both build
 * paths gather every turret's allowance at the current level except "generator", pass slots,
 * turrets per slot and max titans to DefenseEditorManager.Init, and then create the scenario.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public class MegaManagerDefense : MonoBehaviour {

    public static MegaManagerDefense instance;

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;

        // A single barrier at world height, handed to AStar.MAX_Z.
        List<int> staticBarriers = new List<int>();
        staticBarriers.Add(GridControl.WORLD_HEIGHT);

        AStar.MAX_Z = staticBarriers;

        Tools.passThroughTiles = new List<Vector3[]>();

        GlobalVariables.LEVEL_WON = 0;
        GlobalVariables.PAUSE = false;

        GlobalVariables.TACTICAL_PAUSE_USED = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;

        GlobalVariables.SPEED_UP_EXTRACTORS = 0.0f;

        CameraControl.FOCUS_ON_DEPLOYED_TITAN = false;

        InfoBattlePanelManager.INFO_POPUP_ON = false;
        StatsControl.ALL_BARS = new List<GameObject>();

        GlobalVariables.GAME_FINISHED = false;

        GlobalVariables.IN_PLAY_MODE = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
        CameraControl.DRAGGING = false;
        CameraControl.ZOOMING = false;
        CameraControl.DELTA_MOVE = 0.0f;
        DragControl.OMMIT_NEXT_TAP = false;
        DragControl.DEFENSE_DRAGING_T = null;

        GlobalVariables.Statistics.reset();

        // Lets the editor create its scenario again in this scene.
        DefenseEditorManager.SCENARIO_INITIATED = false;

        // Clears any slow-down or stop left in the global time scale.
        Time.timeScale = 1.0f;
    }

    // Use this for initialization
    void Start ()
    {
        // Start runs after every Awake in the scene, so the singletons used here are already set.
        InitDefenseEditor();
        OptimizationManager.instance.Init();
    }
    
    public void ReLoad()
    {
        InitDefenseEditorAfterUpgrade();
    }
    
    /// <summary>
    /// Gathers the same data as InitDefenseEditor, but only clears the grid first and finishes with
    /// CreateScenarioAfterUpgrdae.
    /// </summary>
    public void InitDefenseEditorAfterUpgrade()
    {
        //added to cleanup stuff after upgrade
        UIManager.instance.CheckForBubbleAndCleanUp();

        GridControl.instance.clearLevelDefenseEditor();

        ObmelorDictionary<string, int> defenses = new ObmelorDictionary<string, int>();

        ObmelorDictionary<string, int> turretsData = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].turrets;

        // Every key in defensesData except "generator" must also exist in this level's turret
        // table; "generator" never appears in the panel.
        foreach (string s in GameDataManager.Instance.defensesData.Keys)
        {
            if (s == "generator")
                continue;

            defenses.Add(s, turretsData[s]);
        }

        // The level is looked up again for each value, and all of them read the same defense
        // building entry.
        int[] slots = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].slots;
        int turretsPerSlot = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].slot_turrets;
        int maxTitans = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].maxTitans;

        DefenseEditorManager.instance.Init(defenses, slots, turretsPerSlot, maxTitans);

        DefenseEditorManager.instance.CreateScenarioAfterUpgrdae();
    }
    
    public void InitDefenseEditor()
    {
        //check for static object revaluations
        ObjectCreationManager.instance.CheckStaticObjectsAndSwap();

        GridControl.instance.InitObjects();
        GridControl.instance.clearLevelDefenseEditor();
        GridControl.instance.InitScenario(null);
        
        ObmelorDictionary<string, int> defenses = new ObmelorDictionary<string, int>();

        ObmelorDictionary<string, int> turretsData = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].turrets;

        foreach (string s in GameDataManager.Instance.defensesData.Keys)
        {
            if (s == "generator")
                continue;

            defenses.Add(s, turretsData[s]);
        }

        int[] slots = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].slots;
        int turretsPerSlot = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].slot_turrets;
        int maxTitans = GameDataManager.Instance.defenseBuildingData[PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel].maxTitans;

        DefenseEditorManager.instance.Init(defenses, slots, turretsPerSlot, maxTitans);

        DefenseEditorManager.instance.CreateScenario();

        // Stops the device activity indicator once the editor is built.
        Handheld.StopActivityIndicator();

    }
}
