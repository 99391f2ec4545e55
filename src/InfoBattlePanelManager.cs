/*
 * Runs the queue of info popups shown at the start of a battle, then hands control to the camera
 * intro and the early battle tutorials. Init returns early for tutorials and PvP; otherwise it
 * builds the queue, keeps only this level's turrets that have not been seen before, and adds a
 * tactical pause panel and a new-defenses panel as needed. startSlideShow shows the head of the
 * queue according to its timing type. finishThisPanel runs when a panel is dismissed: it removes
 * that panel, shows or defers the next one, and calls finish once the queue is empty. Panels that
 * must wait for the intro are stored on IntroControl.panelToShowOnFinish, and IntroControl shows
 * them when its flight ends.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a popup with the moment it may appear; startSlideShow and finishThisPanel switch on type
/// using the constants below.
/// </summary>
public class PanelsType
{
	/// <summary>
	/// Shown while the intro camera is parked at the doors, before the flight starts; the intro
	/// starts only after the last such panel in a row is closed.
	/// </summary>
	public const int BEFORE_CAMERA_INTRO = 0;
	/// <summary>
	/// Shown at once if the intro has finished, otherwise handed to IntroControl to show when its
	/// flight completes.
	/// </summary>
	public const int AFTER_CAMERA_INTRO = 1;
	/// <summary>
	/// startSlideShow only turns the main canvas back on for this type, and finishThisPanel stores
	/// the panel on TitanSelectButtonsManager instead of showing it.
	/// </summary>
	public const int AFTER_DEPLOYING_ONE_TITAN = 3;

    public GameObject panel;
    public int type;
}


public class InfoBattlePanelManager : MonoBehaviour {

    private const string _LEVEL_01_ACCESED = "level01Accseed";
    private const string _MORE_THEN_ONE_TITAN_ACCESED = "moreThenOneTitanAccessed";
    private const string _TACTICAL_PAUSE_SHOWED = "tacticalPauseShowed";
    /// <summary>
    /// Only the presence of this key counts, not its value; Init deletes it when it queues the
    /// panel, so the panel appears once.
    /// </summary>
    private const string _TACTICAL_PAUSE_FORCE_SHOW = "tacticalPauseForceShow";
    /// <summary>
    /// Holds a JSON array of turret ids already shown to the player, for example ["a","b"].
    /// </summary>
    public const string _TURRETS_DISCOVERED = "turretsDiscovered";

    /// <summary>
    /// True while a popup is slid into view; hideShowPanel sets it, and finishThisPanel and finish
    /// clear it.
    /// </summary>
    public static bool INFO_POPUP_ON = false;

	public GameObject welcomePanel;
    public GameObject titansControlsPanel;
    public GameObject reachTheFinalDoorPanel;
    public GameObject accesingMoreThenOneTitansPanel;
    public GameObject tacticalPausePanel;
    public GameObject newDefensesPanel;
    public GameObject deployTitansPanel;
    /// <summary>
    /// Stat panels filled by prepareNewTurretsPanel, indexed 0 and 1, so two new turrets need two
    /// entries here.
    /// </summary>
    public GameObject[] defensesPanels;

    /// <summary>
    /// Pending popups in display order; index 0 is the one on screen or waiting for the intro. Only
    /// Init creates it, so it is null before Init and on Init's tutorial and PvP paths.
    /// </summary>
    private List<PanelsType> _panelsQueue;

    public static InfoBattlePanelManager instance;

    private void OnDestroy()
    {
        welcomePanel = null;

        titansControlsPanel = null;
        reachTheFinalDoorPanel = null;
        accesingMoreThenOneTitansPanel = null;
        tacticalPausePanel = null;
        newDefensesPanel = null;
        deployTitansPanel = null;

        CleanUpUtils.CleanUp<GameObject>(ref defensesPanels);

        if (_panelsQueue != null)
        {
            for (int i = 0, length = _panelsQueue.Count; i < length; ++i)
            {
                _panelsQueue[i].panel = null;
                _panelsQueue[i] = null;
            }

            _panelsQueue.Clear();
            _panelsQueue = null;
        }

        // Clears the static reference only if it still points here, so a newer instance that has
        // already registered is kept.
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
    /// Sets the flag read by the next Init; Save writes PlayerPrefs to disk right away, so the flag
    /// survives the app being closed before then.
    /// </summary>
    public void ShowInfoTacticalPauseOnNextBattle()
    {
        PlayerPrefs.SetString(_TACTICAL_PAUSE_FORCE_SHOW, "1");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Called once at battle start. In tutorials it only loads the intro, and in PvP it only starts
    /// the camera intro; neither path builds the queue.
    /// </summary>
    public void Init()
    {
        if (TutorialManager.instance.active)
        {
            MegaManagerBattle.instance.LoadIntro();
            return;
        }

        if (MegaManagerBattle.instance.isPvP)
        {
            IntroControl.instance.initIntro();
            return;
        }

        // The main canvas stays hidden while panels and the intro run; finishThisPanel or finish
        // turns it back on.
        if(!GlobalVariables.AUTOBATTLE)
            UIManager.instance.canvas.SetActive(false);

        _panelsQueue = new List<PanelsType>();

        IntroControl.instance.initIntro();

        // Map from turret id to the number placed on this level.
        ObmelorDictionary<string, int> localMapTurrets = !MegaManagerBattle.instance.isPvP ? SaveLoadManager.GetTurretsFromThisLevel(GlobalVariables.ruinLevelGenerationData.levelId.ToString()) : new ObmelorDictionary<string, int>();

        string turretesDiscoveredStringValue = !PlayerPrefs.HasKey(_TURRETS_DISCOVERED) ? string.Empty : PlayerPrefs.GetString(_TURRETS_DISCOVERED);
        JSONArray defenseDiscoveredTest = new JSONArray();

        // With a stored list, drops turrets already seen and those with a count of zero, leaving
        // only new turrets that are on the map. Example: stored ["a"], map {a:2, b:1, c:0} leaves
        // {b:1}. Ids are collected first and removed in a second loop rather than while the
        // dictionary is being enumerated.
        if (turretesDiscoveredStringValue != string.Empty)
        {
            defenseDiscoveredTest = JSON.Parse(turretesDiscoveredStringValue).AsArray;

            List<string> turretsStringsDiscovered = new List<string>();
            foreach (JSONNode j in defenseDiscoveredTest)
            {
                turretsStringsDiscovered.Add(j.Value);
            }

            List<string> tutretIDsToRemove = new List<string>();                
            foreach(KeyValuePair<string, int> kvp in localMapTurrets)
            {
                string tutretId = kvp.Key;
                if(turretsStringsDiscovered.Contains(tutretId) || kvp.Value == 0)
                {
                    tutretIDsToRemove.Add(kvp.Key);
                }
            }

            foreach(string tutretIDToRemove in tutretIDsToRemove)
            {
                localMapTurrets.Remove(tutretIDToRemove);
            }
        }
        else
        {
            // With no stored list, only zero-count entries are dropped, and defenseDiscoveredTest
            // stays an empty array that prepareNewTurretsPanel appends to.
            List<string> tutretIDsToRemove = new List<string>();
            foreach(KeyValuePair<string, int> kvp in localMapTurrets)
            {
                if(kvp.Value == 0)
                {
                    tutretIDsToRemove.Add(kvp.Key);
                }
            }

            foreach(string tutretIDToRemove in tutretIDsToRemove)
            {
                localMapTurrets.Remove(tutretIDToRemove);
            }
        }

        if (PlayerPrefs.HasKey(_TACTICAL_PAUSE_FORCE_SHOW))
        {
            PlayerPrefs.DeleteKey(_TACTICAL_PAUSE_FORCE_SHOW);

            PanelsType tactPause = new PanelsType();
            tactPause.panel = tacticalPausePanel;
            tactPause.type = PanelsType.AFTER_CAMERA_INTRO;
            _panelsQueue.Add(tactPause);
        }

        if (!MegaManagerBattle.instance.isPvP)
        {        
            // Boss levels and levels with an active context tutorial get no new-turrets panel, and
            // their turrets are not added to the discovered list either.
            if (!GlobalVariables.ruinLevelGenerationData.isBoss && TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
            {
                prepareNewTurretsPanel(localMapTurrets, defenseDiscoveredTest, MegaManagerBattle.LEVEL);
            }
        }

        startSlideShow();
    }

    /// <summary>
    /// Acts only on the head of the queue; later entries are advanced by finishThisPanel. An empty
    /// queue goes straight to finish.
    /// </summary>
    private void startSlideShow()
    {
        if (_panelsQueue.Count == 0)
        {
            finish();
            return;
        }

        UIManager.instance.canvasInfoBattle.SetActive(true);
        
        switch(_panelsQueue[0].type)
        {
            case PanelsType.BEFORE_CAMERA_INTRO:
                UIManager.instance.canvas.SetActive(false);

                // Parks the intro camera at the doors before the panel is shown, so the player
                // sees the doors behind it.
                IntroControl.instance.setTheCameraPositionToDoors();

                hideShowPanel(_panelsQueue[0].panel, true);
                break;

            case PanelsType.AFTER_CAMERA_INTRO:
                if (IntroControl.instance.introFinished)
                {
                    hideShowPanel(_panelsQueue[0].panel, true);
                }                
                else
                {
                    // The intro is still flying, so IntroControl shows this panel from its
                    // onComplete.
                    IntroControl.instance.panelToShowOnFinish = _panelsQueue[0].panel;
                }
                    
                break;

            case PanelsType.AFTER_DEPLOYING_ONE_TITAN:
                UIManager.instance.canvas.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Called with the popup being dismissed. Both skip flags make sure the tap that closed it does
    /// not also end the intro or land on the grid.
    /// </summary>
    public void finishThisPanel(GameObject panel)
    {
        if (IntroControl.instance != null)
        {
            IntroControl.instance.skipNextTouch = true;
        }

        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

        hideShowPanel(panel, false);
        INFO_POPUP_ON = false;

        // A panel that is not in the queue is still hidden, and the queue then carries on from its
        // current head.
        PanelsType panelTouched = null;
        foreach (PanelsType p in _panelsQueue)
        {
            if (p.panel == panel)
            {
                panelTouched = p;
                break;
            }
        }

        if (panelTouched != null)
        {
            _panelsQueue.Remove(panelTouched);

            switch (panelTouched.type)
            {
                case PanelsType.BEFORE_CAMERA_INTRO:
                    // Starts the intro and shows the main canvas only when the next entry is not
                    // another before-intro panel; that one is shown below instead.
                    if (!(_panelsQueue.Count > 0 && _panelsQueue[0].type == PanelsType.BEFORE_CAMERA_INTRO))
                    {
                        if (IntroControl.instance != null)
                        {
                            IntroControl.instance.initIntro();
                        }

                        UIManager.instance.canvas.SetActive(true);
                    }
                    break;

                case PanelsType.AFTER_CAMERA_INTRO:
                    UIManager.instance.canvas.SetActive(true);
                    break;
            }
        }
        
        
        if (_panelsQueue.Count > 0)
        {
            // The next after-intro panel is shown now if the intro is done, or else deferred to
            // IntroControl.
            if (_panelsQueue[0].type == PanelsType.AFTER_CAMERA_INTRO)
            {
                if (IntroControl.instance != null && IntroControl.instance.introFinished)
                {
                    UIManager.instance.canvas.SetActive(true);
                    hideShowPanel(_panelsQueue[0].panel, true);
                }                
                else if(IntroControl.instance != null)
                {
                    IntroControl.instance.panelToShowOnFinish = _panelsQueue[0].panel;
                }

                TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();
            }
            else if(_panelsQueue[0].type == PanelsType.AFTER_DEPLOYING_ONE_TITAN)
            {
                // The panel is only stored on TitanSelectButtonsManager here, not shown.
                TitanSelectButtonsManager.instance.panelInfotoShow = _panelsQueue[0].panel;
            }
            else if(_panelsQueue[0].type == PanelsType.BEFORE_CAMERA_INTRO)
            {
                hideShowPanel(_panelsQueue[0].panel, true);
            }
        }
        else
        {
            finish();
        }
    }


    /// <summary>
    /// Ends the popup sequence and restores the main canvas. It starts battle tutorial 1, 2 or 3
    /// when the level id is that number and the player's normal PvE maps do not yet contain it.
    /// Example: levelId 2 with no key 2 calls StartBattleTutorial02. At most one tutorial starts.
    /// </summary>
    private void finish()
    {
        INFO_POPUP_ON = false;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        UIManager.instance.canvas.SetActive(true);
        UIManager.instance.canvasInfoBattle.SetActive(false);
        TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();

        if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
        {
            TutorialManager.instance.StartBattleTutorial01();
            return;
        }

        if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
        {
            TutorialManager.instance.StartBattleTutorial02();
            return;
        }

        if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
        {
            TutorialManager.instance.StartBattleTutorial03();
        }
    }

    /// <summary>
    /// Adds every id with a positive count to the discovered JSON array and stores it before any
    /// early return, so these turrets do not count as new next time, even on level 1 where no panel
    /// is shown. Example: json ["a"] with {b:1} stores ["a","b"].
    /// </summary>
    private void prepareNewTurretsPanel(ObmelorDictionary<string, int> defenses, JSONArray json, int level)
    {
        foreach (KeyValuePair<string, int> kvp in defenses)
        {
            if(kvp.Value > 0)
                json.Add(kvp.Key);
        }

        // Unlike ShowInfoTacticalPauseOnNextBattle, this does not call PlayerPrefs.Save.
        PlayerPrefs.SetString(_TURRETS_DISCOVERED, json.ToString());

        if (defenses.Count == 0)
            return;

        if (level == 1)
            return;

        int counter = 0;

        // Fills at most two stat panels, taking entries in the dictionary's enumeration order; any
        // further new turrets are skipped.
        foreach (KeyValuePair<string, int> kvp in defenses)
        {
            if (counter >= 2)
                break;

            defensesPanels[counter].SetActive(true);

            DefensesDescriptionClass defDescClass = GameDataManager.Instance.defensesDescritpionData[kvp.Key];

            string fileName = "turrets/thumbs/" + kvp.Key + GameDataManager.Instance.GetPVEModelSuffix(kvp.Key, MegaManagerBattle.LEVEL, MegaManagerBattle.LEVEL_TYPE);
            Texture2D texture = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(fileName, null);
            // If no thumbnail loads, the icon keeps whatever sprite it had before.
            if (texture != null)
            {
                Sprite iconMini = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);

                Image iconMiniGUI = defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Icon").GetComponent<Image>();
                iconMiniGUI.sprite = iconMini;
                iconMiniGUI.SetNativeSize();
            }

            Image attackType = defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("IconAttack").GetComponent<Image>();
            attackType.sprite = SharedImagesManagerEx.Instance.GetAttackType(LocalizationManager.Instance.GetText(defDescClass.type));
            UIHelper.SetNativeSizeEx(attackType, EUIHelperImageSize.NativeSize);
            // Hides the attack icon when no sprite was found for the localized attack type.
            attackType.enabled = attackType.sprite != null;

            defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defDescClass.name);
            defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("TypeEdit").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defDescClass.type);
            defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Desc").GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_description_" + defDescClass.technicalName);
            SetThePower(defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Damage").Find("Grid"), defDescClass.damage);
            SetThePower(defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Range").Find("Grid"), defDescClass.range);
            SetThePower(defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Cadency").Find("Grid"), defDescClass.cadency);
            SetThePower(defensesPanels[counter].transform.Find("PanelDefensesStats").transform.Find("Armor").Find("Grid"), defDescClass.armor);

            counter++;
        }

        if (counter == 0)
            return;


        // Queued after the tactical pause panel when both apply, so it is shown second.
        PanelsType showNewDefensesPanelAAA = new PanelsType();
        showNewDefensesPanelAAA.panel = newDefensesPanel;
        showNewDefensesPanelAAA.type = PanelsType.AFTER_CAMERA_INTRO;
        _panelsQueue.Add(showNewDefensesPanelAAA);
    }

    /// <summary>
    /// Static lookup built on first use and shared by all instances. It maps a rating text to how
    /// many of the four bars stay empty: "VERY HIGH" gives 0, so four bars are filled, and "NONE"
    /// gives 4, so none are filled.
    /// </summary>
    private static Dictionary<string, int> lu;

    /// <summary>
    /// Matching ignores case through ToUpper. Text that is not in the lookup leaves the bars as
    /// they were. grid needs four children, each with Back/Fill.
    /// </summary>
    private void SetThePower(Transform grid, string power)
    {
        string ups = power.ToUpper();
        int code;

        if (lu == null)
        {
            lu = new Dictionary<string, int>(5);
            lu.Add("VERY HIGH", 0);
            lu.Add("HIGH", 1);
            lu.Add("MEDIUM", 2);
            lu.Add("LOW", 3);
            lu.Add("NONE", 4);
        }

        if (lu.TryGetValue(ups, out code))
        {
            // Code n fills the first 4 − n bars. Example: "medium" becomes MEDIUM, code 2, which
            // fills bars 0 and 1 and clears bars 2 and 3.
            switch (code)
            {
                case 0:
                    grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(true);
                    break;

                case 1:
                    grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                    break;

                case 2:
                    grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);

                    break;

                case 3:
                    grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                    grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                    break;

                case 4:
                    grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                    grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Slides the panel's RectTransform to (0, 0) to show it, or to (0, -1500) to hide it, over 0.8
    /// s with an overshoot ease.
    /// </summary>
    public void hideShowPanel(GameObject panel, bool isOn)
    {
        // With two or more titans selected and the titan deployment tutorial key not yet stored,
        // the call does nothing at all, neither showing nor hiding.
        if (GlobalVariables.SELECTED_TITANS.Length >= 2 && !PlayerPrefs.HasKey(ContextTutorials.TITAN_DEPLOYMENT.ToString()))
        {
            return;
        }

        // While a context tutorial is active, a show request falls through to the hide branch and
        // moves the panel off screen.
        if (isOn && TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT)
        {
            INFO_POPUP_ON = true;
            LeanTween.move(panel.GetComponent<RectTransform>(), new Vector2(0f, 0f), 0.8f).setEase(LeanTweenType.easeOutBack);
        }
        else
        {
            GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
            LeanTween.move(panel.GetComponent<RectTransform>(), new Vector2(0f, -1500f), 0.8f).setEase(LeanTweenType.easeOutBack);
        }
    }
}
