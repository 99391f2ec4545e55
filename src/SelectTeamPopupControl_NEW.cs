/*
 * Runs a team-selection popup where the player picks at most three titans for a battle, or a
 * single titan to place on a defense grid when deployTitan is set. Init builds one hangar icon per
 * eligible titan, cloning the Grid's first child as a template, and orders them with
 * CompareTitansRadar. It sets each icon's state from the titan's pilot, armor, repair timer,
 * allowed classes and defender status; QuickRefresh applies the same styling to the icons already
 * present without rebuilding them. TitanPressed and ContinueSelectingTitan add a titan to
 * _selectedTitans and fill the next slot, while SelectedTitanPressed removes it and
 * SortSelectedTitans closes the gap. The attack, auto-battle and deploy handlers pass the
 * selection on to global state and commands, and ClosePressed restores what Init changed on the
 * camera and scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class SelectTeamPopupControl_NEW : MonoBehaviour
{
    /// <summary>
    /// When true, Init limits the team to one slot and clears slot 0 on every call, and
    /// ClosePressed only deactivates the popup instead of destroying it, so the same object can be
    /// opened again.
    /// </summary>
    public bool deployTitan;

    public GameObject tankPrefab;
    public GameObject rangedPrefab;
    public GameObject supportPrefab;

    /// <summary>
    /// Its "Viewport/Grid" child holds the hangar icons; the Grid's first child is the template
    /// that Init clones whenever there are more titans than icons.
    /// </summary>
    public RectTransform gridTitansFromHangar;
    /// <summary>
    /// Init stores this object's children, in order, into the three-element _selectedTitansControls
    /// array, so it must have no more than three children.
    /// </summary>
    public RectTransform gridTitansSelected;
        
    /// <summary>
    /// Static so the static comparer CompareTitansRadar can read the allowed classes. Null means
    /// there is no ruin (PvP or defense use), and the class filter is skipped. Init overwrites it
    /// only when it is given a non-null ruin, so an earlier ruin stays in place until OnDestroy
    /// clears it.
    /// </summary>
    public static RuinInfo _sellectedRuinInfo = null;

    /// <summary>
    /// Titans in the order they were picked. After an add, index Count-1 names the slot that gets
    /// filled, so the list and the slots stay in step only while SortSelectedTitans keeps the
    /// occupied slots packed at the front.
    /// </summary>
    List<Titan> _selectedTitans;
    /// <summary>
    /// Always three slot components, taken from gridTitansSelected; slots past _maxTitans are
    /// hidden but still present.
    /// </summary>
    SelectedTitanIcon_NEW[] _selectedTitansControls;

    ScrollRect _myScrollRect;
    float _maxScrollRect = 0f;

    public GameObject attackButton;
    public AutoBattlePointsButton autoBattleButton;
    public Text autoBattlePointsText;
    public AutBattlePointsRefillButton refillButton;
    public GameObject autoBattleDisabledButton;
    public Text refillTimeText;
    public Text refillCreditsText;

    /// <summary>
    /// Team size limit: the ruin's maxTitans, or the PvP argument when there is no ruin. It is
    /// capped at 3 and forced to 1 in deploy mode.
    /// </summary>
    int _maxTitans;

    public GameObject difficultyMeter;
    public Text lblDifficulty;
    public Image difficultyArrow;

    /// <summary>
    /// Assigned in Awake; OnDestroy clears it only if it still points at this object, so a newer
    /// popup that replaced it keeps its reference.
    /// </summary>
    public static SelectTeamPopupControl_NEW instance;

    public bool initiated;
    /// <summary>
    /// Objects handed to Init that ClosePressed sets active again.
    /// </summary>
    GameObject[] toTurnOn;
    /// <summary>
    /// Invoked by ClosePressed before the popup is destroyed or hidden; replaced on every Init
    /// call.
    /// </summary>
    Action _toCallOnClose;
    float alphaDisabled = 0.5f;

    /// <summary>
    /// Drops serialized references and the static ruin so a destroyed popup keeps no scene objects
    /// alive; the slot array is passed by reference to CleanUpUtils.CleanUp.
    /// </summary>
    void OnDestroy() 
    {
        tankPrefab = null;
        rangedPrefab = null;
        supportPrefab = null;
        gridTitansFromHangar = null;
        gridTitansSelected = null;
        _sellectedRuinInfo = null;
        _myScrollRect = null;
        attackButton = null;
        autoBattleButton = null;
        autoBattlePointsText = null;
        refillButton = null;
        autoBattleDisabledButton = null;
        refillTimeText = null;
        refillCreditsText = null;
        difficultyArrow = null;
        lblDifficulty = null;
        difficultyArrow = null;
        CleanUpUtils.CleanUp(ref _selectedTitansControls);

        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;
    }

	/// <summary>
	/// Comparison for List.Sort. A titan counts as available when it has a pilot, its class is
	/// allowed by the selected ruin (or no restriction exists), and endRepairTs is exactly -1.
	/// Available titans sort before unavailable ones. Within each group, higher withPilotPower
	/// comes first. Example: both available, A at 500 and B at 800: -(500.CompareTo(800)) = 1, so B
	/// is placed before A.
	/// </summary>
	public static int CompareTitansRadar(Titan a, Titan b) 
	{
        HangarBuilding hangar = (HangarBuilding) PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);
        bool availableA = a.pilot != null && (_sellectedRuinInfo == null || _sellectedRuinInfo.levelData.allowedClasses == null || _sellectedRuinInfo.levelData.allowedClasses.Contains(a.titanClass)) && a.endRepairTs == -1;
        bool availableB = b.pilot != null && (_sellectedRuinInfo == null || _sellectedRuinInfo.levelData.allowedClasses == null || _sellectedRuinInfo.levelData.allowedClasses.Contains(b.titanClass)) && b.endRepairTs == -1;
        if (availableA && !availableB)
            return -1;
        else if (!availableA && availableB)
            return 1;
        // Negating CompareTo turns the usual ascending order into descending power.
        return -a.withPilotPower.CompareTo(b.withPilotPower);
	}

    Color _ambient;
    /// <summary>
    /// Saves the ambient colour in _ambient and sets a flat mid grey. It then turns off every light
    /// that is active and enabled, except objects named "OnlyTitansLight", and keeps the turned-off
    /// lights in _activeLights.
    /// </summary>
    void ManageSceneLights()
    {
        _ambient = RenderSettings.ambientLight;
        RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f);
        
        var sceneLights = GameObject.FindObjectsOfType<Light>();
        _activeLights = new List<Light>();

        foreach (var light in sceneLights)
        {
            if (light.gameObject.name == "OnlyTitansLight") continue;

            if (light.isActiveAndEnabled)
            {
                _activeLights.Add(light);
            }
        }

        // The lights are collected first and disabled in a second loop, so _activeLights holds
        // exactly the lights that were on before this call.
        foreach(var light in _activeLights)
        {
            light.enabled = false;
        }

    }

    Camera _cam;
    bool _ortho;
    float _orthoSize;
    /// <summary>
    /// Switches the parent Canvas's world camera to orthographic with size 3. The previous
    /// projection mode and size go into _ortho and _orthoSize, which ClosePressed writes back. The
    /// parent must have a Canvas with a worldCamera assigned.
    /// </summary>
    void ManageCamera()
    {
        _cam = transform.parent.GetComponent<Canvas>().worldCamera;
        _ortho = _cam.orthographic;
        _cam.orthographic = true;
        _orthoSize = _cam.orthographicSize;
        _cam.orthographicSize = 3;
    }

    /// <summary>
    /// Runs Init again with the stored ruin, objects and team limit and refresh set to true. That
    /// keeps the current selection (except in deploy mode) and skips creating titan models again.
    /// No close callback is passed, so _toCallOnClose becomes null.
    /// </summary>
    public void Refresh()
    {
        Init(_sellectedRuinInfo, toTurnOn, refresh: true, _maxTitans);
    }

    /// <summary>
    /// Restyles every icon already under Grid in place, using the same state rules as Init: no
    /// pilot, destroyed and repairing, destroyed and waiting for repair, class not allowed,
    /// damaged, or full armor. It also copies current armor into the matching selected slot and
    /// refreshes the defender label. It does not re-sort the icons or add new ones.
    /// </summary>
    public void QuickRefresh()
    {
        HangarBuilding hangar = (HangarBuilding) PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);
        int i = 0;

        foreach (Transform t in gridTitansFromHangar.transform.Find("Viewport").Find("Grid"))
        {
            Transform currentRadarIcon = t;
            currentRadarIcon.gameObject.SetActive(true);
            TitanSelectTeamPopupControl_NEW titanIconScript = currentRadarIcon.GetComponent<TitanSelectTeamPopupControl_NEW>();

            if (titanIconScript.MyTitan.pilot == null)
            {
                titanIconScript.button.interactable = false;
                titanIconScript.pilotIcon.gameObject.SetActive(false);
                titanIconScript.pilotFrame.gameObject.SetActive(false);
                titanIconScript.textDestroyedObj.SetActive(true);
                titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
            }
            else
            {
                titanIconScript.pilotIcon.gameObject.SetActive(true);
                titanIconScript.pilotFrame.gameObject.SetActive(true);
                PilotData p = GameDataManager.Instance.pilots[titanIconScript.MyTitan.pilot.name];
                titanIconScript.pilotFrame.color = p.GetPilotLevelColor();
                titanIconScript.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titanIconScript.MyTitan.pilot.name, cached: true);
            }

            titanIconScript.powerText.text = titanIconScript.MyTitan.withPilotPower.ToString();

            titanIconScript.armorBarSlider.minValue = 0;
            titanIconScript.armorBarSlider.maxValue = titanIconScript.MyTitan.stats.armor;
            titanIconScript.armorBarSlider.value = (int)titanIconScript.MyTitan.armor;
            titanIconScript.armorBarSlider.gameObject.SetActive(true);
            titanIconScript.repairTimeBarSlider.gameObject.SetActive(false);

            if (titanIconScript.resourcesButton != null)
            {
                titanIconScript.resourcesButton.gameObject.SetActive(false);
            }
            if (titanIconScript.speedupButton != null)
            {
                titanIconScript.speedupButton.gameObject.SetActive(false);
            }

            // SetAssembleState runs first; after that, the titan's collected flag decides whether
            // a usable titan's button can be pressed.
            titanIconScript.SetAssembleState();
            bool availableToPlay = titanIconScript.MyTitan.collected;
            if (titanIconScript.MyTitan.pilot == null)
            {
                titanIconScript.SetEnabledOrDisabled(false);
                titanIconScript.button.interactable = false;
                titanIconScript.pilotIcon.gameObject.SetActive(false);
                titanIconScript.textDestroyedObj.SetActive(true);
                titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
            }
            else
            {
                titanIconScript.pilotIcon.gameObject.SetActive(true);
                titanIconScript.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titanIconScript.MyTitan.pilot.name, cached: true);

                // Zero or negative armor: endRepairTs above 0 means a repair timer is running, so
                // the repair bar and the speed-up button are shown. Otherwise repairCost[0] and
                // repairCost[1] go on the resources button. In both cases the icon is disabled.
                if (titanIconScript.MyTitan.armor <= 0)
                {
                    if (titanIconScript.MyTitan.endRepairTs > 0)
                    {
                        titanIconScript.armorBarSlider.gameObject.SetActive(false);
                        titanIconScript.repairTimeBarSlider.gameObject.SetActive(true);
                        titanIconScript.resourcesButton.gameObject.SetActive(false);
                        titanIconScript.speedupButton.gameObject.SetActive(true);
                        titanIconScript.textDestroyedObj.SetActive(true);
                        titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_repairing");
                    }
                    else
                    {
                        int[] cost = titanIconScript.MyTitan.repairCost;
                        titanIconScript.resourcesButton.SetValues(cost[0], cost[1]);
                        titanIconScript.resourcesButton.gameObject.SetActive(true);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                        titanIconScript.textDestroyedObj.SetActive(true);
                        titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_destroyed");
                    }
                    titanIconScript.button.interactable = false;
                    titanIconScript.textDestroyedObj.SetActive(true);
                    titanIconScript.SetEnabledOrDisabled(false);
                }
                else if (_sellectedRuinInfo != null && _sellectedRuinInfo.levelData.allowedClasses != null && !_sellectedRuinInfo.levelData.allowedClasses.Contains(titanIconScript.MyTitan.titanClass))
                {
                    titanIconScript.SetEnabledOrDisabled(false);
                    titanIconScript.button.interactable = false;
                    titanIconScript.textDestroyedObj.SetActive(true);
                    titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_class_not_allowed");
                    titanIconScript.locker.SetActive(true);
                    titanIconScript.resourcesButton.gameObject.SetActive(false);
                    titanIconScript.speedupButton.gameObject.SetActive(false);
                    titanIconScript.powerText.gameObject.SetActive(false);
                }
                else
                {
                    // Damaged but alive: the titan can still be picked if it is collected, and the
                    // repair cost button is shown next to it.
                    if (titanIconScript.MyTitan.armor < titanIconScript.MyTitan.stats.armor)
                    {
                        titanIconScript.SetEnabledOrDisabled(true);
                        titanIconScript.button.interactable = availableToPlay;
                        

                        int[] cost = titanIconScript.MyTitan.repairCost;
                        titanIconScript.textDestroyedObj.SetActive(false);
                        titanIconScript.resourcesButton.SetValues(cost[0], cost[1]);
                        titanIconScript.resourcesButton.gameObject.SetActive(true);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        titanIconScript.SetEnabledOrDisabled(true);
                        titanIconScript.button.interactable = availableToPlay;
                        titanIconScript.textDestroyedObj.SetActive(false);
                        titanIconScript.resourcesButton.gameObject.SetActive(false);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                    }
                }

                // Finds the selected slot holding this titan, matching by reference, and updates
                // its armor bar to the same values.
                foreach (SelectedTitanIcon_NEW s in _selectedTitansControls)
                {
                    if (s == null)
                        continue;
                    if (s._myCorrespondingTitanSelectIcon == null)
                        continue;
                    if (s._myCorrespondingTitanSelectIcon.MyTitan == titanIconScript.MyTitan)
                    {
                        s.armorProgressBar.minValue = 0;
                        s.armorProgressBar.maxValue = titanIconScript.MyTitan.stats.armor;
                        s.armorProgressBar.value = titanIconScript.MyTitan.armor;
                    }
                }
            }


            // In the defense editor, the defender label comes from DefenseEditorManager's
            // defendingTitans list; anywhere else it comes from the titan's own defender flag.
            // Unlike Init, this method leaves button interactability as it is.
            if (GridControl.instance != null && GridControl.instance.isDefenseEditor)
            {
                bool isDefender = false;
                foreach (var def in DefenseEditorManager.instance.defendingTitans)
                {
                    if (def == titanIconScript.MyTitan)
                    {
                        isDefender = true;
                        break;
                    }
                }
                if (titanIconScript.textDefenderObj != null)
                    titanIconScript.textDefenderObj.SetActive(isDefender);

            }
            else
            {
                if (titanIconScript.MyTitan.defender)
                {
                    if (titanIconScript.textDefenderObj != null)
                        titanIconScript.textDefenderObj.SetActive(true);
                }
                else
                {
                    if (titanIconScript.textDefenderObj != null)
                        titanIconScript.textDefenderObj.SetActive(false);
                }
            }


            i++;
        }

        // A SingleMapController means the single-player map context, where the difficulty meter is
        // shown.
        if (SingleMapController.instance != null)
            SetDifficulty();
    }

    /// <summary>
    /// Builds or rebuilds the popup. Pass a null ruin for PvP or defense use; pvpMaxTitans counts
    /// only in that case. With refresh false the selection and its slots are reset and titan models
    /// are created; with refresh true the current picks are kept unless deployTitan is set. In
    /// order, it stores the ruin, adjusts the camera, sets the limit, sets up the buttons and
    /// slots, fills the icons, and finally resets the slots and the attack button.
    /// </summary>
    public void Init(RuinInfo sellectedRuinInfo, GameObject[] aToTurnOn, bool refresh = false, int pvpMaxTitans = -1, Action toCallOnClose = null)
    {
        // A null argument keeps the previously stored static ruin, which Refresh depends on.
        if (sellectedRuinInfo != null)
        {
            _sellectedRuinInfo = sellectedRuinInfo;
        }
        // While a battle tutorial is active, the attack button gets a separate object name.
        if (TutorialManager.instance.activeBattleTutorial != BattleTutorialType.NONE)
        {
            attackButton.name = "btnAttackForTutorial";
        }

        _toCallOnClose = toCallOnClose;

        toTurnOn = aToTurnOn;

        ManageCamera();
        // On a first PvP open, camera control is switched off and the main camera is moved 10000
        // units up. Its local position is saved in _initCamPosition so ClosePressed can put it
        // back.
        if (!refresh && MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP)
        {
            CameraControl.instance.enabled = false;

            _initCamPosition = Camera.main.transform.localPosition;
            Camera.main.transform.localPosition += Vector3.up * 10000f;
        }

        initiated = true;

        // Example: a ruin with maxTitans 5 gives 3 after the cap; in deploy mode it is 1 whatever
        // the source.
        if (sellectedRuinInfo == null)
            _maxTitans = pvpMaxTitans;
        else
            _maxTitans = sellectedRuinInfo.maxTitans;

        if (_maxTitans > 3)
            _maxTitans = 3;

        if (deployTitan)
            _maxTitans = 1;
                    
        // Attack stays disabled until a titan is picked. At the end of Init it is re-enabled only
        // when there is a ruin and the selection is not empty.
        attackButton.GetComponent<Button>().interactable = false;
        // The auto-battle and difficulty panels are hidden in PvP and outside the single-player
        // map; in all other cases the meter is computed right away.
        if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP)
        {
            autoBattleButton.transform.parent.gameObject.SetActive(false);
            difficultyMeter.transform.parent.gameObject.SetActive(false);
        }
        else if (SingleMapController.instance == null)
        {
            autoBattleButton.transform.parent.gameObject.SetActive(false);
            difficultyMeter.transform.parent.gameObject.SetActive(false);
        }
        else if (SingleMapController.instance != null)
        {
            SetDifficulty();
        }

        _myScrollRect = gridTitansFromHangar.GetComponent<ScrollRect>();

        // A fresh open, and every call in deploy mode, starts with an empty selection.
        if (!refresh || deployTitan)
        {
            _selectedTitans = new List<Titan>();

            if (SingleMapController.instance != null)
            {
                // The list was just emptied, so the auto-battle button always starts out
                // non-interactable here.
                autoBattleButton.btn.interactable = _selectedTitans.Count > 0;
                autoBattleDisabledButton.SetActive(!autoBattleButton.btn.interactable && !refillButton.gameObject.activeSelf);

                AutoBattleControl.instance.ManageSelectTeamButtons(autoBattleButton, autoBattlePointsText, refillButton, refillCreditsText, refillTimeText, _selectedTitans, sellectedRuinInfo);
            }

            _selectedTitansControls = new SelectedTitanIcon_NEW[3];

            int slotIndex = 0;
            foreach (Transform t in gridTitansSelected)
            {
                _selectedTitansControls[slotIndex] = t.GetComponent<SelectedTitanIcon_NEW>();
                slotIndex++;
            }

            // Hides the slots beyond the limit. Example: _maxTitans 2 hides slot index 2 only.
            for (int j = _maxTitans; j < _selectedTitansControls.Length; j++)
            {
                _selectedTitansControls[j].gameObject.SetActive(false);
            }
            

            if (deployTitan)
            {
                _selectedTitansControls[0].CleanTitan();
            }
        }

        // A titan is listed if it has a pilot, or if it has all its pieces and a free pilot of its
        // class exists.
        List<Titan> sortedTitans = new List<Titan>();

        HangarBuilding hangar = (HangarBuilding) PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);
        foreach(var t in PlayerManager.Instance.player.titans.Values)
        {
            if (t.pilot != null || (t.HasAllPieces() && PlayerManager.Instance.player.CheckFreePilot(t.titanClass)))
                sortedTitans.Add(t);
        }
        sortedTitans.Sort(CompareTitansRadar);

        // With no eligible titans, the template icon is hidden so the grid shows nothing.
        if (sortedTitans.Count == 0)
            gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).gameObject.SetActive(false);

        int i = 0;
        foreach (Titan titan in sortedTitans)
        {
            // Icon 0 is always the existing template. Once i passes the last child index, the
            // template is cloned, parented to Grid and reset, and child i is then used. Example:
            // the Grid has 2 children and there are 3 titans. Indices 0 and 1 reuse existing
            // children, while i=2 is greater than 1, so a clone is added and becomes child 2.
            Transform currentRadarIcon = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0);
            if (i > 0 && i > gridTitansFromHangar.transform.Find("Viewport").Find("Grid").childCount - 1)
            {
                currentRadarIcon = ObjectsInstantiator.LoadObject(gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).gameObject, Vector3.zero, Quaternion.identity).transform;
                currentRadarIcon.transform.SetParent(gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).parent);
                currentRadarIcon.transform.localScale = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).localScale;
                currentRadarIcon.transform.rotation = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(0).rotation;
                currentRadarIcon.transform.localPosition = Vector3.zero;
            }
            currentRadarIcon = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(i);
            currentRadarIcon.gameObject.SetActive(true);
            TitanSelectTeamPopupControl_NEW titanIconScript = currentRadarIcon.GetComponent<TitanSelectTeamPopupControl_NEW>();
            // The icon gets the ruin's allowed classes, or null when no ruin was passed.
            titanIconScript.Init(titan, sellectedRuinInfo == null? null : sellectedRuinInfo.levelData.allowedClasses, true, true);
            titanIconScript.locker.SetActive(false);
            titanIconScript.powerText.gameObject.SetActive(true);

            titanIconScript.SetAssembleState();
            bool availableToPlay = titanIconScript.MyTitan.collected;

            // Grayscale is turned off for every icon and turned back on only for titans without a
            // pilot.
            titanIconScript.useGrayScale = false;
            if (titan.pilot == null)
            {
                titanIconScript.button.interactable = false;
                titanIconScript.pilotIcon.gameObject.SetActive(false);
                titanIconScript.pilotFrame.gameObject.SetActive(false);
                titanIconScript.textDestroyedObj.SetActive(true);
                titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
                titanIconScript.useGrayScale = true;
                titanIconScript.powerText.gameObject.SetActive(false);
            }
            else
            {
                titanIconScript.pilotIcon.gameObject.SetActive(true);
                titanIconScript.pilotFrame.gameObject.SetActive(true);
                PilotData p = GameDataManager.Instance.pilots[titan.pilot.name];
                titanIconScript.pilotFrame.color = p.GetPilotLevelColor();
                titanIconScript.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name, cached: true);
            }

            titanIconScript.powerText.text = titan.withPilotPower.ToString();

            titanIconScript.armorBarSlider.minValue = 0;
            titanIconScript.armorBarSlider.maxValue = titan.stats.armor;
            titanIconScript.armorBarSlider.value = (int)titan.armor;
            titanIconScript.armorBarSlider.gameObject.SetActive(true);
            titanIconScript.repairTimeBarSlider.gameObject.SetActive(false);

            if (titanIconScript.resourcesButton != null)
            {
                titanIconScript.resourcesButton.gameObject.SetActive(false);
            }
            if (titanIconScript.speedupButton != null)
            {                
                titanIconScript.speedupButton.gameObject.SetActive(false);
            }

            // Same rules as QuickRefresh, except that destroyed titans here also have their power
            // text hidden.
            if (titan.pilot == null)
            {
                titanIconScript.SetEnabledOrDisabled(false);
                titanIconScript.button.interactable = false;
                titanIconScript.pilotIcon.gameObject.SetActive(false);
                titanIconScript.textDestroyedObj.SetActive(true);
                titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_no_pilot");
                titanIconScript.useGrayScale = true;
                titanIconScript.powerText.gameObject.SetActive(false);
            }
            else
            {
                titanIconScript.pilotIcon.gameObject.SetActive(true);
                titanIconScript.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name, cached: true);

                if (titan.armor <= 0)
                {
                    if (titan.endRepairTs > 0)
                    {
                        titanIconScript.armorBarSlider.gameObject.SetActive(false);
                        titanIconScript.repairTimeBarSlider.gameObject.SetActive(true);
                        titanIconScript.resourcesButton.gameObject.SetActive(false);
                        titanIconScript.speedupButton.gameObject.SetActive(true);
                        titanIconScript.textDestroyedObj.SetActive(true);
                        titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_repairing");
                    }
                    else
                    {
                        int[] cost = titan.repairCost;
                        titanIconScript.resourcesButton.SetValues(cost[0], cost[1]);
                        titanIconScript.resourcesButton.gameObject.SetActive(true);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                        titanIconScript.textDestroyedObj.SetActive(true);
                        titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_destroyed");
                    }
                    titanIconScript.button.interactable = false;
                    titanIconScript.textDestroyedObj.SetActive(true);
                    titanIconScript.SetEnabledOrDisabled(false);
                    titanIconScript.powerText.gameObject.SetActive(false);
                }
                else if (sellectedRuinInfo != null && sellectedRuinInfo.levelData.allowedClasses != null && !sellectedRuinInfo.levelData.allowedClasses.Contains(titan.titanClass))
                {
                    titanIconScript.SetEnabledOrDisabled(false);
                    titanIconScript.button.interactable = false;
                    titanIconScript.textDestroyedObj.SetActive(true);
                    titanIconScript.textDestroyedObj.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_titan_class_not_allowed");
                    titanIconScript.locker.SetActive(true);
                    titanIconScript.resourcesButton.gameObject.SetActive(false);
                    titanIconScript.speedupButton.gameObject.SetActive(false);
                    titanIconScript.powerText.gameObject.SetActive(false);
                }
                else
                {
                    if (titan.armor < titan.stats.armor)
                    {
                        titanIconScript.SetEnabledOrDisabled(true);
                        titanIconScript.button.interactable = availableToPlay;
                        int[] cost = titan.repairCost;
                        titanIconScript.textDestroyedObj.SetActive(false);
                        titanIconScript.resourcesButton.gameObject.SetActive(true);
                        titanIconScript.resourcesButton.SetValues(cost[0], cost[1]);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        titanIconScript.SetEnabledOrDisabled(true);
                        titanIconScript.button.interactable = availableToPlay;
                        titanIconScript.textDestroyedObj.SetActive(false);
                        titanIconScript.resourcesButton.gameObject.SetActive(false);
                        titanIconScript.speedupButton.gameObject.SetActive(false);
                    }
                }
            }

            // In the defense editor a titan already defending cannot be picked. The assignment
            // below replaces the interactability set by the armor and class checks above;
            // TitanPressed still rejects titans with no armor.
            if (GridControl.instance != null && GridControl.instance.isDefenseEditor)
            {
                bool isDefender = false;
                foreach (var def in DefenseEditorManager.instance.defendingTitans)
                {
                    if (def == titan)
                    {
                        Debug.Log(titan.titanClass + " | " + def.titanClass + " | " + DefenseEditorManager.instance.defendingTitans.Count);
                        isDefender = true;
                        break;
                    }
                }
                if (titanIconScript.textDefenderObj != null)
                    titanIconScript.textDefenderObj.SetActive(isDefender);

                titanIconScript.button.interactable = !isDefender;

                Debug.Log(isDefender);

            }
            else
            {
                if (titan.defender)
                {
                    if (titanIconScript.textDefenderObj != null)
                        titanIconScript.textDefenderObj.SetActive(true);

                    if (GridControl.instance != null && GridControl.instance.isDefenseEditor)
                    {
                        titanIconScript.button.interactable = false;
                    }
                }
                else
                {
                    if (titanIconScript.textDefenderObj != null)
                        titanIconScript.textDefenderObj.SetActive(false);

                    if (GridControl.instance != null && GridControl.instance.isDefenseEditor)
                    {
                        titanIconScript.button.interactable = availableToPlay;
                    }
                }
            }
            

            i++;
        }

               

        // Only on a first open does each icon create its titan model. This relies on child j
        // holding sortedTitans[j], as the loop above arranged.
        if (!refresh) 
        {
            int j = 0;
            foreach (Titan titan in sortedTitans)
            {
                Transform t = gridTitansFromHangar.transform.Find("Viewport").Find("Grid").GetChild(j);
                TitanSelectTeamPopupControl_NEW c = t.GetComponent<TitanSelectTeamPopupControl_NEW> ();
                c.CreatTitanObj (titan);
                j++;
            }

        }


        UpdateArmorBarOnSelectedTitans();

        SetScrollRect();

        // A first open shows every slot as empty, with no pilot, close button or armor bar.
        if (!refresh)
        {
            foreach (SelectedTitanIcon_NEW t in _selectedTitansControls)
            {
                t.pilotFrame.gameObject.SetActive(false);
                t.pilotIcon.gameObject.SetActive(false);
                t.closeBtn.SetActive(false);
                t.emptyTextObj.SetActive(true);
                t.levelTextObj.SetActive(false);
                t.emptyPlace.enabled = true;
                t.filledPlace.enabled = false;
                t.armorProgressBar.gameObject.SetActive(false);
            }
        }

        // With no ruin, attack stays disabled here and becomes active only after a titan is
        // picked.
        if (sellectedRuinInfo != null)
        {
            attackButton.GetComponent<Button>().interactable = _selectedTitans.Count > 0;
        }
    }

    /// <summary>
    /// Turns scrolling off when the Grid holds four icons or fewer; it never turns scrolling back
    /// on.
    /// </summary>
    void SetScrollRect()
    {
        if (gridTitansFromHangar.transform.Find("Viewport").Find("Grid").childCount <= 4)
        {
            _myScrollRect.enabled = false;
        }
    }

    /// <summary>
    /// Only the on case does anything: it hides the icon's defender label while that titan is
    /// selected.
    /// </summary>
    void TurnOnOffSelectedImageOntitanIcon(TitanSelectTeamPopupControl_NEW c, bool isOn)
    {
        if(isOn)
        {
            if(c.textDefenderObj != null)
                c.textDefenderObj.SetActive(false);
        }
    }

    /// <summary>
    /// Hold the pressed titan and icon across the yes/no popup, because ContinueSelectingTitan is
    /// called back with only a bool.
    /// </summary>
    Titan _t;
    TitanSelectTeamPopupControl_NEW _c;
    /// <summary>
    /// Pressing an icon that is already selected finds the slot holding that titan and deselects
    /// it. Otherwise the press is ignored if the team is full, the titan has no armor, it is
    /// already in the list, or it is an alliance defender. A home defender needs confirmation,
    /// except in a self-defense test, because RemoveDefenders later strips defender status from
    /// selected titans.
    /// </summary>
    public void TitanPressed(Titan t, TitanSelectTeamPopupControl_NEW c)
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        if (c.alreadySelected) 
        {
            foreach (SelectedTitanIcon_NEW selectedIcon in _selectedTitansControls)
            {
                if (selectedIcon.GetTitan() == t) 
                {
                    SelectedTitanPressed(t, selectedIcon, c);
                    return;
                }
            }
        }

        if (_sellectedRuinInfo == null)
        {
            if (_selectedTitans.Count >= _maxTitans)
            {
                return;
            }
        }
        else if (_sellectedRuinInfo != null && _selectedTitans.Count >= _maxTitans)
        {
            return;
        }

        if (t.armor <= 0)
        {
            return;
        }
        
        if (_selectedTitans.Contains(t))
            return;
        if (t.defenderAlliance)
        {
            return;
        }
        
        _c = c;
        _t = t;
        if (t.defender && (MegaManagerBattle.instance == null || !MegaManagerBattle.instance.isSelfDefenseTest))
        {
            PopupManager.Instance.ShowYesNoPopup(   LocalizationManager.Instance.GetText("tid_defender_clicked_for_attack_title"),
                                                    LocalizationManager.Instance.GetText("tid_defender_clicked_for_attack_description"),
                                                    ContinueSelectingTitan);
        }
        else
        {
            ContinueSelectingTitan(true);
        }
           
    }

    /// <summary>
    /// Callback for the yes/no popup, and called directly with true when no confirmation is needed.
    /// After the add, the slot at index Count-1 is filled; example: with two titans already picked,
    /// the third goes into slot 2. Player data is saved at the end.
    /// </summary>
    void ContinueSelectingTitan(bool yes)
    {
        if (!yes)
            return;

        _c.alreadySelected = true;
        
        _selectedTitans.Add(_t);

        if (SingleMapController.instance != null)
            SetDifficulty();

        SoundManager.instance.playSound(Sounds.SID_BUTTON_TEAM_ADD);
        SelectedTitanIcon_NEW selected = _selectedTitansControls[_selectedTitans.Count - 1];
        TurnOnThisSelectedTitanSlot(selected, _t, _c);
        TurnOnOffSelectedImageOntitanIcon(_c, true);
        // Any pick enables attack; in single-map mode the auto-battle button and its disabled
        // placeholder are updated as well.
        if (attackButton)
        {
            if (SingleMapController.instance != null)
            {
                autoBattleButton.btn.interactable = _selectedTitans.Count > 0;
                autoBattleDisabledButton.SetActive(!autoBattleButton.btn.interactable && !refillButton.gameObject.activeSelf);
            }
            attackButton.GetComponent<Button>().interactable = true;
        }
        PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// Copies each occupied slot's titan armor into its bar; empty slots keep their bar hidden.
    /// </summary>
    void UpdateArmorBarOnSelectedTitans()
    {
        foreach (SelectedTitanIcon_NEW c in _selectedTitansControls)
        {
            if (c.occupied)
            {
                c.armorProgressBar.minValue = 0;
                c.armorProgressBar.maxValue = c.GetTitan().stats.armor;
                c.armorProgressBar.value = c.GetTitan().armor;
            }
        }
    }

    /// <summary>
    /// Packs occupied slots to the front: each empty slot takes the first occupied slot after it,
    /// and that slot is then emptied. Example: [empty, A, B] becomes [A, empty, B] at slot 0, then
    /// [A, B, empty] at slot 1. One pass is enough because only one slot is freed per removal.
    /// </summary>
    void SortSelectedTitans()
    {
        bool correct = true;
        do 
        {
            int j = 0;
            foreach (SelectedTitanIcon_NEW c in _selectedTitansControls)
            {
                if (!c.occupied)
                {
                    for (int i = j+1; i < _selectedTitansControls.Length; i++)
                    {
                        if (_selectedTitansControls[i].occupied)
                        {
                            TurnOnThisSelectedTitanSlot(c, _selectedTitansControls[i].GetTitan(), _selectedTitansControls[i].GetTitanSelectControl());
                            TurnOffThisSelectedTitanSlot(_selectedTitansControls[i]);
                            
                            correct = false;
                            break;
                        }
                    }
                }
                j++;
            }
            if (!correct)
                break;
        } while(!correct);
        
    }

    /// <summary>
    /// Fills slot s with titan t and its hangar icon c. t must have a pilot, since its level and
    /// its name key into GameDataManager.pilots are read. The hangar icon's defender label is set
    /// from t.defender here; ContinueSelectingTitan hides it again straight after.
    /// </summary>
    void TurnOnThisSelectedTitanSlot(SelectedTitanIcon_NEW s, Titan t, TitanSelectTeamPopupControl_NEW c)
    {
        s.Init(t, c);
        s.occupied = true;
        s.filledPlace.enabled = true;
        s.emptyPlace.enabled = false;
        s.closeBtn.SetActive(true);
        s.pilotIcon.gameObject.SetActive(true);
        s.pilotFrame.gameObject.SetActive(true);
        s.emptyTextObj.SetActive(false);
        s.levelTextObj.SetActive(true);
        s.textLevelNumber.gameObject.SetActive(true);
        s.textLevelNumber.text = t.pilot.level.ToString();
        PilotData p = GameDataManager.Instance.pilots[t.pilot.name];
        s.pilotFrame.color = p.GetPilotLevelColor();

        s.armorProgressBar.gameObject.SetActive(true);

        s.armorProgressBar.minValue = 0;
        s.armorProgressBar.maxValue = t.stats.armor;
        s.armorProgressBar.value = t.armor;
        
        s.pilotIcon.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(t.pilot.name, cached: true);
        
        s.CreatTitanObj(t);

        if(t.defender)
        {
            if(c.textDefenderObj != null)
                c.textDefenderObj.SetActive(true);
        }
        else
        {
            if(c.textDefenderObj != null)
                c.textDefenderObj.SetActive(false);
        }
    }


    /// <summary>
    /// Returns the slot to its empty look, sets occupied to false and removes its titan model. It
    /// does not touch _selectedTitans or the icon's alreadySelected flag; callers handle those.
    /// </summary>
    void TurnOffThisSelectedTitanSlot(SelectedTitanIcon_NEW s)
    {
        s.emptyTextObj.SetActive(true);
        s.levelTextObj.SetActive(false);
        s.textLevelNumber.gameObject.SetActive(false);
        s.occupied = false;
        s.closeBtn.SetActive(false);
        s.filledPlace.enabled = false;
        s.emptyPlace.enabled = true;
        s.pilotIcon.gameObject.SetActive(false);
        s.pilotFrame.gameObject.SetActive(false);

        s.CleanupTitan();
        s.armorProgressBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing for an empty slot. Otherwise it clears the icon's selected flag, removes the
    /// titan from the list, updates difficulty, empties the slot and packs the remaining slots.
    /// Example: [A, B, C] minus A gives the list [B, C] and the slots [B, C, empty], so the next
    /// pick at index Count-1 lands in slot 2.
    /// </summary>
    public void SelectedTitanPressed(Titan t, SelectedTitanIcon_NEW s, TitanSelectTeamPopupControl_NEW c)
    {
            if (!s.occupied)
                return;
            SoundManager.instance.PlayClick(ButtonClicks.BACK);

            c.alreadySelected = false;
            _selectedTitans.Remove(t);
            if (SingleMapController.instance != null)
                SetDifficulty();



            TurnOffThisSelectedTitanSlot(s);

            SoundManager.instance.playSound(Sounds.SID_BUTTON_TEAM_REMOVE);
            SortSelectedTitans();
            // Attack and auto-battle stay enabled only while at least one titan remains.
            if (attackButton) 
            {
                attackButton.GetComponent<Button>().interactable = _selectedTitans.Count > 0;

                if (SingleMapController.instance != null)
                {
                    autoBattleButton.btn.interactable = _selectedTitans.Count > 0;
                    autoBattleDisabledButton.SetActive(!autoBattleButton.btn.interactable && !refillButton.gameObject.activeSelf);
                }
            }

    }

    /// <summary>
    /// Copies the selection into SELECTED_TITANS before RemoveDefenders, which reads that array. It
    /// spawns the titans, switches the battle UI panels, and then, unless this is a self-defense
    /// test, sends one of three start commands: alliance PvP, regular PvP, or alliance war.
    /// </summary>
    public void AttackPressedPvP()
    {
        SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK);
        GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
        RemoveDefenders();
        GridControl.instance.CreateTitians(true, true, true, true);
        TitanSelectButtonsManager.instance.StartInitTitansButtons(0.4f);
        UIManager.instance.pvpPanel.SetActive(false);
        UIManager.instance.pvpBackButtonPanel.SetActive(false);
        UIManager.instance.panelTitans.SetActive(true);
        UIManager.instance.panelPause.SetActive(true);
        if (!MegaManagerBattle.instance.isSelfDefenseTest)
        {
            Debug.Log(GlobalVariables.PvP.MAP_NAME);

            // The alliance route passes the first two '_' parts of pvpName and needs at least two
            // parts.
            if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE && !GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
                CommandManager.Instance.SendAlliancePVPStartCommand(MegaManagerBattle.instance.pvpName.Split('_')[0], MegaManagerBattle.instance.pvpName.Split('_')[1], _selectedTitans);
            else if (!GlobalVariables.PvP.ALLIANCE_WAR_BATTLE)
            {
                var ids = MegaManagerBattle.instance.pvpName.Split('_');
                

                // One part means the enemy id comes from GlobalVariables; otherwise the first part
                // is used. Example: "X_Y" sends ids "X" and "Y".
                if (ids.Length == 1)
                    CommandManager.Instance.SendPVPStartCommand(GlobalVariables.PvP.ENEMY_USER_ID, ids[0], _selectedTitans);
                else
                    CommandManager.Instance.SendPVPStartCommand(ids[0], ids[1], _selectedTitans);

                Utils.StorePVPInfo(GlobalVariables.PvP.ENEMY_USER_ID, MegaManagerBattle.instance.pvpName, _selectedTitans, GlobalVariables.PvP.RANKING, GlobalVariables.PvP.LEVEL, GlobalVariables.PvP.TROFIEZ_BET.lose);
            }
            else
                CommandManager.Instance.SendAllianceWonderStart(_selectedTitans);

            GlobalVariables.PvP.StartCommandSent = true;

            AnalyticsManager.Instance.BattleStart_PVP(_selectedTitans, GlobalVariables.PvP.PVP_MODE == PvPMode.ATTACK_BATTLE_REVANGE);
        }

        ClosePressed();
    }

    /// <summary>
    /// The PvP path is handed off. PvE needs _sellectedRuinInfo. A resource shortage shows a popup
    /// with AttackPressed as the retry callback and returns without spending anything. Otherwise
    /// the cost is deducted, the level id is set ("boss" plus bossId, or levelId), the globals are
    /// filled, defenders are removed, the start command is sent, and the loading panel then calls
    /// goToBattleScene.
    /// </summary>
    public void AttackPressed()
    {
        
        if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP)
        {
            AttackPressedPvP();
        }
        else
        {
            int resTitToSpend, resUraToSpend, resOilToSpend;
            if (!PlayerManager.Instance.player.ResourcesAvailable(_sellectedRuinInfo.cost_titanium, _sellectedRuinInfo.cost_uranium, 0, out resTitToSpend, out resUraToSpend, out resOilToSpend))
            {
                PopupManager.Instance.ShowPopupNoResources(resTitToSpend, resUraToSpend, AttackPressed, null);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                return;
            }
            PlayerManager.Instance.player.RemoveResources(_sellectedRuinInfo.cost_titanium, _sellectedRuinInfo.cost_uranium, 0, "pve_" + _sellectedRuinInfo.levelId, "pve");
            MegaManager.Instance.topBar.UpdateTopBar();

            SoundManager.instance.playSound(Sounds.SID_BUTTON_ATTACK);
            if (_sellectedRuinInfo.isBoss)
            {
                UIAndCreationControl.CURRENT_LOADED_LEVEL = "boss" + _sellectedRuinInfo.bossId;
            }
            else
            {
                UIAndCreationControl.CURRENT_LOADED_LEVEL = _sellectedRuinInfo.levelId.ToString();
            }
            GlobalVariables.ruinLevelGenerationData = _sellectedRuinInfo.levelData;
            GlobalVariables.AUTOBATTLE = false;
            GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
            RemoveDefenders();
            CommandManager.Instance.SendPVEStartCommand(_sellectedRuinInfo.levelId, _selectedTitans);
            AnalyticsManager.Instance.BattleStart(_sellectedRuinInfo.levelId, _selectedTitans, _sellectedRuinInfo.maxTitans);

            UILoadingPanelControl.instance.callback = goToBattleScene;
            UILoadingPanelControl.instance.showHide(true);
        }
    }

    /// <summary>
    /// For each selected titan that is a defender, outside a self-defense test, it finds the
    /// titan's key in completedTitans by reference equality, removes that key from titansDefenders
    /// and clears the flag. It must run after SELECTED_TITANS has been assigned.
    /// </summary>
    void RemoveDefenders()
    {
        foreach (var t in GlobalVariables.SELECTED_TITANS)
        {
            string fieldName = string.Empty;

            foreach (var entry in PlayerManager.Instance.player.completedTitans)
            {
                if (entry.Value == t)
                {
                    fieldName = entry.Key;
                    break;
                }
            }

            if (t.defender)
            {
                if (MegaManagerBattle.instance == null || !MegaManagerBattle.instance.isSelfDefenseTest)
                {
                    PlayerManager.Instance.player.titansDefenders.Remove(fieldName);
                    t.defender = false;
                }
            }
        }
    }

    /// <summary>
    /// Needs at least one selected titan. It finds that titan's completedTitans entry and hands it
    /// to DefenseEditorManager or, when that is absent, to AllianceDefenseEditorManager. It then
    /// triggers the bottom panel's titan button and closes the popup. IGNORE_NEXT_TAP_ON_GRID is
    /// set before anything else.
    /// </summary>
    public void DeployPressed()
    {

        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        foreach (var k in PlayerManager.Instance.player.completedTitans)
        {
            if (k.Value == _selectedTitans[0])
            {
                if (DefenseEditorManager.instance != null)
                {
                    DefenseEditorManager.instance.deplyingTitan = k;
                }
                else
                {
                    AllianceDefenseEditorManager.instance.deplyingTitan = k;
                }

                break;
            }
        }
        
        DefensesBottomPanel.instance.deployTitanTextObj.SetActive(true);
        DefensesBottomPanel.instance.titanButtonControl.OnClick();
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        ClosePressed();
        
    }

    Vector3 _initCamPosition = new Vector3();


    List<Light> _activeLights;
    /// <summary>
    /// Undoes the PvP camera move and reactivates toTurnOn. It then restores the projection saved
    /// by ManageCamera, so Init must have run first to set _cam. The close callback runs before the
    /// popup is destroyed, or only hidden in deploy mode.
    /// </summary>
    public void ClosePressed()
    {
        if (MegaManagerBattle.instance != null && MegaManagerBattle.instance.isPvP)
        {
            CameraControl.instance.enabled = true;
            Camera.main.transform.localPosition = _initCamPosition;
        }

        SoundManager.instance.PlayClick(ButtonClicks.BACK);

        if (toTurnOn != null)
        {
            foreach (GameObject g in toTurnOn)
                g.SetActive(true);
        }

        _cam.orthographic = _ortho;
        _cam.orthographicSize = _orthoSize;
        if (_toCallOnClose != null)
        {
            _toCallOnClose();
        }

        if (!deployTitan)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Waits one frame's end before destroying the popup.
    /// </summary>
    IEnumerator WiatTillEndOfFrameAndDestory()
    {
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }


    /// <summary>
    /// Blocked with an alert until auto-battle is unlocked; needs a ruin. Both buttons are disabled
    /// so they cannot be pressed again while loading. The globals are filled with AUTOBATTLE true,
    /// the use is recorded and saved, defenders are removed, and the loading panel is told to stay
    /// visible through the load.
    /// </summary>
    public void AutobattlePressed()
    {
        if (!PlayerManager.Instance.player.autoBattleUnlocked)
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked"), LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked_desc"));
            return;
        }
        if (_sellectedRuinInfo.isBoss)
        {
            UIAndCreationControl.CURRENT_LOADED_LEVEL = "boss" + _sellectedRuinInfo.bossId;
        }
        else
        {
            UIAndCreationControl.CURRENT_LOADED_LEVEL = _sellectedRuinInfo.levelId.ToString();
        }
        autoBattleButton.btn.interactable = false;
        refillButton.btn.interactable = false;
        GlobalVariables.ruinLevelGenerationData = _sellectedRuinInfo.levelData;
        GlobalVariables.SELECTED_TITANS = _selectedTitans.ToArray();
        GlobalVariables.AUTOBATTLE = true;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        PlayerManager.Instance.player.AutoBattleUsed();
        PlayerManager.Instance.player.SaveData();

        RemoveDefenders();

        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
        UILoadingPanelControl.instance.callback = goToBattleScene;
        UILoadingPanelControl.instance.showHide(true);
    }

    /// <summary>
    /// After AutoBattleControl handles the refill, the disabled placeholder is shown only when
    /// auto-battle is not interactable and the refill button is hidden.
    /// </summary>
    public void RefillPressed()
    {
        if (!PlayerManager.Instance.player.autoBattleUnlocked)
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked"), LocalizationManager.Instance.GetText("tid_autobattle_not_unclocked_desc"));
            return;
        }
        AutoBattleControl.instance.RefillPressed();
        autoBattleDisabledButton.SetActive(!autoBattleButton.btn.interactable && !refillButton.gameObject.activeSelf);
    }

    public void AttackDisabledPressed()
    {
    }

    /// <summary>
    /// Loading panel callback: marks the panel to show on load, clears the caller panel and loads
    /// the "BattleEditor" scene.
    /// </summary>
    private void goToBattleScene()
    {
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        MegaManager.Instance.callerPanel = null;
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    /// <summary>
    /// Needs a ruin and a pilot on every selected titan. Each titan adds power / power2difficulty,
    /// scaled by Lerp(0.5, 1, armor ratio), plus its summed skill levels / skillLevel2difficulty.
    /// rDiff = (team total − difficulty) / difficulty. Example: power 1000, power2difficulty 10,
    /// armor 50 of 100 gives 100 × 0.75 = 75.
    /// </summary>
    void SetDifficulty()
    {
        NewAutoBattleData data = GameDataManager.Instance.newAutoBattleData;

        float titanPowerDiff = 0f;
        float skillLevelDiff = 0f;

        if (_selectedTitans != null)
        {
            
            foreach (Titan t in _selectedTitans)
            {
                Debug.Log(t.armor);
                titanPowerDiff += t.power / data.power2difficulty * Mathf.Lerp(0.5f, 1, (float)t.armor / t.stats.armor);
                int skillLevel = 0;
                PlayerPilot p = t.pilot;
                foreach (int l in p.skills.Values)
                {
                    skillLevel += l; 
                }
                skillLevelDiff += (float)skillLevel / data.skillLevel2difficulty;
            }
        }
        Debug.Log(titanPowerDiff);
        Debug.Log(_sellectedRuinInfo);
        Debug.Log(_sellectedRuinInfo.levelData);
        int rData = _sellectedRuinInfo.levelData.difficulty;
        float rDiff = titanPowerDiff + skillLevelDiff - rData;
        rDiff /= rData;
        Debug.Log(rDiff);
        AutoBattleRollData currentRoll = null;
        // Takes the first roll entry, in list order, whose diff is at least rDiff; if none
        // matches, the last entry is used.
        foreach (AutoBattleRollData d in data.rollData)
        {
            if (rDiff <= d.diff)
            {
                currentRoll = d;
                break;
            }
        }
        if (currentRoll == null)
            currentRoll = data.rollData[data.rollData.Count - 1];
        int nd = Mathf.RoundToInt(Mathf.Lerp(0, data.numDifficulties - 1, currentRoll.win));

        lblDifficulty.text = LocalizationManager.Instance.GetText("tid_difficulty_" + currentRoll.difficulty);
        // The arrow's x runs from 10 at win 0 to the parent width minus 10 at win 1. Example: a
        // width of 220 and win 0.5 give 10 + 200 × 0.5 = 110.
        difficultyArrow.rectTransform.anchoredPosition = new Vector2(10 + (difficultyArrow.transform.parent.GetComponent<RectTransform>().sizeDelta.x - 20) * currentRoll.win, difficultyArrow.rectTransform.anchoredPosition.y);

    }
} 
