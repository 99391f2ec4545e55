/*
 * Runs the main menu screen: it opens and closes building panels, the forge, the market, the
 * battle and PvP panel, rankings, options and the time box, and it hands off to other scenes
 * through the loading panel's callbacks. On Start it picks a landing screen from static exit
 * flags, loads any stored checkpoint, starts context tutorials and shows pending popups. Panel
 * switches fade and scale with LeanTween, apart from the return to the menu, which uses iTween.
 * All panel switches share MainMenuStaticVariables.inMainMenu, MegaManager's callerPanel and
 * currentPlayerBuilding, and the camera culling bit for the menu particles.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Set when the battle panel is built in BattlePressed and cleared in BattleClosePressed;
    /// GoToPVPPressed and CreatetdPvPProfile open it, so it has to be assigned before they run.
    /// </summary>
    private PVPManager _pvpManager;
    public PVPManager PVPManager{
        get{
            return _pvpManager;
        }
    }

    /// <summary>
    /// Awake assigns this on every instance, so the last one to wake wins; OnDestroy clears it only
    /// if it still points to the dying instance.
    /// </summary>
    private static MainMenuController _instance;
    public static MainMenuController Instance{
        get{
            return _instance;
        }
    }

    /// <summary>
    /// The back panel is moved to this child index under renderCanvas each time a building opens,
    /// which fixes its draw order among the canvas's other children.
    /// </summary>
    private const int BackPanelDefaultSiblingIndex = 4;
    private const string HangarPanelName = "HangarPanel";

    const float backAlpha = 1.0f;

    /// <summary>
    /// Stays active while a building is open: it is scaled up, faded and moved off screen by
    /// MoveOutMain, then put back at the origin by ReturnToMainMenu.
    /// </summary>
    public RectTransform mainPanel;
    public RectTransform[] buildingPanels;
    public BuildingButton[] buildingButtons;
    public bool initialized=false;

    public OfferBar offerBar;
    public TimeBoxBar timeBoxBar;
    public MainMenuBar forgeBar;
    public GameObject rootForgeBadge;
    public Text lblForgeBadge;

    public Canvas renderCanvas;
    public Canvas norenderCanvas;

    public GameObjectHolder backPanelPrefab;
    public GameObjectHolder forgePrefab;
    public GameObjectHolder battlePanelPrefab;

    public RankingPanel rankingPanel;
    public FactionsBuildingButton factionButton;
    public GameObjectHolder marketPrefab;

    /// <summary>
    /// The forge and market controllers are kept so that HomePressed can send Home to whichever one
    /// is open; each is set to null when it closes.
    /// </summary>
    private NewForgeController _forgeController;
    private GameObject _battlePanel;
    private MarketController _marketController;

    /// <summary>
    /// Image of the back panel, taken from the first Image under the loaded container;
    /// ReturnToMainMenu fades it out and DeactivateBackPanel releases it.
    /// </summary>
    private Image _backPanel;

    /// <summary>
    /// Drops the references held on this instance; the back panel and both arrays go through
    /// CleanUpUtils, and the rest are set to null.
    /// </summary>
    void OnDestroy()
    {
        mainPanel = null;
        loadingPanel = null;
        optionsController = null;
        forgeBar = null;
        renderCanvas = null;
        norenderCanvas = null;
        rankingPanel = null;
        factionButton = null;
        _marketController = null;
        _pvpManager = null;
        _forgeController = null;
        _battlePanel = null;
        lblForgeBadge = null;
        rootForgeBadge = null;
        offerBar = null;
        timeBoxBar = null;
        timeBoxController = null;

        CleanUpUtils.CleanUp(ref _backPanel);
        CleanUpUtils.CleanUp(ref buildingButtons);
        CleanUpUtils.CleanUp(ref buildingPanels);

        // The check keeps a newer instance, already registered by its own Awake, from being wiped.
        if (_instance==this)
        {
            _instance=null;
        }
    }

    void Awake(){
        _instance = this;
    }

    void Start()
    {
        // ShowParticles waits with WaitForSeconds, which runs on scaled time, so a timeScale left
        // at 0 would stall it.
        Time.timeScale=1;

		Debug.Log ("CheckPoint: " + PlayerManager.Instance.player.checkPoint);
		// Runs before Init, so any tutorial checkpoint is restored before the bars and buttons are
		// built.
		LoadCheckPoint ();

        Init();
        MainMenuStaticVariables.inMainMenu = true;
        rankingPanel.gameObject.SetActive(false);

        optionsController.gameObject.SetActive(false);
        timeBoxController.gameObject.SetActive(false);

        bool particles = true;

        // Static exit flags pick the landing screen: PvP panel, rankings, academy or hangar. Each
        // flag is cleared when it is used, so it acts once. particles stays true only for the
        // plain menu, and only that case starts the particle coroutine and clears
        // currentPlayerBuilding.
        if (GlobalVariables.PvP.EXIT_TARGET==PvPExitTarget.PVP_PANEL)
        {
            GlobalVariables.PvP.EXIT_TARGET=PvPExitTarget.NULL;
            GoToPVP();
            particles=false;
            MegaManager.Instance.currentPlayerBuilding=null;
        }else if (GlobalVariables.PvP.EXIT_TARGET==PvPExitTarget.RANKINGS)
        {
            GlobalVariables.PvP.EXIT_TARGET=PvPExitTarget.NULL;
            GoToRankings();
            particles=false;
            MegaManager.Instance.currentPlayerBuilding=null;
        }else if(GlobalVariables.PvP.EXIT_TARGET==PvPExitTarget.NULL)
        {
           if(GlobalVariables.Map.GO_TO_ACADEMY)
           {
                GlobalVariables.Map.GO_TO_ACADEMY=false;
                OpenAcademy();
                particles=false;
           }else if (GlobalVariables.Map.GO_TO_HANGAR)
           {
               GlobalVariables.Map.GO_TO_HANGAR = false;
               // Set before GoToHangar so the hangar panel sees the flag when it is opened.
               HangarController.DELAY_SHOW = true;
               GoToHangar();
               particles = false;
           }else{
                particles=true;
                StartCoroutine(ShowParticles(0.35f));
                MegaManager.Instance.currentPlayerBuilding=null;
           }
        }

        // Chat is shown only while the battle tutorial is ACTIVE; this runs only when the plain
        // menu was the landing screen.
        if(particles)
        {
            if(TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE)
            {
                ChatManager.Instance.Show();
            }else{
                ChatManager.Instance.Hide();
            }
        }

        MegaManager.Instance.topBar.UpdateTrophies(particles);

        // The currency tutorial needs no level-up popup on screen, the battle tutorial ACTIVE,
        // currency not yet in contextTutorials (compared in lowercase), a session number of at
        // least 3, and key 5 present in the NORMAL PvE maps.
        if(!PopupManager.Instance.popupLevelUpRewards.gameObject.activeSelf && TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE &&
           !PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.CURRENCY.ToString().ToLower()) &&
           TutorialManager.instance.sessionNumber >= 3 &&
           PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5) &&
           TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE
          )
        {
            TutorialManager.instance.StartCurrencyTut();
            RefreshBars();
        }
        if(!PopupManager.Instance.popupLevelUpRewards.gameObject.activeSelf && TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE &&
           !PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.DEFENSE.ToString().ToLower()) &&
           PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel>0
          )
        {
            // The session in which the defense tutorial starts is saved so the alliance tutorial
            // below can wait for a later session.
            PlayerPrefs.SetInt(ContextTutorials.DEFENSE.ToString(),TutorialManager.instance.sessionNumber);
            TutorialManager.instance.StartDefenseTut();
            RefreshBars();
        }
        // Runs only after defense is done and only when the saved session is lower than the
        // current one. Example: defense shown in session 4 makes session 5 the earliest for the
        // alliance tutorial.
        if(!PopupManager.Instance.popupLevelUpRewards.gameObject.activeSelf && TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE &&
           PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.DEFENSE.ToString().ToLower()) &&
           !PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ALLIANCES_MAIN.ToString().ToLower()) &&
           PlayerPrefs.GetInt(ContextTutorials.DEFENSE.ToString())<TutorialManager.instance.sessionNumber
          )
        {
            TutorialManager.instance.StartAllianceMMTut();
            RefreshBars();
        }

        // Unlock popups, the PvP disconnect alert and the goals popup appear only when no
        // tutorial, mini tutorial or context tutorial is running. Each unlock flag is cleared when
        // its popup shows.
        if(!TutorialManager.instance.active && TutorialManager.instance.activeMiniTutorial==MiniTutorialCheckPoints.NULL && TutorialManager.instance.activeContextTutorial==ContextTutorials.COUNT)
        {
            if(MainMenuStaticVariables.SHOW_DEFENSE_UNLOCKED_POPUP){
                MainMenuStaticVariables.SHOW_DEFENSE_UNLOCKED_POPUP=false;
                PopupManager.Instance.ShowPopupUnlocked("tid_title_unlocked","tid_unlocked_defense_description");
            }
            if(MainMenuStaticVariables.SHOW_FACTIONS_UNLOCKED_POPUP){
                MainMenuStaticVariables.SHOW_FACTIONS_UNLOCKED_POPUP=false;
                PopupManager.Instance.ShowPopupUnlocked("tid_title_unlocked_factions","tid_unlocked_factions_description");
            }

            // Without a crash last time, a stored PvP match triggers the disconnect alert, and
            // that alert's callback opens the goals popup. After a crash the stored match is
            // discarded and the goals popup opens at once.
            if(!ConnectionManager.Instance.crashedLastTime){
                if(Utils.CheckStoredPVP())
                    PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_pvp_disconnected_title"),LocalizationManager.Instance.GetText("tid_pvp_disconnected_desc"),GoalsManager.instance.InitNextGoalsPopup);
                else
                    GoalsManager.instance.InitNextGoalsPopup();
            }else{
                Utils.CleanStorePVP();
                GoalsManager.instance.InitNextGoalsPopup();
            }
        }
        // The key is written once, the first time the defense building is above level 0; later
        // runs find it and skip.
        if(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel>0 && !PlayerPrefs.HasKey("activateSent"))
        {
            PlayerPrefs.SetInt("activateSent",1);
        }

        // Runs last so the level-up popup is only checked after the tutorials above had their
        // chance to start.
        CheckLevelConsitancy();
    }

	/// <summary>
	/// The checkpoint is restored once, and two writes prevent a repeat: the player's checkPoint
	/// becomes -777, which the first test skips, and DONT_LOAD_CHECKPOINT is set.
	/// </summary>
	public void LoadCheckPoint()
	{
		if (PlayerManager.Instance.player.checkPoint != -777 && !MainMenuStaticVariables.DONT_LOAD_CHECKPOINT) {
			TutorialManager.instance.checkPointsManager.CheckCheckPoint(PlayerManager.Instance.player.checkPoint);
			PlayerManager.Instance.player.checkPoint = -777;
			MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = true;
		}
	}

    /// <summary>
    /// Shows the level-up reward when the local level is ahead of levelServerSide, and only when no
    /// tutorial of any kind is running. A server level of 0 or less counts as 1. Example: Level 5
    /// with server level 2 shows ShowLevelUpReward(5, 3); with server level 0 it shows (5, 4).
    /// </summary>
    public void CheckLevelConsitancy()
    {
        if(TutorialManager.instance.active || TutorialManager.instance.activeBattleTutorial != BattleTutorialCheckPoints.NULL || TutorialManager.instance.activeContextTutorial!=ContextTutorials.COUNT)
            return;
        int currentLevel = PlayerManager.Instance.player.Level;
        int oldLevel = PlayerManager.Instance.player.levelServerSide;
        if(oldLevel<=0)
            oldLevel=1;
        if(currentLevel > oldLevel)
        {
            PopupManager.Instance.ShowLevelUpReward(currentLevel,currentLevel-oldLevel,UpdateLevels);
        }
    }
    /// <summary>
    /// Callback of the reward popup; copying Level into levelServerSide makes the next
    /// CheckLevelConsitancy find no gap, so the reward is not shown twice.
    /// </summary>
    private void UpdateLevels()
    {
        PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
    }
    void Update()
    {
        // The R key sends the game back to the menu through ConnectionManager, checked on every
        // frame.
        if (Input.GetKeyDown(KeyCode.R))
        {
            ConnectionManager.Instance.BackToMenu();
        }
    }


    /// <summary>
    /// With multi-touch off, OpenForge and OpenMarket still reject a second touch through their
    /// touchCount checks.
    /// </summary>
    public void Init () 
    {
        Input.multiTouchEnabled = false;
        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.ShowResources();
        MegaManager.Instance.topBar.ShowPlayerInfo();
        MegaManager.Instance.UpdateTopBar();
        InitBuildingButtons();
        RefreshBars();
        SSonic.Instance.Init();
	}

    /// <summary>
    /// Null slots in buildingButtons are skipped; RefreshBars calls this again, so the button state
    /// is rebuilt on each refresh.
    /// </summary>
    public void InitBuildingButtons()
    {
        foreach (BuildingButton choppo in buildingButtons)
        {
            if (choppo != null)
            {
                choppo.Init();
            }
        }
    }

    /// <summary>
    /// Searches inactive children too and uses the first HangarController found; if there is none
    /// it returns null. Otherwise it returns the RectTransform of the first NewAssemblerController
    /// under that hangar.
    /// </summary>
    public RectTransform GetAssemblerPanel()
    {
        HangarController[] hangarContainers = this.GetComponentsInChildren<HangarController>(true);
        HangarController currentHangarContainer = (hangarContainers != null && hangarContainers.Length>0) ? hangarContainers[0] : null;
        if (currentHangarContainer==null)
            return null;

        NewAssemblerController[] assemblerController = currentHangarContainer.GetComponentsInChildren<NewAssemblerController>(true);
        return assemblerController[0].GetComponent<RectTransform>();
    }

	/// <summary>
	/// Opens the panel of the first button whose type matches, fetched with
	/// GetPanel(renderCanvas.transform, true). If no button matches, nothing happens.
	/// </summary>
	public void BuildingButtonClicked(BuildingType buildingType)
	{
		foreach (BuildingButton baton in buildingButtons)
		{
			if (baton!=null && baton.buildingType == buildingType)
			{
                BuildingButtonClicked(buildingType,baton.GetPanel(renderCanvas.transform,true));
                return;
			}
		}
    }

    /// <summary>
    /// A second finger on screen cancels the call. The forge is loaded through CachingLoader and
    /// parented to renderCanvas, not to mainPanel, so it draws above the menu.
    /// </summary>
    public void OpenForge()
    {
        if(Input.touchCount > 1)
            return;
        MainMenuStaticVariables.inMainMenu = false;
        HideParticles();
        MegaManager.Instance.topBar.HidePlayerInfo();

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        _forgeController = GenericSingleton<CachingLoader>.Instance.Load(forgePrefab).GetComponent<NewForgeController>();
        _forgeController.Init();
        _forgeController.transform.SetParent(renderCanvas.transform,false);
    }

    /// <summary>
    /// Undoes OpenForge: it restores the main menu flag, brings the particles back after 0.1 s,
    /// switches the top bar back to player info and releases the cached forge prefab.
    /// </summary>
    public void CloseForge() 
    {
        MainMenuStaticVariables.inMainMenu = true;
        StartCoroutine(ShowParticles(0.1f));
        MegaManager.Instance.topBar.HideSimpleInfo();
        MegaManager.Instance.topBar.HideBuildingInfo();
        MegaManager.Instance.topBar.ShowPlayerInfo();
        _forgeController = null;
        GenericSingleton<CachingLoader>.Instance.Destroy(forgePrefab);
        Instance.RefreshBars();
    }

    /// <summary>
    /// Opens a building over the menu. It loads the back panel, points callerPanel and
    /// currentPlayerBuilding at the building, then swaps panels: the main panel fades and grows to
    /// 1.35 before moving off screen, while the building panel grows from 0.65 to 1 after a 0.1 s
    /// delay. With instant set, every step lands on its end value at once.
    /// </summary>
    public void BuildingButtonClicked(BuildingType buildingType,RectTransform buildingPanel,bool instant = false)
    {
        MainMenuStaticVariables.inMainMenu = false;
        MegaManager.Instance.callerPanel = buildingPanel.GetComponent<MenuPanelController>();

        //background panel
        GameObject backPanelContainer = GenericSingleton<CachingLoader>.Instance.Load(backPanelPrefab);
        backPanelContainer.transform.SetParent(renderCanvas.transform,false);
        // Placed at a fixed sibling index so the back panel draws behind the building panel, which
        // is later parented to the same canvas.
        backPanelContainer.transform.SetSiblingIndex(BackPanelDefaultSiblingIndex);
        _backPanel = backPanelContainer.GetComponentsInChildren<Image>(true)[0];
        backPanelContainer = null;
        if (!instant)
        {
            // The alpha starts at 0 so the fade starts from invisible instead of flashing at full
            // opacity for a frame.
            _backPanel.GetComponent<CanvasGroup>().alpha = 0;
            _backPanel.gameObject.SetActive(true);
            StartCoroutine(_backPanel.GetComponent<CanvasGroupFader>().StartFade(1.0f, 0, ANIMATION_SPEED, DELAY_APPEAR));
        }
        else
        {
            _backPanel.GetComponent<CanvasGroup>().alpha = 1;
            _backPanel.gameObject.SetActive(true);
        }


        BuildingData building = GameDataManager.Instance.GetBuildingByType(buildingType);
        MegaManager.Instance.currentPlayerBuilding=PlayerManager.Instance.GetBuildingByBuldingType(buildingType);
        MegaManager.Instance.topBar.SetBuildingInfo(building,MegaManager.Instance.currentPlayerBuilding);
        buildingPanel.SetParent(renderCanvas.transform,false);
        // The main panel's scale is reset first, so the tween always grows it from 1 to 1.35 even
        // if an earlier switch left it at another scale.
        mainPanel.localScale=Vector3.one;
        buildingPanel.localScale = Vector3.one;
        buildingPanel.gameObject.SetActive(true);

        if(buildingPanel.GetComponent<MenuPanelController>())
        {
            buildingPanel.GetComponent<MenuPanelController>().Init();
        }
        MegaManager.Instance.callerPanel.initialized=true;
        if (!instant)
        {
            CanvasGroupFader mainFader = mainPanel.GetComponent<CanvasGroupFader>();
            StartCoroutine(mainFader.StartFade(0, 1.0f, ANIMATION_SPEED, FAKE_CONST));

            // PANNEL_ANIMATION_TIME is 1/6 s, so the main panel reaches 1.35 in about 0.167 s and
            // is then moved off screen and its 3D content unloaded.
            LeanTween.scale( mainPanel, Vector3.one * (1+PERCENT_PANNEL),PANNEL_ANIMATION_TIME).setEase(LeanTweenType.linear).setOnComplete( () =>{
                MoveOutMain(mainPanel);
            });
        }
        else
        {
            CanvasGroup mainGroup = mainPanel.GetComponent<CanvasGroup>();
            mainGroup.alpha = 0;
            MoveOutMain(mainPanel);
        }
        buildingPanel.gameObject.SetActive(true);
        buildingPanel.anchoredPosition3D=Vector3.zero;
        // Starts at 1 - 0.35 = 0.65 so the incoming panel grows while the outgoing main panel
        // grows past full size.
        buildingPanel.localScale=Vector3.one*(1-PERCENT_PANNEL);

        if (!instant)
        {
            CanvasGroupFader fader = buildingPanel.GetComponent<CanvasGroupFader>();
            // The completion callback gets the panel as an object through setOnCompleteParam,
            // which is why SetSize takes an object and casts it.
            LeanTween.scale( buildingPanel, Vector3.one, PANNEL_ANIMATION_TIME ).setEase(LeanTweenType.linear).setDelay(DELAY_APPEAR).setOnComplete(SetSize).setOnCompleteParam(buildingPanel);

            StartCoroutine(fader.StartFade(1.0f, 0, ANIMATION_SPEED, DELAY_APPEAR));
        }
        else
        {
            buildingPanel.localScale = Vector3.one;
            SetSize(buildingPanel);
            CanvasGroup panelGroup = buildingPanel.GetComponent<CanvasGroup>();
            panelGroup.alpha = 1;
        }

        HideParticles();

        initialized = true;
        ChatManager.Instance.Hide();
    }

    /// <summary>
    /// Casts the object passed by LeanTween back to a RectTransform and pins the panel at the
    /// anchor origin after the scale tween ends.
    /// </summary>
    private void SetSize(object buildingPanel)
    {
        RectTransform buildingPanelRt = (RectTransform)buildingPanel;
        buildingPanelRt.anchoredPosition3D=Vector3.zero;
    }

    /// <summary>
    /// If dontShowParticles is set, this run does nothing and clears the flag, so it cancels one
    /// show. After the delay, particles come back only if the menu is still the active screen, so a
    /// panel opened during the wait keeps them hidden.
    /// </summary>
    public IEnumerator ShowParticles(float delay) 
    {                                                                            
        if (dontShowParticles)
        {
            dontShowParticles = false;
            yield break;
        }
        yield return new WaitForSeconds(delay);

        if (MainMenuStaticVariables.inMainMenu)
        {
            // Turning on the MainMenuParticles layer bit in the camera's culling mask makes that
            // layer render again; HideParticles clears the same bit.
            Camera.main.cullingMask |= (1 << LayerMask.NameToLayer("MainMenuParticles"));
            factionButton.ShowFlag();
        }

        yield return null;
	}

    /// <summary>
    /// Unlike ShowParticles this acts at once, with no delay or check, so every screen that covers
    /// the menu calls it.
    /// </summary>
    public void HideParticles() 
    {                                                                                                                       
        factionButton.HideFlag();
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("MainMenuParticles"));
    }

    /// <summary>
    /// Swaps one building panel for another without passing through the menu; the back panel and
    /// main panel are left untouched. The local values match the class constants: the old panel
    /// fades and grows to 1.35 in 1/6 s and is then deactivated, while the new panel grows from
    /// 0.65 to 1 after 0.1 s.
    /// </summary>
    public void FromMenuToMenu(BuildingType buildingType,RectTransform buildingPanel,RectTransform oldPanel)
    {
        // OnExit runs before callerPanel is reassigned, while the old panel is still the current
        // one.
        oldPanel.GetComponent<MenuPanelController>().OnExit();

        float animationSpeed = 6f;
        float delayTime = 0.1f;
        float scalePercent = 0.35f;

        MegaManager.Instance.callerPanel = buildingPanel.GetComponent<MenuPanelController>();

        BuildingData building = GameDataManager.Instance.GetBuildingByType(buildingType);
        MegaManager.Instance.currentPlayerBuilding = PlayerManager.Instance.GetBuildingByBuldingType(buildingType);
        MegaManager.Instance.topBar.SetBuildingInfo(building,MegaManager.Instance.currentPlayerBuilding);
        buildingPanel.localScale=Vector3.one;

        if(buildingPanel.GetComponent<MenuPanelController>())
        {
            buildingPanel.GetComponent<MenuPanelController>().Init();
        }
        MegaManager.Instance.callerPanel.initialized=true;


        CanvasGroupFader oldFader = oldPanel.GetComponent<CanvasGroupFader>();

        StartCoroutine(oldFader.StartFade(0, 1.0f, animationSpeed, FAKE_CONST));

        oldPanel.localScale=Vector3.one;
        LeanTween.scale( oldPanel, Vector3.one * (1+scalePercent),1f/animationSpeed).setEase(LeanTweenType.linear).setOnComplete( () =>{
                MoveOut(oldPanel);
            });


        buildingPanel.gameObject.SetActive(true);
        buildingPanel.localPosition=Vector3.zero;
        buildingPanel.localScale=Vector3.one*(1-scalePercent);
        LeanTween.scale( buildingPanel, Vector3.one, 1f/animationSpeed).setEase(LeanTweenType.linear).setDelay(delayTime);



        initialized = true;
    }

    /// <summary>
    /// The caller panel's HomePressed returns whether the top bar's building info should go away;
    /// the forge gets Home first, and the market gets it only when no forge is open.
    /// </summary>
    public void HomePressed()
    {
        PopupManager.Instance.CheckCurrentPopup();
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        if(MegaManager.Instance.callerPanel!=null && MegaManager.Instance.callerPanel.HomePressed())
        {
            MegaManager.Instance.topBar.DeactivateBuildingInfo();
        }

        // Shows the rate popup at most once: it needs the trigger key set and the shown key
        // absent. Writing ShowedRatePopup and deleting the trigger stops any repeat.
        if(PlayerPrefs.HasKey("ShowedRatePopupTrigger") && !PlayerPrefs.HasKey("ShowedRatePopup") &&
                TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE &&
                TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT
            )
        {
            PlayerPrefs.SetString("ShowedRatePopup","1");
            PlayerPrefs.DeleteKey("ShowedRatePopupTrigger");
            PopupManager.Instance.ShowRatePopup();
        }

        if (_battlePanel != null && _battlePanel.activeSelf ) 
        {
            BattleClosePressed();
        }

        if (_forgeController!=null) 
        {
            _forgeController.HomePressed();
        }
        else if (_marketController!=null)
        {
            _marketController.ClosePressed();
        }
    }

    /// <summary>
    /// Moves the panel to (5000, 5000) so it leaves the view but stays active; ReturnToMainMenu
    /// moves it back by setting localPosition to zero.
    /// </summary>
    public void MoveOutMain(RectTransform panel)
    {
        panel.anchoredPosition=Vector2.one*5000;
        if (panel.GetComponent<MenuPanelController>()!=null)
        {
            panel.GetComponent<MenuPanelController>().Unload3D();
        }
    }
    /// <summary>
    /// Also called by name from iTween's oncomplete in ReturnToMainMenu, so renaming it or changing
    /// its parameter breaks that callback without a compile error.
    /// </summary>
    public void MoveOut(RectTransform panel)
    {
        if (panel.GetComponent<MenuPanelController>()!=null)
        {
            panel.GetComponent<MenuPanelController>().Unload3D();
        }
        panel.gameObject.SetActive(false);
    }

    public void Init3D(RectTransform panel)
    {
        panel.GetComponent<MenuPanelController>().Init3D();
    }

    /// <summary>
    /// PANNEL_ANIMATION_TIME is 1/6.0, about 0.167 s. PERCENT_PANNEL gives 1.35 for an outgoing
    /// panel and 0.65 for an incoming one, and FAKE_CONST is the zero delay used when a panel fades
    /// out.
    /// </summary>
    private const float ANIMATION_SPEED = 6.0f;
    private const float DELAY_APPEAR    = 0.1f;
    private const float FAKE_CONST      = 0.0f;
    private const float PANNEL_ANIMATION_TIME = 1/ANIMATION_SPEED;
    private const float PERCENT_PANNEL = 0.35f;

    /// <summary>
    /// Completion callback of the back panel fade in ReturnToMainMenu; it drops the reference and
    /// releases the cached back panel prefab.
    /// </summary>
    public void DeactivateBackPanel(){
        _backPanel = null;
        GenericSingleton<CachingLoader>.Instance.Destroy(backPanelPrefab);
    }

    /// <summary>
    /// Reverses BuildingButtonClicked with iTween. The main panel comes back at the origin and
    /// shrinks from 1.35 to 1 after 0.1 s, while the building panel shrinks from 1 to 0.65 and is
    /// then deactivated by MoveOut. The method also resets the building state, the top bar, chat
    /// and the particles.
    /// </summary>
    public void ReturnToMainMenu(RectTransform panel)
    {
        CanvasGroupFader mainFader = mainPanel.GetComponent<CanvasGroupFader>();
        StartCoroutine(mainFader.StartFade(1.0f, 0, ANIMATION_SPEED, DELAY_APPEAR));

        if (_backPanel!=null) {
            StartCoroutine(_backPanel.GetComponent<CanvasGroupFader>().StartFade(0.0f, 1, ANIMATION_SPEED,DELAY_APPEAR ,DeactivateBackPanel));
        }

        mainPanel.localPosition=Vector3.zero;
        mainPanel.localScale=Vector3.one*(1+PERCENT_PANNEL);

        Hashtable mainTable = new Hashtable();
        mainTable.Add("scale",(Vector3.one*(1.0f)));
        mainTable.Add("speed",ANIMATION_SPEED);
        mainTable.Add("delay",DELAY_APPEAR);
        mainTable.Add("easetype",iTween.EaseType.linear);
        iTween.ScaleTo(mainPanel.gameObject,mainTable);

        panel.anchoredPosition3D=Vector3.zero;
        panel.localScale = Vector3.one;

        Hashtable panelTable = new Hashtable();
        panelTable.Add("scale",Vector3.one*(1-PERCENT_PANNEL));
        panelTable.Add("speed",ANIMATION_SPEED);
        panelTable.Add("easetype",iTween.EaseType.linear);
        // iTween finds oncomplete by name on oncompletetarget, here this object, and passes the
        // panel as the single argument.
        panelTable.Add("oncomplete","MoveOut");
        panelTable.Add("oncompletetarget",gameObject);
        panelTable.Add("oncompleteparams",panel);
        iTween.ScaleTo(panel.gameObject,panelTable);

        MainMenuStaticVariables.inMainMenu = true;

        StartCoroutine(ShowParticles(0.2f));

        RefreshBars();

        // Clearing callerPanel here makes HomePressed skip the panel call until another building
        // opens.
        MegaManager.Instance.currentPlayerBuilding=null;
        MegaManager.Instance.topBar.currentBuilding=null;
        MegaManager.Instance.callerPanel=null;
        if (TutorialManager.instance.active)
        {
            MegaManager.Instance.topBar.DeactivateBuildingInfo();
        }
        SoundManager.instance.PlayClick(ButtonClicks.BACK);

        if(TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE)
        {
            ChatManager.Instance.Show();
        }else{
            ChatManager.Instance.Hide();
        }

        MegaManager.Instance.topBar.HideLeftInfo();
        MegaManager.Instance.topBar.ShowPlayerInfo();

        //Find on other buildings
        for (int i = 0, imax = buildingButtons.Length; i < imax; i++)
        {
            BuildingButton baton = buildingButtons[i];
            if (baton != null && baton.GetPanel(null, false) == panel)
            {
                baton.ReleasePanel();
            }
        }
    }

    public void FromForgeToAssembler()
    {
    }

    public void FromAssemblerToForge()
    {
    }

    public void GoToStore()
    {
    }

    /// <summary>
    /// Relies on index 3 of buildingPanels being the battle panel; the panel is opened with the
    /// animation, since instant is not passed.
    /// </summary>
    public void GoToBattle()
    {
        BuildingButtonClicked(BuildingType.BATTLE,buildingPanels[3]);
    }

    /// <summary>
    /// Loading runs in two stages. The first showHide ends in onCompletedLoadingDefenseScreen,
    /// which sets SHOW_ON_LOAD and a new callback and shows the panel again; that second pass ends
    /// in goToEditorScene.
    /// </summary>
    public void LoadDefenseEditor()
    {
        UILoadingPanelControl.instance.callback = onCompletedLoadingDefenseScreen;
        UILoadingPanelControl.instance.showHide(true);
    }

    void onCompletedLoadingDefenseScreen()
    {
        UILoadingPanelControl.SHOW_ON_LOAD=true;
        Time.timeScale=1;
        UILoadingPanelControl.instance.callback = goToEditorScene;
        UILoadingPanelControl.instance.showHide(true);
    }

    public void goToEditorScene()
    {
        // Loads the DefenseEditor scene by name, then starts the device's activity indicator.
        Application.LoadLevel("DefenseEditor");
        Handheld.StartActivityIndicator();
    }

    public void LoadBattleFromTutorialEnd()
    {
        TutorialManager.instance.active=false;
        HideParticles();
        // Takes only the first titan in the dictionary's enumeration order as the whole battle
        // selection, then stops.
        foreach (Titan tata in PlayerManager.Instance.player.titans.Values)
        {
            GlobalVariables.SELECTED_TITANS=new Titan[]{tata};
            break;
        }
        UIAndCreationControl.CURRENT_LOADED_LEVEL="1";
        {
            JSONClass maps = (JSONClass)GameDataManager.Instance.singleMap[GlobalVariables.Map.PVE_MODE];
            {
                JSONClass data = maps["1"].AsObject;
                {
                    // Uses the level-1 generator data for the current PvE mode and sets
                    // runPvEStartCommand, so the tutorial's battle starts on level 1.
                    LevelGeneratorData levelData = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][1];
                    GlobalVariables.ruinLevelGenerationData = levelData;
                    TutorialManager.instance.runPvEStartCommand = true;
                    AnalyticsManager.Instance.BattleStart(1,GlobalVariables.SELECTED_TITANS,GlobalVariables.ruinLevelGenerationData.maxTitans);
                    CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
                    UILoadingPanelControl.SHOW_ON_LOAD=true;
                    UILoadingPanelControl.instance.callback = goToBattle;
                    UILoadingPanelControl.instance.showHide(true);
                }
            }
        }
    }

    /// <summary>
    /// During the tutorial the flow hands over to TutorialManager. Otherwise the loading panel ends
    /// in goToMap, and the top bar's building references are cleared.
    /// </summary>
    public void LoadBattle()
    {
        HideParticles();
        CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
        if(TutorialManager.instance.active)
        {
            TutorialManager.instance.GoToLoginThenToMapRadar();
        }else{
            MainMenuStaticVariables.inMainMenu = false;

            UILoadingPanelControl.SHOW_ON_LOAD=true;
            UILoadingPanelControl.instance.callback = goToMap;
            UILoadingPanelControl.instance.showHide(true);
    	    MegaManager.Instance.topBar.currentBuilding=null;
            MegaManager.Instance.topBar.currenetPlayerBuilding=null;
        }
    }

    /// <summary>
    /// Both scene jumps set the same state first: the menu flag off, the UI camera clearing depth
    /// only, and the sound manager's pre-load call.
    /// </summary>
    void goToMap()
    {
        MainMenuStaticVariables.inMainMenu = false;
        CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("RadarScene");
    }
    void goToBattle()
    {
        MainMenuStaticVariables.inMainMenu = false;
        CameraManager.Instance.mainUICamera.clearFlags = CameraClearFlags.Depth;
        SoundManager.instance.CallBeforeLoadLevel();
        ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
    }

    /// <summary>
    /// Rebuilds the buttons, the forge bar, the offer and time box bars, and the forge badge. The
    /// offer and time box bars show only while the battle tutorial is ACTIVE.
    /// </summary>
    public void RefreshBars()
    {
        InitBuildingButtons();
        forgeBar.Init();

        object[] res = PlayerManager.Instance.player.GetCurrentOffer();
        if(res!=null){
            bool canShowOffer = TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE;
            offerBar.gameObject.SetActive(canShowOffer);
            if(canShowOffer){
                // GetCurrentOffer returns a five-slot array read by position: slot 0 is the offer
                // type as an int, 4 a string, 1 a JSONClass, 2 an int and 3 is passed on as it is.
                offerBar.Init((OfferTypes)(int)res[0],(string)res[4],(JSONClass)(res[1]),(int)res[2],res[3]);
            }
        }else{
            offerBar.gameObject.SetActive(false);
        }

        TimeBoxData t = GameDataManager.Instance.GetCurrentTimeBox();
        if(t==null){
            timeBoxBar.gameObject.SetActive(false);
        }else{
            bool canShowTimeBox = TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE;
            timeBoxBar.gameObject.SetActive(canShowTimeBox);

            if(canShowTimeBox){
                timeBoxBar.Init(t);
            }
        }

        // Sums the forge's free counts. Example: values 2, 0 and 1 give a badge of "3"; a sum of 0
        // hides the badge.
        int totalFree = 0;
        foreach (int free in PlayerManager.Instance.player.forge.free.Values)
        {
            totalFree += free;
        }

        lblForgeBadge.text = totalFree.ToString();
        rootForgeBadge.gameObject.SetActive(totalFree > 0 && TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE);
    }

    public void GoToRankings()
    {
        ShowRanking();
    }

    /// <summary>
    /// Order matters: BattlePressed builds the battle panel and sets _pvpManager, which
    /// GoToPVPPressed then opens.
    /// </summary>
    public void GoToPVP()
    {
        BattlePressed();
        GoToPVPPressed();
    }

    public void GoToHangar()
    {
        BuildingButtonClicked(BuildingType.HANGAR);
    }

    //BATTLE PANEL START
    public void BattlePressed()
    {
        MegaManager.Instance.topBar.HidePlayerInfo();

        MainMenuStaticVariables.inMainMenu = false;

        if (TutorialManager.instance.active)
        {
            GoToMapPressed();
        }
        else
        {
            MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_battle_type"));
            _battlePanel = GenericSingleton<CachingLoader>.Instance.Load(battlePanelPrefab);
            _battlePanel.GetComponent<BattlePanelController>().Init(GoToMapPressed, GoToPVPPressed, null);
            _battlePanel.transform.SetParent(mainPanel.transform, false);
            _battlePanel.SetActive(true);
            _battlePanel.GetComponent<BattleTypePanel>().Init();
            _pvpManager = _battlePanel.GetComponent<PVPManager>() as PVPManager;
            _pvpManager.PreOpen();
            HideParticles();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            // The PvP tutorial starts once the alliances tutorial is in contextTutorials and PvP
            // is not yet there.
            if(PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ALLIANCES.ToString().ToLower()) && 
               !PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.PVP.ToString().ToLower())
              ){
                TutorialManager.instance.StartPvpTut();
            }
        }
    }
    /// <summary>
    /// Without the ProfileCreated key, a profile popup comes first and CreatetdPvPProfile opens PvP
    /// from its result.
    /// </summary>
    public void GoToPVPPressed()
    {
        if (!PlayerPrefs.HasKey("ProfileCreated"))
        {
            PopupManager.Instance.ShowPopupCreateProfile(CreatetdPvPProfile);
        }else{
            MegaManager.Instance.topBar.HideSimpleInfo();
            _pvpManager.Open();
        }

    }

    /// <summary>
    /// Callback of the profile popup; PvP opens only when the flag is true, and otherwise nothing
    /// changes.
    /// </summary>
    public void CreatetdPvPProfile(bool really)
    {
        if (really)
        {
            MegaManager.Instance.topBar.HideSimpleInfo();
            _pvpManager.Open();
        }

    }

    public void GoToMapPressed()
    {
        LoadBattle();
    }

    /// <summary>
    /// Releases the battle panel through CachingLoader, clears the top bar's back button action and
    /// restores the menu state.
    /// </summary>
    public void BattleClosePressed()
    {
        StartCoroutine(ShowParticles(0.1f));
        _pvpManager = null;
        _battlePanel = null;
        MainMenuStaticVariables.inMainMenu = true;
        MegaManager.Instance.topBar.primeryBackButtonAction=null;
        GenericSingleton<CachingLoader>.Instance.Destroy(battlePanelPrefab, true, true);
        MegaManager.Instance.topBar.ShowPlayerInfo();
    }
    // BATTLE PANEL END

    public void ShowRanking()
    {
        MainMenuStaticVariables.inMainMenu = false;
        HideParticles();
        rankingPanel.gameObject.SetActive(true);
        rankingPanel.Init();
    }

    /// <summary>
    /// While the battle panel is still up, closing rankings only hides the ranking panel, so the
    /// menu stays inactive and the particles stay hidden.
    /// </summary>
    public void RankingClosePressed()
    {
        if (_battlePanel==null || !_battlePanel.activeSelf ) 
        {
            StartCoroutine(ShowParticles(0.1f));
            MegaManager.Instance.topBar.ShowPlayerInfo();
            MainMenuStaticVariables.inMainMenu = true;
        }

        rankingPanel.gameObject.SetActive(false);
    }

    public void OpenOpponents() 
    {
        BattlePressed();
        GoToPVPPressed();
    }

    /// <summary>
    /// Refreshes the image of each non-null building button.
    /// </summary>
    public void RefreshImages()
    {
        foreach (BuildingButton eggs in buildingButtons)
        {
            if(eggs != null)
            {
                eggs.SetImage();
            }
        }
    }

    /// <summary>
    /// Same guard and menu exit as OpenForge, except the market is parented to mainPanel and
    /// activated before Init.
    /// </summary>
    public void OpenMarket()
    {
        if(Input.touchCount > 1)
            return;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        MainMenuStaticVariables.inMainMenu = false;
        HideParticles();
        MegaManager.Instance.topBar.HidePlayerInfo();

        _marketController = GenericSingleton<CachingLoader>.Instance.Load(marketPrefab).GetComponent<MarketController>();
        _marketController.transform.SetParent(mainPanel.transform,false);
        _marketController.gameObject.SetActive(true);
        _marketController.Init();
    }

    /// <summary>
    /// Undoes OpenMarket, and its final steps match CloseForge: the particles return after 0.1 s
    /// and the top bar goes back to player info.
    /// </summary>
    public void CloseMarket()
    {
        MainMenuStaticVariables.inMainMenu = true;
        _marketController = null;
        GenericSingleton<CachingLoader>.Instance.Destroy(marketPrefab);
        StartCoroutine(ShowParticles(0.1f));
        MegaManager.Instance.topBar.HideSimpleInfo();
        MegaManager.Instance.topBar.ShowPlayerInfo();
    }

    public void OpenHangar()
    {
        BuildingButtonClicked(BuildingType.HANGAR);
    }

    /// <summary>
    /// Plays the click itself before opening, unlike OpenHangar.
    /// </summary>
    public void OpenAcademy()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        BuildingButtonClicked(BuildingType.ACADEMY);
    }

    /// <summary>
    /// Sets chat visibility by the battle tutorial state before forwarding to the messages view.
    /// </summary>
    public void OpenMessageCenter()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        if(TutorialManager.instance.activeBattleTutorial == BattleTutorialCheckPoints.ACTIVE)
        {
            ChatManager.Instance.Show();
        }else{
            ChatManager.Instance.Hide();
        }
        ChatManager.Instance.MessagesPressed();
    }

    public GameObject rootAttacksBadge;
    public Text attacksBadgeText;

    /// <summary>
    /// Shows the count on the badge, and the badge is visible only when the count is above 0: 0
    /// hides it, 3 shows "3".
    /// </summary>
    public void SetCurrentAttacks(int currentAttacks)
    {
        attacksBadgeText.text = currentAttacks.ToString();
        rootAttacksBadge.gameObject.SetActive(currentAttacks > 0);
    }

    public GameObject loadingPanel;

    public bool rewardsForgeShowed;

    /// <summary>
    /// The loading panel grows from 0.65 to 1 in about 0.167 s after a 0.1 s delay while fading in.
    /// The button is handed on to LoadingPanelLoaded when the scale finishes.
    /// </summary>
    public void StartLoading(BuildingButton but)
    {
        loadingPanel.gameObject.SetActive(true);
        RectTransform tr = loadingPanel.GetComponent<RectTransform>();

        CanvasGroupFader fader = loadingPanel.GetComponent<CanvasGroupFader>();

        tr.anchoredPosition3D=Vector3.zero;
        tr.localScale = Vector3.one*(1-PERCENT_PANNEL);

        LeanTween.scale( loadingPanel, Vector3.one, PANNEL_ANIMATION_TIME ).setEase(LeanTweenType.linear).setDelay(DELAY_APPEAR).setOnComplete(LoadingPanelLoaded).setOnCompleteParam(but);

        StartCoroutine(fader.StartFade(1.0f, 0, ANIMATION_SPEED, DELAY_APPEAR));

        HideParticles();
    }

    /// <summary>
    /// Sets the final scale, then waits another DELAY_APPEAR before asking the button to open its
    /// building instantly, about 0.37 s after StartLoading.
    /// </summary>
    public void LoadingPanelLoaded(object but)
    {
        RectTransform tr = loadingPanel.GetComponent<RectTransform>();
        tr.localScale=Vector3.one;

        BuildingButton butto = (BuildingButton)but;

        LeanTween.delayedCall(DELAY_APPEAR,butto.OpenBuildingInstant);
    }

    public void HideLoading()
    {
        loadingPanel.gameObject.SetActive(false);
    }

    public OptionsController optionsController;

    /// <summary>
    /// Hides the top bar, particles and chat while options are open; HideOptions restores them and
    /// brings the particles back after 0.35 s.
    /// </summary>
    public void ShowOptions()
    {
        MegaManager.Instance.topBar.Hide();
        optionsController.gameObject.SetActive(true);
        optionsController.Init();
        HideParticles();
        ChatManager.Instance.Hide();
    }

    public void HideOptions()
    {
        MegaManager.Instance.topBar.Show();
        ChatManager.Instance.Show();
        MegaManager.Instance.topBar.ShowPlayerInfo();
        optionsController.gameObject.SetActive(false);
        StartCoroutine(ShowParticles(0.35f));
    }

    public TimeBoxController timeBoxController;
    /// <summary>
    /// One-shot flag read at the start of ShowParticles: a set flag makes the next run return at
    /// once and clears it.
    /// </summary>
    public bool dontShowParticles = false;

    /// <summary>
    /// Sets dontShowParticles so the next ShowParticles run does nothing; a run already waiting on
    /// its delay has passed that check and is not stopped.
    /// </summary>
    public void ShowTimeBox()
    {
        MegaManager.Instance.topBar.Hide();
        timeBoxController.gameObject.SetActive(true);
        timeBoxController.Init();
        dontShowParticles = true;
        HideParticles();
        ChatManager.Instance.Hide();
    }

    /// <summary>
    /// The flag is cleared before ShowParticles starts, so this call does show the particles after
    /// 0.35 s.
    /// </summary>
    public void HideTimeBox()
    {
        MegaManager.Instance.topBar.Show();
        ChatManager.Instance.Show();
        MegaManager.Instance.topBar.ShowPlayerInfo();
        dontShowParticles = false;
        timeBoxController.gameObject.SetActive(false);
        StartCoroutine(ShowParticles(0.35f));
    }
    
    /// <summary>
    /// Opens the email composer with the subject and body built by PlayerManager and nothing in the
    /// two null slots.
    /// </summary>
    public void FeedbackPressed()
    {
        string subject,body;
        
        subject = PlayerManager.Instance.GetFeedbackSubject() ;
        body	= PlayerManager.Instance.GetFeedbackBody();
        
        NativeToolbox.MessagingKit.ShowEmailComposer("support@game-helpdesk.example",null,null,subject,body);
    }

}
