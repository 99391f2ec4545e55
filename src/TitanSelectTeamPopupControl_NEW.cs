/*
 * Drives one titan slot in the team-selection popup. Init stores the titan and its allowed
 * classes, CreatTitanObj loads a non-interactive 3D model, and the button handlers start repairs,
 * assembling, claims and speed-ups. Each handler changes the Titan, sends the matching command
 * through CommandManager and asks SelectTeamPopupControl_NEW to refresh. Update checks the
 * timestamp every frame to count down assembling and repair, and swaps bars and buttons when a
 * timer ends. The loaded model is tracked by its uri and the TitanSelected key, so CleanTitan can
 * release it through CachingLoader.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Hangar;
using SimpleJSON;

public class TitanSelectTeamPopupControl_NEW : MonoBehaviour
{

    /// <summary>
    /// Cache key used for every model this control loads, and passed again when CleanTitan destroys
    /// the model.
    /// </summary>
    private const string iKey = "TitanSelected";
    #region Public Fields
    [HideInInspector]
    public bool alreadySelected;

    public GameObject locker;
    public Button button;
    public Text powerText;

    public UnityEngine.UI.Image pilotIcon;
    public UnityEngine.UI.Image pilotFrame;
    public UnityEngine.UI.Image back;

    public Slider armorBarSlider;
    public Slider repairTimeBarSlider;
    public Text repairTimeText;
    public GameObject textDestroyedObj;

    public Slider assemblingTimeBarSlider;
    public Text assemblingTimeText;
    public GameObject textDefenderObj;

    public Image[] disabledImgs;

    public GameObject claimButton;
    public PayCreditsButton speedupButton;
    public PayCreditsButton assemblingSpeedupButton;
    public Text assemblingLabel;
    public PayResourcesButton resourcesButton;
    public PayResourcesButton assembleButton;

    public Transform titanPlace;
    public GameObject titanObj;

    #endregion

    #region Private Fields
    /// <summary>
    /// While this is true, Update returns at once and does no countdown work.
    /// </summary>
    bool mustUpdate = false;

    #endregion
    #region Variables

    Titan _myTitan;

    /// <summary>
    /// Hangar speed-up cost for the remaining repair seconds. Update recomputes it every frame
    /// while a repair runs, and RepairPressed sets it to 0 before a new repair.
    /// </summary>
    private int _amountOfCreditsToSpeedUpRepair;
    /// <summary>
    /// Classes this slot may be picked for. Null means any class is allowed, as Selectable shows.
    /// </summary>
    private List<TitanClass> allowedClases;



    #endregion

    /// <summary>
    /// Releases the cached titan model through CleanTitan, then drops the references to the UI
    /// parts.
    /// </summary>
    void OnDestroy()
    {
        CleanTitan();
        speedupButton = null;
        resourcesButton = null;
        titanPlace = null;
        titanObj = null;
        armorBarSlider = null;
        repairTimeBarSlider = null;
        repairTimeText = null;
        textDestroyedObj = null;
        textDefenderObj = null;
        powerText = null;
        locker = null;
        assemblingSpeedupBtnText = null;
        assemblingTimeText = null;
        assemblingTimeBarSlider = null;
        assemblingSpeedupButton = null;
        claimButton = null;
        CleanUpUtils.CleanUp(ref button);
        CleanUpUtils.CleanUp(ref pilotIcon);
        CleanUpUtils.CleanUp(ref pilotFrame);
        CleanUpUtils.CleanUp(ref back);
        CleanUpUtils.CleanUp(ref disabledImgs);
        CleanTitan();
    }

    /// <summary>
    /// Makes CreatTitanObj apply the grayscale shader instead of the popup shader.
    /// </summary>
    public bool useGrayScale = false;
    /// <summary>
    /// A titan is selectable only with a pilot, an allowed class (or no class filter) and
    /// endRepairTs exactly -1. Any running repair timestamp blocks selection.
    /// </summary>
    public bool Selectable
    {
        get
        {
            return _myTitan.pilot != null && (allowedClases == null || allowedClases.Contains(_myTitan.titanClass)) && _myTitan.endRepairTs == -1;
        }
    }

    /// <summary>
    /// Stores the titan and the class filter only; the model and button states are built by
    /// CreatTitanObj and SetAssembleState. During a battle tutorial the button object is given the
    /// tutorial name.
    /// </summary>
    public void Init(Titan t, List<TitanClass> aDesiredClass, bool resetSelected, bool mustUpdate)
    {
        _myTitan = t;
        this.allowedClases = aDesiredClass;

        if (resetSelected)
        {
            alreadySelected = false;
        }

        if (TutorialManager.instance.activeBattleTutorial != BattleTutorialType.NONE)
        {
            button.gameObject.name = "btnFirstTitanForTutorial";
        }
    }


    /// <summary>
    /// Set by Update to the free or paid speed-up text for the repair and assembling buttons.
    /// </summary>
    public Text speedupBtnText;
    public Text assemblingSpeedupBtnText;

    /// <summary>
    /// Recursively sets the shader on this element.
    /// </summary>
    void SetTheShader(Transform t)
    {
        // GetComponentsInChildren covers t and its whole hierarchy in one call, so no explicit
        // recursion is needed.
        MeshRenderer[] rends = t.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer rend in rends)
        {
            // Unlit transparent materials, the tank shield effect and the range plane keep their
            // own shaders.
            if (rend.material.shader.name == "Unlit/Transparent")
            {
                continue;
            }
            if (rend.gameObject.name == "Tank_Skill_Shield(Clone)")
            {
                continue;
            }
            if (rend.gameObject.name == "RangePlane(Clone)")
            {
                continue;
            }
            // Every material slot gets the popup shader and a white tint. Reading rend.materials
            // gives this renderer its own material instances, so shared material assets are not
            // changed.
            for (int i = 0; i < rend.materials.Length; i++)
            {
                rend.materials[i].shader = SharedImagesManagerEx.Instance.titansPopupShader;
                rend.materials[i].color = Color.white;
            }
        }
    }
    /// <summary>
    /// Root object shown while the titan is assembling, toggled by SetAssembleState.
    /// </summary>
    public GameObject rootAssembling;

    /// <summary>
    /// Asks CachingLoader to destroy the model by its uri and key, then clears both fields, so a
    /// second call does nothing.
    /// </summary>
    public void CleanTitan()
    {
        if (titanObj != null)
        {
            GenericSingleton<CachingLoader>.Instance.Destroy(titanObjUri, iKey, null, false, false, !string.IsNullOrEmpty(iKey));
            titanObj = null;
            titanObjUri = string.Empty;
        }
    }

    /// <summary>
    /// Uri of the loaded model, filled by Utils.InstantiateTitan and needed by CleanTitan to
    /// release that model.
    /// </summary>
    string titanObjUri = string.Empty;
    /// <summary>
    /// Any previous model is released first, so a slot holds at most one loaded model.
    /// </summary>
    public void InstantiateTitan(Titan t)
    {
        CleanTitan();
        Utils.InstantiateTitan(null, t.titanData, out titanObj,out titanObjUri, iKey, null);
    }

    /// <summary>
    /// Tanks and ranged titans scale titanPlace by 43, supports and healers by 40. For any other
    /// class no new model is loaded here.
    /// </summary>
    public GameObject CreatTitanObj(Titan t)
    {
        switch (t.titanClass)
        {
            case TitanClass.TANK:

                InstantiateTitan(t);
                titanPlace.localScale = Vector3.one * 43;
                break;
            case TitanClass.RANGED:

                InstantiateTitan(t);
                titanPlace.localScale = Vector3.one * 43;
                break;
            case TitanClass.SUPPORT:

                InstantiateTitan(t);
                titanPlace.localScale = Vector3.one * 40;
                break;
            case TitanClass.HEALER:

                InstantiateTitan(t);
                titanPlace.localScale = Vector3.one * 40;
                break;
        }

        PlayerPilot p = t.pilot;

        // The mech structure for the titan class is generated before the shader pass walks the
        // model's renderers.
        Mech mech = titanObj.GetComponent<Mech>();
        mech.Generate_Mech_Structure(t.titanClass);
        if (useGrayScale)
        {
            Tools.SetGrayScaleShader(titanObj.transform);
        }
        else
        {
            SetTheShader(titanObj.transform);
        }
        titanObj = titanObj;
        // After parenting, local scale, rotation and position are reset, so the model sits at
        // titanPlace's origin and takes its size from titanPlace's scale.
        titanObj.transform.SetParent(titanPlace);
        titanObj.transform.localScale = Vector3.one;
        titanObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        titanObj.transform.localPosition = Vector3.zero;
        // Disable interaction with this model
        MonoBehaviour[] scripts = titanObj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour script in scripts)
            script.enabled = false;

        // Colliders are not MonoBehaviours, so the loop above leaves them on; the children named
        // mesh and GameObject must exist for these lines.
        titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;

        // Turns the model 180 degrees around Y from its default facing.
        titanObj.transform.Rotate(0, 180, 0);

        // Emission is stopped and each particle object is destroyed, so the preview shows no
        // effects.
        ParticleSystem[] pss = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss)
        {
            ps.enableEmission = false;
            Destroy(ps.gameObject);
        }

        return titanObj;
    }

    public Titan MyTitan
    {
        get
        {
            return _myTitan;
        }
    }

    /// <summary>
    /// Selection logic lives in SelectTeamPopupControl_NEW; this slot only passes its titan and
    /// itself.
    /// </summary>
    public void TitanPressed()
    {
        SelectTeamPopupControl_NEW.instance.TitanPressed(_myTitan, this);
    }

    public void RepairPressed()
    {
        // If repairing, press the button for speed up.
        if (_myTitan.endRepairTs > 0)
        {
            // Remaining repair seconds are rounded up to minutes; for example, 61 seconds gives 2.
            // At or below the SPEEDUP_FREE global, the repair finishes at once. Otherwise the
            // speed-up popup opens with the end time and repairCost[2], which Update also uses as
            // the repair duration.
            int remainingTime = _myTitan.endRepairTs - Utils.GetTimestamp();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

            int minutes = Mathf.CeilToInt(remainingTime / 60.0f);
            if (minutes <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
            {
                FinishSpeedUpRepair();
            }
            else
            {
                PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, new Action(FinishSpeedUpRepairButCheck), _myTitan.endRepairTs, _myTitan.repairCost[2], null);
            }
            return;
        }

        // With no repair running, gold and alloy from repairCost[0] and repairCost[1] are checked.
        // On a shortage, the no-resources popup gets RepairPressed as its retry action.
        _amountOfCreditsToSpeedUpRepair = 0;

        int gold = 0, alloy = 0, crystal = 0;

        // Do we have enough resources?
        if (!PlayerManager.Instance.player.ResourcesAvailable(_myTitan.repairCost[0], _myTitan.repairCost[1], 0, out gold, out alloy, out crystal))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, alloy, new Action(RepairPressed));
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        SoundManager.instance.playSound(Sounds.SID_REPAIR);

        int goldC = _myTitan.repairCost[0];
        int alloyC = _myTitan.repairCost[1];

        // When Repair() returns true, the repair completes now and armor is restored to its stat
        // maximum. When it returns false, a timed repair has started, so the repair bar and
        // speed-up button replace the armor bar and pay button.
        if (_myTitan.Repair())
        {
            _myTitan.FinishRepaired();

            _myTitan.armor = _myTitan.stats.armor;

            SelectTeamPopupControl_NEW.instance.QuickRefresh();
            powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);

            MegaManager.Instance.UpdateTopBar();
        }
        else
        {
            armorBarSlider.gameObject.SetActive(false);
            repairTimeBarSlider.gameObject.SetActive(true);

            speedupButton.gameObject.SetActive(true);
            resourcesButton.gameObject.SetActive(false);
        }

        // Resources are removed in both branches, tagged with the titan uid and pilot power.
        // Outside battle the top bar is refreshed, and player data is always saved.
        PlayerManager.Instance.player.RemoveResources(goldC, alloyC, 0, "repair_" + _myTitan.uid + "_" + _myTitan.withPilotPower, "repair");

        if (MegaManagerBattle.instance == null)
        {
            MegaManager.Instance.UpdateTopBar();
        }

        PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// Sums every speed-up item used in the popup as count times its minutes times 60. For example,
    /// two 5-minute items and one 15-minute item subtract 1500 seconds from endRepairTs. If the new
    /// end time has passed, the repair finishes; otherwise only the shortened timer is sent to the
    /// server.
    /// </summary>
    void FinishSpeedUpRepairButCheck()
    {
        int total = 0;
        foreach (var kvp in PopupSpeedUpItems.SPEED_UPS_USED)
        {
            for (int i = 0; i < kvp.Value; i++)
            {
                total += GameDataManager.Instance.speedUps[kvp.Key].time * 60;
            }
        }
        _myTitan.endRepairTs -= total;
        if (_myTitan.endRepairTs <= Utils.GetTimestamp())
        {
            FinishSpeedUpRepair();
        }
        else
        {
            CommandManager.Instance.SendTitanSpeedupRepairCommand(_myTitan);
        }
    }

    /// <summary>
    /// Sends the speed-up command, marks the repair finished and restores armor to the stat
    /// maximum. It then swaps the repair bar back to the armor bar and refreshes the popup.
    /// </summary>
    void FinishSpeedUpRepair()
    {
        CommandManager.Instance.SendTitanSpeedupRepairCommand(_myTitan);
        _myTitan.FinishRepaired();

        _myTitan.armor = _myTitan.stats.armor;

        armorBarSlider.gameObject.SetActive(true);
        repairTimeBarSlider.gameObject.SetActive(false);

        SelectTeamPopupControl_NEW.instance.QuickRefresh();
        powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);

        SoundManager.instance.playSound(Sounds.SID_REPAIR);
    }

    /// <summary>
    /// Classes the player may not assemble get a localized alert keyed by the lower-case class
    /// name. Otherwise the cost is recalculated and cost[1] and cost[2] are checked like the repair
    /// costs. With enough resources the titan starts assembling, analytics and the server are told,
    /// and only then are the resources removed.
    /// </summary>
    public void AssembleButtonPressed()
    {
        if (!PlayerManager.Instance.player.allowedClasses.Contains(_myTitan.titanClass))
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_titan_class_not_allowed"), LocalizationManager.Instance.GetText("tid_assembler_not_allowed_" + _myTitan.titanClass.ToString().ToLower()));
            return;
        }
        _myTitan.CalculateCost();

        int gold = 0, alloy = 0, crystal = 0;

        // Do we have enough resources?
        if (!PlayerManager.Instance.player.ResourcesAvailable(_myTitan.cost[1], _myTitan.cost[2], 0, out gold, out alloy, out crystal))
        {
            PopupManager.Instance.ShowPopupNoResources(gold, alloy, new Action(AssembleButtonPressed));
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);

        _myTitan.StartAssembling();

        AnalyticsManager.Instance.Assemble(_myTitan, false);
        CommandManager.Instance.SendCollectionStartCommand(_myTitan);

        SelectTeamPopupControl_NEW.instance.QuickRefresh();

        PlayerManager.Instance.player.RemoveResources(_myTitan.cost[1], _myTitan.cost[2], 0, "collection_" + _myTitan.uid + "_" + _myTitan.withPilotPower, "assemble");
        MegaManager.Instance.UpdateTopBar();
    }

    /// <summary>
    /// Claims the assembled titan locally before sending the claim command, then refreshes the
    /// popup.
    /// </summary>
    public void ClaimButtonPressed()
    {
        _myTitan.ClaimAssembled();

        CommandManager.Instance.SendCollectionClaimCommand(_myTitan);

        SelectTeamPopupControl_NEW.instance.QuickRefresh();
    }

    /// <summary>
    /// collect holds the assembling end timestamp. The same free-minutes rule as repair applies,
    /// and cost[3] is passed as the assembling duration.
    /// </summary>
    public void SpeedupAssemblePressed()
    {
        int seconds = _myTitan.collect - Utils.GetTimestamp();
        int minutes = Mathf.CeilToInt(seconds / 60.0f);
        if (minutes <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
        {
            FinishSpeedUpAssemble();
        }
        else
        {
            Debug.Log("aqui 4");

            PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, new Action(FinishSpeedUpAssembleButCheck), _myTitan.collect, _myTitan.cost[3], null);
        }

        SelectTeamPopupControl_NEW.instance.QuickRefresh();
    }

    /// <summary>
    /// Uses the same item-time sum as the repair version, applied to collect, and refreshes the
    /// popup in both outcomes.
    /// </summary>
    void FinishSpeedUpAssembleButCheck()
    {
        Debug.Log("aqui 2");
        int total = 0;
        foreach (var kvp in PopupSpeedUpItems.SPEED_UPS_USED)
        {
            for (int i = 0; i < kvp.Value; i++)
            {
                total += GameDataManager.Instance.speedUps[kvp.Key].time * 60;
            }
        }
        _myTitan.collect -= total;
        if (_myTitan.collect <= Utils.GetTimestamp())
        {
            FinishSpeedUpAssemble();
        }
        else
        {
            CommandManager.Instance.SendCollectionSpeedupCommand(_myTitan);
        }
        SelectTeamPopupControl_NEW.instance.QuickRefresh();
    }

    /// <summary>
    /// Completes assembling locally, sends the speed-up command and plays the assembled sound.
    /// </summary>
    void FinishSpeedUpAssemble()
    {
        Debug.Log("aqui 1");

        _myTitan.SpeedupAssembler();

        CommandManager.Instance.SendCollectionSpeedupCommand(_myTitan);

        SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED);
        SelectTeamPopupControl_NEW.instance.QuickRefresh();
    }

    /// <summary>
    /// A collect of -1 means assembling has not started, so the assemble button shows. With a
    /// timestamp set, the bar shows along with either the speed-up button (time left) or the claim
    /// button (time up). The slot button is not clickable while assembling.
    /// </summary>
    public void SetAssembleState()
    {
        rootAssembling.SetActive(_myTitan.assembling);
        assembleButton.gameObject.SetActive(_myTitan.collect == -1);
        assembleButton.SetValues(_myTitan.cost[1], _myTitan.cost[2], true);
        assemblingTimeBarSlider.gameObject.SetActive(_myTitan.collect > -1);
        int seconds = _myTitan.collect - Utils.GetTimestamp();
        Debug.LogFormat("jko jo {0} {1}", _myTitan.collect > -1, seconds > 0);
        assemblingSpeedupButton.gameObject.SetActive(_myTitan.collect > -1 && seconds > 0);
        claimButton.SetActive(_myTitan.collect > -1 && !(seconds > 0));

        button.interactable = !_myTitan.assembling;
    }

    void Update()
    {
        if (_myTitan == null || mustUpdate) return;
        int timestamp = Utils.GetTimestamp();


        #region Assemble Part
        // The assembling countdown runs only for an uncollected titan that has every piece and a
        // started timer.
        if (_myTitan != null)
        {
            if (!_myTitan.collected && _myTitan.HasAllPieces() && _myTitan.collect > -1)
            {
                // Seconds left are rounded up to minutes to choose the free or paid label; for
                // example, 90 seconds gives 2 minutes.
                int diferenceAssembling = _myTitan.collect - timestamp;
                int minutes = Mathf.CeilToInt(diferenceAssembling / 60.0f);
                int secsToCompleteAssembling = diferenceAssembling;
                if (minutes <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
                {
                    assemblingSpeedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_free");
                }
                else
                {
                    assemblingSpeedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_not_free");
                }
                if (diferenceAssembling > 0)
                {
                    assemblingTimeText.text = Utils.SecondsToTimer(diferenceAssembling);
                    BuildingData hangar = GameDataManager.Instance.GetBuildingByType(BuildingType.HANGAR);
                    int cost = hangar.GetSpeedupCost(diferenceAssembling);
                    assemblingSpeedupButton.SetValues(cost, true);
                    assemblingSpeedupButton.gameObject.SetActive(true);
                    // Progress is measured from collect minus cost[3] over cost[3] seconds, and
                    // the shown value is floored at 0.12.
                    assemblingTimeBarSlider.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(_myTitan.collect - _myTitan.cost[3], _myTitan.cost[3]));
                }
                else
                {
                    assemblingTimeBarSlider.gameObject.SetActive(false);
                    assemblingSpeedupButton.gameObject.SetActive(false);
                    claimButton.SetActive(true);

                }
                // The timer text shows on even seconds left and the label on odd ones. After the
                // end, negative odd values give -1 under C#'s %, so neither is shown then.
                assemblingTimeText.gameObject.SetActive(Mathf.RoundToInt(secsToCompleteAssembling) % 2 == 0);
                assemblingLabel.gameObject.SetActive(Mathf.RoundToInt(secsToCompleteAssembling) % 2 == 1);
            }
        }

        #endregion

        #region Repair Part

        // A repair whose end time has passed is finished here. The armor bar is reset to the range
        // 0 to the armor stat and shows the current armor.
        if (_myTitan.endRepairTs > 0 && _myTitan.endRepairTs <= timestamp)
        {
            _myTitan.FinishRepaired();

            armorBarSlider.gameObject.SetActive(true);
            repairTimeBarSlider.gameObject.SetActive(false);
            armorBarSlider.minValue = 0;
            armorBarSlider.maxValue = _myTitan.stats.armor;
            armorBarSlider.value = _myTitan.armor;

            SelectTeamPopupControl_NEW.instance.QuickRefresh();
            powerText.gameObject.SetActive(!textDestroyedObj.activeSelf);
        }
        else
        if (_myTitan.endRepairTs > 0)
        {
            // For a running repair, the same free-minutes check sets the button text. The bar's
            // maximum is 1.12 and 0.12 is added to the progress measured over repairCost[2], so it
            // starts partly filled. The hangar cost for the remaining seconds is stored.
            int repairDifference = _myTitan.endRepairTs - timestamp;
            int minutes = Mathf.CeilToInt(repairDifference / 60.0f);
            if (minutes <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
            {
                speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_free");
            }
            else
            {
                speedupBtnText.text = LocalizationManager.Instance.GetText("tid_speedup_not_free");
            }
            repairTimeBarSlider.maxValue = 1.12f;
            repairTimeBarSlider.value = Utils.GetProgressBarValue(_myTitan.endRepairTs - _myTitan.repairCost[2], _myTitan.repairCost[2]) + 0.12f;
            repairTimeText.text = Tools.GetParsedTimeString(_myTitan.endRepairTs - timestamp);

            BuildingData hangar = GameDataManager.Instance.GetBuildingByType(BuildingType.HANGAR);
            _amountOfCreditsToSpeedUpRepair = hangar.GetSpeedupCost(repairDifference);
        }
        #endregion
    }

    /// <summary>
    /// When isOn is false (the default), every image gets the disabled material. When it is true,
    /// the override is cleared to null.
    /// </summary>
    public void SetEnabledOrDisabled(bool isOn = false)
    {
        if (disabledImgs == null) return;

        foreach (Image img in disabledImgs)
        {
            img.material = isOn == false ? SharedImagesManagerEx.Instance.disabledUI : null;
        }
    }
}
