/*
 * Runs the alliance defense-map editing scene. Awake clears static game and camera state, Start
 * builds the editor from the alliance level's defense data, and Update watches an editing deadline
 * and asks whether to keep editing. Declining leads to ContinueQuit, which either posts the sorted
 * list of repaired defenses or saves the edited scenario. Every result path ends in Quit, which
 * loads the alliance scene. The static allianceInfo is read in Start and INITIAL_EDITING in
 * ContinueQuit, so both must be set before this scene runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class MegaManagerAllianceDefense : MonoBehaviour {

    public static MegaManagerAllianceDefense instance;

    public static JSONClass allianceInfo;
    public static int myRank;

    public static JSONClass titansFromMap;

    public static bool INITIAL_EDITING;

    public bool doNotShowPopup;

    private void OnDestroy()
    {
        // Only clears the static reference if it still points here, so a newer instance is not
        // lost.
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;

        List<int> maxZ = new List<int>();
        maxZ.Add(GridControl.WORLD_HEIGHT);

        // The path search gets a single height limit, the grid's world height.
        AStar.MAX_Z = maxZ;

        Tools.passThroughTiles = new List<Vector3[]>();
        GlobalVariables.LEVEL_WON = 0;
        GlobalVariables.PAUSE = false;
        GlobalVariables.TACTICAL_PAUSE_USED = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;
        GlobalVariables.SPEED_UP_EXTRACTORS = 0f;
        CameraControl.FOCUS_ON_DEPLOYED_TITAN = false;

        InfoBattlePanelManager.INFO_POPUP_ON = false;

        StatsControl.ALL_BARS = new List<GameObject>();

        GlobalVariables.GAME_FINISHED = false;
        GlobalVariables.IN_PLAY_MODE = false;

        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = false;

        CameraControl.DRAGGING = false;
        CameraControl.ZOOMING = false;
        CameraControl.DELTA_MOVE = 0f;

        DragControl.OMMIT_NEXT_TAP = false;
        DragControl.DEFENSE_DRAGING_T = null;

        GlobalVariables.Statistics.reset();

        DefenseEditorManager.SCENARIO_INITIATED = false;


        // Restored to normal speed, since timeScale is global and survives scene loads.
        Time.timeScale = 1.0f;

        doNotShowPopup = false;
    }

    void Start()
    {
        InitDefenseEditor();
        OptimizationManager.instance.Init();
    }


    public void InitDefenseEditor()
    {
        GridControl.instance.InitObjects();
        GridControl.instance.clearLevelDefenseEditor();

        GridControl.instance.InitScenario(null);

        ObmelorDictionary<string, int> turrets = new ObmelorDictionary<string, int>();
        // Per-level limits are looked up by the alliance level read from the static allianceInfo.
        ObmelorDictionary<string, int> originalTurrets = GameDataManager.Instance.allianceData.defenseBuildingData[allianceInfo["alliance"].AsObject["level"].AsInt].turrets;

        // Every defense type except "generator" takes its limit from originalTurrets, so each
        // other key in defensesData must exist there.
        foreach (string key in GameDataManager.Instance.defensesData.Keys)
        {
            if (key == "generator")
                continue;
            turrets.Add(key, originalTurrets[key]);
        }

        int[] slots = GameDataManager.Instance.allianceData.defenseBuildingData[allianceInfo["alliance"].AsObject["level"].AsInt].slots;
        int slot_turrets = GameDataManager.Instance.allianceData.defenseBuildingData[allianceInfo["alliance"].AsObject["level"].AsInt].slot_turrets;

        int maxTitan = GameDataManager.Instance.allianceData.defenseBuildingData[allianceInfo["alliance"].AsObject["level"].AsInt].maxTitans;
        AllianceDefenseEditorManager.instance.Init(turrets, slots, slot_turrets, maxTitan);
        AllianceDefenseEditorManager.instance.CreateScenario();
        Handheld.StopActivityIndicator();

        // The deadline counts from the shared lock start timestamp plus the allowed editing time,
        // not from the moment the editor opened.
        tsEditing = GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.editingTime;
    }

    private int tsEditing = 0;

    public void Decision(bool yes)
    {
        // Yes moves the deadline to the end of the lock's margin time, when the server frees the
        // lock. No shows the loading panel, which then calls ContinueQuit with no wait.
        if (yes)
        {
            tsEditing = GlobalVariables.PvP.TS_START_LOCK + GameDataManager.Instance.allianceData.editingTime + GameDataManager.Instance.allianceData.warsMarginTime;
        }
        else
        {
            UILoadingPanelControl.instance.showHide(true);
            UILoadingPanelControl.instance.callback = ContinueQuit;
            UILoadingPanelControl.instance.waitBeforeCallback = 0f;
        }
    }

    public void ContinueQuit()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        // INITIAL_EDITING false means a repair session, whose only result is the list of repaired
        // defenses.
        if (!INITIAL_EDITING)
            ContinueQuitRepair();
        else
            AllianceDefenseEditorManager.instance.SaveScenario(Saved, NotSaved);
    }

    private void ContinueQuitRepair()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;

        string r = GetResult();

        ObmelorDictionary<string, string> post = Utils.CreateCommonDictionary("-1");
        post.Add("result", r);
        Debug.Log("PVA REPAITR RESOULT: " + r);
        PVPCommunicationManager.Instance.StartCallService("alliance/map", "POST", post, SavedRepair, NotSavedRepair);
    }

    private string GetResult()
    {
        JSONArray arr = new JSONArray();
        // Sorted in place, so the two calls made for one quit (the POST and the end command) build
        // the same list. For example, repaired ids 9, 2, 5 become 2, 5, 9.
        AllianceDefenseEditorManager.instance.defensesRepaired.Sort ();
        foreach (int defID in AllianceDefenseEditorManager.instance.defensesRepaired)
            arr.Add(new JSONData(defID));

        return arr.ToString();
    }

    private void SavedRepair(JSONClass json)
    {
        Debug.Log(json.ToString());
        CommandManager.Instance.SendAlliancePVPWonderRepairEndCommand(GetResult());
        Quit();
    }

    private void NotSavedRepair(string msg)
    {
        Debug.Log(msg);
        // A failed repair post still leaves the scene, without an alert.
        Quit();
    }

    private void Saved(JSONClass json)
    {
        Debug.Log(json.ToString());
        // The titan edit command is only sent after the server accepted the map.
        CommandManager.Instance.SendAllianceWarTitanEditMapCommand(AllianceDefenseEditorManager.instance.GetTitansForCommand());
        Quit();
    }

    public void Quit()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();

        SoundManager.instance.CallBeforeLoadLevel();

        ConnectionManager.Instance.LoadLevelWithIndicator("AllianceScene");
    }

    private void NotSaved(string msg)
    {
        Debug.Log(msg);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_map_not_saved"), LocalizationManager.Instance.GetText("tid_map_not_saved_desc"));
        Quit();
    }

    
    void Update () {

        int ts = Utils.GetTimestamp();
        // tsEditing is zeroed before the popup so it shows once per deadline, and doNotShowPopup
        // suppresses it entirely. The popup's float argument is a fifth of warsMarginTime.
        if (!doNotShowPopup && tsEditing > 0 && tsEditing <= ts)
        {
            tsEditing = 0;
            PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_continue_editing"), LocalizationManager.Instance.GetText("tid_continue_editing_desc"), Decision, ((float)GameDataManager.Instance.allianceData.warsMarginTime) * 0.2f);
        }
	}
}
