/*
 * Drives one titan slot in a hangar screen: it loads the titan model, fills its labels, stars and
 * panels, and handles the repair, assemble, speed-up and claim buttons. PreInit stores the
 * collection data and controller, and Update waits until the controller reports itself initialized
 * and the slot is inside the camera viewport before PostInit builds a max-stats collection titan
 * and calls Init. Behaviour that differs between hangar kinds is delegated to an
 * IChangableHangarVisualizerLogic chosen once in Awake. Button handlers change the shared titan,
 * send a command through CommandManager and finish with RefreshData, so the UI shows the new
 * state.
 */
#region using

using System;
using System.Collections;
using Assets.Scripts.UI.Extensions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

#endregion

public class HangarTitanVisualizer : MonoBehaviour, ITitanVisualizable
{
    public TitanClass titanClass;
    public Transform rootNode;
    public GameObject tankSkeleton;
    public GameObject rangedSkeleton;
    public GameObject supportSkeleton;
    public Material grayEffect;
    public Material normalEffect;
    /// <summary>
    /// Titan whose live state drives the UI and buttons; Init sets it to the collection titan when
    /// Constants.ViewAllCollections is on, otherwise to the one returned by the visualizer logic,
    /// so it can be null.
    /// </summary>
    public Titan titan;
    /// <summary>
    /// Titan built in PostInit from max-stats parts; it supplies the class icon and the stars when
    /// titan is missing or incomplete.
    /// </summary>
    public Titan collectionTitan;
    public Text lblPower;
    public Text lblTitanName;
    public Text lblNameCentered;
    public Image imgClass;
    public GameObject lblDestroyed;
    public Slider lifeProgressBar;
    public PayResourcesButton repairButton;
    public Slider repairProgressBar;
    public PayCreditsButton speedButton;
    public PayCreditsButton assembleSpeedUp;
    public Button claimAssembled;
    public Slider assembleProgressBar;
    public HangarBuilding assembler;
    public PayResourcesButton assembleButton;
    public UINewAcademyPilot pilot;
    public Vector3 tankSize;
    public Vector3 rangedSize;
    public Vector3 supportSize;
    public GameObject repairParticlePrefab;
    public GameObject repairParticleObject;
    public UISkillsPanel skillsPanel;
    public GameObject titanPieceParticle;
    public GameObject stars;
    public Text[] texts;
    public Text lblTimerAssembler;
    public Text lblActionAssembler;
    public Text lblTimerRepair;
    public Text lblActionRepair;
    /// <summary>
    /// Scale last applied to rootNode for this titan class.
    /// </summary>
    public Vector3 titanScale;
    public Transform platform;
    /// <summary>
    /// Filled in Start with the platform's local position.
    /// </summary>
    public Vector3 initialPos;
    public TitanCollectionData collectionData;
    public int collectionId;

    public Transform assembledParticlesTr;

    public Image bgOpen;
    public Image bgClosed;
    public GameObject rootNew;
    public GameObject rootRank;
    public GameObject lblTitanCompleted;
    public GameObject rootData;
    public Color colorNormal;
    public Color colorBest;
    public Color colorWorst;
    public GameObject lights;
    public bool isInCommonHangar = true;

    #region Private Properties
    
    private IHangarController _controller;
    /// <summary>
    /// Stays -1 until SetIndex is called.
    /// </summary>
    private int _index = -1;

    /// <summary>
    /// Snapshot of each renderer's materials taken by StoreInitMaterials, keyed by renderer.
    /// </summary>
    private ObmelorDictionary<MeshRenderer, Material[]> _oldMaterials;
    private Mech _mech;
    private bool _detailed;
    /// <summary>
    /// False until PostInit runs with the slot on screen; RefreshData does nothing while it is
    /// false.
    /// </summary>
    private bool _inited;
    private bool _delayedShow;
    private const float SparkInterval = 1f;
    private const float TimeAlternate = 2f;
    private const string IKey = "";
    private Transform _transform;
    /// <summary>
    /// Timestamp of the last spark, read by ShowSparks to space out particles.
    /// </summary>
    private int _lastSparkTs;

    private Text _speeduBtnText;
    private Text _speeduBtnRepairText;

    /// <summary>
    /// Chosen in Awake from isInCommonHangar; SetIsInCommonHangar changes only the flag and keeps
    /// this instance.
    /// </summary>
    private IChangableHangarVisualizerLogic _visualizerLogic;
    
    /// <summary>
    /// Model loaded through Utils.InstantiateTitan; it and _titanUri are the handle CleanUpTitan
    /// gives back to CachingLoader under _loadTag.
    /// </summary>
    private GameObject _objTitan;
    private string _titanUri;
    private string _loadTag;

    #endregion
    
    /// <summary>
    /// Drops scene references and releases the loaded model, so the cached titan is returned to
    /// CachingLoader when the slot is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        platform = null;
        lblTimerAssembler = null;
        lblActionAssembler = null;
        lblTimerRepair = null;
        lblActionRepair = null;
        lblTitanName = null;
        lblNameCentered = null;
        repairParticlePrefab = null;
        repairParticleObject = null;
        skillsPanel = null;
        titanPieceParticle = null;
        stars = null;
        pilot = null;
        assembleProgressBar = null;
        assembler = null;
        rootNode = null;
        tankSkeleton = null;
        rangedSkeleton = null;
        supportSkeleton = null;
        _controller = null;
        grayEffect = null;
        normalEffect = null;
        titan = null;
        _mech = null;
        lblPower = null;
        lblDestroyed = null;
        lifeProgressBar = null;
        repairButton = null;
        repairProgressBar = null;
        speedButton = null;
        assembleSpeedUp = null;
        rootData = null;
        lights = null;
        
        _visualizerLogic = null;

        CleanUpUtils.CleanUp(ref bgOpen);
        CleanUpUtils.CleanUp(ref bgClosed);
        
        CleanUpUtils.CleanUp(ref texts);
        CleanUpUtils.CleanUp(ref _oldMaterials);
        
        CleanUpUtils.CleanUp(ref imgClass);
        
        CleanUpUtils.CleanUp(ref claimAssembled);
        
        CleanUpTitan();
    }

    /// <summary>
    /// Releases the current model through CachingLoader using the uri and tag it was loaded with.
    /// If the loader no longer exists, the object is only logged. Either way the references are
    /// cleared, so a second call does nothing.
    /// </summary>
    public void CleanUpTitan()
    {
        if (_objTitan != null && CachingLoader.Instance == null)
        {
            DebugUtils.Log("Not deleted: " + _objTitan.name + " tag:  " + _loadTag, Color.red);
        }
        
        if (_objTitan != null && CachingLoader.Instance != null)
        {
            CachingLoader.Instance.Destroy(_titanUri, string.Empty, _loadTag);
        }

        _objTitan = null;
        _titanUri = string.Empty;
    }

    #region Unity Engine and Vizualizable Interface
    private void Awake()
    {
        // The logic is picked from the serialized flag at Awake time; the cast is needed so both
        // branches of the conditional have the interface type.
        _visualizerLogic = isInCommonHangar ? new CommonHangarVisualizerLogic() : (IChangableHangarVisualizerLogic)new ShowOffHangarVisualizerLogic();
        _transform = transform;
        _visualizerLogic.AwakeLogic(this);
    }

    void Start()
    {
        initialPos = platform.localPosition;
    }

    void Update()
    {
        // Nothing runs until PreInit has supplied a controller and that controller is ready.
        if (_controller == null || !_controller.IsInitialized()) { return; }
        if (!_inited)
        {
            // PostInit keeps _inited false while the slot is off screen, so this is retried every
            // frame until the slot scrolls into view.
            PostInit();
        }

        _visualizerLogic.UpdateLogic(this);
        
        UpdatePosition();
    }
    
    private void UpdatePosition()
    {
    }
    
    /// <summary>
    /// Resetting _inited makes the next Update run PostInit again, so calling PreInit re-binds the
    /// slot to new collection data. delayShow is kept for Init, and loadTag is the tag later used
    /// to release the model.
    /// </summary>
    public void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null)
    {
        collectionData = aCollectionData;
        _controller = aController;
        _delayedShow = delayShow;
        _inited = false;
        _loadTag = loadTag;
        _visualizerLogic.PreInitLogic(this);
    }
    #endregion

    /// <summary>
    /// Hides the backgrounds, both name panels (through each label's parent) and the assemble
    /// button.
    /// </summary>
    public void DisableAllUI()
    {
        bgOpen.gameObject.SetActive(false);
        bgClosed.gameObject.SetActive(false);
        lblTitanName.gameObject.transform.parent.gameObject.SetActive(false);
        lblNameCentered.gameObject.transform.parent.gameObject.SetActive(false);
        assembleButton.gameObject.SetActive(false);
    }
    
    public void PostInit()
    {
        // The whole build is skipped while the slot is off screen; Update will call again.
        if (MathHelper.IsInViewport(_transform.position))
        {
            Debug.Log(_transform.position);
            Debug.Log(Camera.main.WorldToViewportPoint(_transform.position));
            _inited = true;
        
            Titan rt = _visualizerLogic.GetTitanRT(this);
        
            // Each of the four parts gets max stats for the collection's class, modification and
            // category, and the attack type is passed as lower-case text.
            PlayerTitanPart pl_arm_left = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
            PlayerTitanPart pl_arm_right = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
            PlayerTitanPart pl_legs = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.LEGS, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
            PlayerTitanPart pl_body = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.BODY, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());

            Titan tmpTitan = new Titan(collectionData.titanClass, false);

            // Each part points back at the titan and the titan points at each part; CheckBonuses
            // runs after all four slots are filled.
            pl_arm_left.titan = tmpTitan;
            pl_arm_right.titan = tmpTitan;
            pl_legs.titan = tmpTitan;
            pl_body.titan = tmpTitan;

            tmpTitan.arm_left = pl_arm_left;
            tmpTitan.arm_right = pl_arm_right;
            tmpTitan.legs = pl_legs;
            tmpTitan.body = pl_body;

            tmpTitan.CheckBonuses();

            // tmpTitan becomes collectionTitan, rt the candidate for titan, depending on
            // Constants.ViewAllCollections.
            Init(tmpTitan, rt, _controller, _delayedShow);
        }
    }

    /// <summary>
    /// Replaces the current model: the old one is released, rootNode's children are destroyed, and
    /// rootNode is scaled by class, where HEALER uses the support size (125 on every axis). The
    /// local position read before the loop is written back afterwards. The new object is parented
    /// under rootNode by Utils.InstantiateTitan and placed at its origin.
    /// </summary>
    public void InstantiateTitan()
    {
        CleanUpTitan();
        
        rangedSize = Vector3.one * 120;
        tankSize = Vector3.one * 140;
        supportSize = Vector3.one * 125;

        Vector3 pos = rootNode.localPosition;
        foreach (Transform t in rootNode)
        {
            Destroy(t.gameObject);
        }

        switch (collectionData.titanClass)
        {
            case TitanClass.RANGED:
                rootNode.transform.localScale = rangedSize;
                titanScale = rangedSize;
                break;
            case TitanClass.TANK:
                rootNode.transform.localScale = tankSize;
                titanScale = tankSize;
              break;
            case TitanClass.SUPPORT:
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
            case TitanClass.HEALER:
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
        }

        rootNode.transform.localPosition = pos;
        
        Utils.InstantiateTitan(rootNode.gameObject, collectionData, out _objTitan, out _titanUri, string.Empty, _loadTag);
        _objTitan.transform.localPosition = Vector3.zero;
    }
    
    /// <summary>
    /// Order matters: titan and collectionTitan must be set before InstantiateTitan and SetPiece,
    /// because SetPiece reads titan.withPilotPower. In ViewAllCollections mode SetClass loads a
    /// skeleton and replaces _mech, and the four parts are then put on it. _controller is assigned
    /// again here before RefreshData.
    /// </summary>
    private void Init(Titan t, Titan rt, IHangarController aController, bool delayShow = false)
    {
        repairButton.gameObject.name = "repairButtonTitan";
        assembler = _visualizerLogic.GetAssembler(this);

        titan = Constants.ViewAllCollections ? t : rt;
        collectionTitan = t;
        InstantiateTitan();
        _mech = _objTitan.GetComponentInChildren<Mech>();
        
        if (Constants.ViewAllCollections)
        {
            SetClass(collectionTitan.titanClass, false);
            SetPiece(TitanArm.NONE, collectionTitan.body);
            SetPiece(TitanArm.NONE, collectionTitan.legs);
            SetPiece(TitanArm.LEFT, collectionTitan.arm_left);
            SetPiece(TitanArm.RIGHT, collectionTitan.arm_right);
        }

        _visualizerLogic.InitSetMaterialsLogic(this, rt);
        
        _controller = aController;

        RefreshData();

        if (TutorialManager.instance.activeBattleTutorial != 0)
        {
            // During an active battle tutorial the child named "Button" is renamed, so it can be
            // found under the tutorial name.
            transform.Find("Button").gameObject.name = "tutTitanButton";
        }

        _visualizerLogic.InitEndLogic(this, delayShow);
    }
    
    /// <summary>
    /// Re-applies materials and panels for the current titan without rebuilding the model, and
    /// always ends without delayed showing.
    /// </summary>
    public void ReInit()
    {
        _visualizerLogic.InitSetMaterialsLogic(this, titan);
        RefreshData();
        _visualizerLogic.InitEndLogic(this, false);
    }

    public void Reset()
    {
    }
    
    public void ShowTitan()
    {
       _mech.gameObject.SetActive(true);
    }

    /// <summary>
    /// In ViewAllCollections mode this returns early, so any earlier snapshot is kept. Otherwise a
    /// fresh dictionary maps every MeshRenderer under rootNode to a copy of its material array.
    /// </summary>
    public void StoreInitMaterials()
    {
        if (Constants.ViewAllCollections)
            return;
        
        _oldMaterials = new ObmelorDictionary<MeshRenderer, Material[]>();
        var meshes = rootNode.GetComponentsInChildren<MeshRenderer>();
        int count = meshes.Length;
        for (int i = 0; i < count; i++)
        {
            MeshRenderer meshRenderer = meshes[i];
            int matLen = meshRenderer.materials.Length;
            var oldMaterial = new Material[matLen];
            for (int j = 0; j < matLen; j++)
            {
                oldMaterial[j] = meshRenderer.materials[j];
            }
            _oldMaterials[meshRenderer] = oldMaterial;
        }
    }

    /// <summary>
    /// Fills labels, badges, stars and panels from titan and collectionData. Before PostInit has
    /// finished it returns at once. A null titan shows power 0, the open background and no pilot.
    /// </summary>
    public void RefreshData()
    {
        if (!_inited) { return; }

        var titanPower = titan == null ? 0 : titan.power;
        lblPower.text = string.Format("{0}", Tools.GetFormatedNumberString(titanPower));
        lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);
        lblNameCentered.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);
        rootRank.gameObject.SetActive(false);
        // The "new" badge and the completed label both depend on the collection id being listed in
        // the player's modifiedCollections. The completed label also needs every piece owned and
        // the titan not yet collected.
        rootNew.gameObject.SetActive(PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id));
        lblTitanCompleted.gameObject.SetActive(titan != null && titan.HasAllPieces() && !titan.collected && PlayerManager.Instance.player.modifiedCollections.Contains(collectionData.id));

        imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(collectionTitan.titanClass);
        UIHelper.SetNativeSizeEx(imgClass, EUIHelperImageSize.NativeSize, 0f, 0f);

        _visualizerLogic.RefreshDataPanelsLogic(this);

        // A titan with every piece is shown as built: it gets pilot, name colour, life panel and
        // the closed background, and a defender also gets the busy label.
        if (titan != null && titan.HasAllPieces())
        {
            if (titan.defender)
            {
                lblDestroyed.SetActive(true);
                lblDestroyed.transform.Find("lblDestroyed").GetComponent<UILocalization>().SetNewTid("tid_busy");
            }
            pilot.gameObject.SetActive(true);
            pilot.Init(titan.pilot == null ? null : titan.pilot.name, null, false, titan);
            SetNameColor();
            _visualizerLogic.SetLifeOuter(this);
            // Stars are the mean of the four part categories counted from 1, e.g. categories 0, 1,
            // 1 and 2 give (1+2+2+3)/4 = 2 stars.
            var s = (int)titan.body.titanPart.titanCategory + 1
                    + ((int)titan.legs.titanPart.titanCategory + 1)
                    + ((int)titan.arm_left.titanPart.titanCategory + 1)
                    + ((int)titan.arm_right.titanPart.titanCategory + 1);

            Utils.ChangeStars(stars, s / 4f);
        }
        else
        {
            // Same average, taken from the max-stats collection titan when the player's titan is
            // missing or incomplete.
            var s = (int)collectionTitan.body.titanPart.titanCategory + 1
                    + ((int)collectionTitan.legs.titanPart.titanCategory + 1)
                    + ((int)collectionTitan.arm_left.titanPart.titanCategory + 1)
                    + ((int)collectionTitan.arm_right.titanPart.titanCategory + 1);

            Utils.ChangeStars(stars, s / 4f);
            pilot.gameObject.SetActive(false);
        }
        bgClosed.gameObject.SetActive(titan != null && titan.HasAllPieces());
        bgOpen.gameObject.SetActive(titan == null || !titan.HasAllPieces());
    }

    /// <summary>
    /// Name colour depends on the pilot's titan lists: the bad list is checked first, so an id in
    /// both lists shows colorWorst. Without titan or pilot the colour is normal.
    /// </summary>
    public void SetNameColor()
    {
        if (titan == null || titan.pilot == null)
        {
            lblTitanName.color = colorNormal;
        }
        else if (titan.pilot.pilotData.badTitans.Contains(titan.titanData.id))
        {
            lblTitanName.color = colorWorst;
        }
        else if (titan.pilot.pilotData.goodTitans.Contains(titan.titanData.id))
        {
            lblTitanName.color = colorBest;
        }
        else
        {
            lblTitanName.color = colorNormal;
        }
    }

    /// <summary>
    /// Each flag turns exactly one panel element on or off; the visualizer logic decides the
    /// combination.
    /// </summary>
    public void SetPanelsState(bool lifeProgressBarFlag, bool repairButtonFlag, bool repairProgressBarFlag, bool lblDestroyedFlag,
        bool speedButtonFlag, bool assembleSpeedUpFlag, bool assembleProgressBarFlag, bool claimAssembledFlag, bool assembleButtonFlag)
    {
        
        lifeProgressBar.gameObject.SetActive(lifeProgressBarFlag);
        repairButton.gameObject.SetActive(repairButtonFlag);
        repairProgressBar.gameObject.SetActive(repairProgressBarFlag);
        lblDestroyed.SetActive(lblDestroyedFlag);
        speedButton.gameObject.SetActive(speedButtonFlag);
        assembleSpeedUp.gameObject.SetActive(assembleSpeedUpFlag);
        assembleProgressBar.gameObject.SetActive(assembleProgressBarFlag);
        claimAssembled.gameObject.SetActive(claimAssembledFlag);
        assembleButton.gameObject.SetActive(assembleButtonFlag);
    }

    /// <summary>
    /// A spark is only spawned when more than SparkInterval (1) has passed between now and the last
    /// stored spark time. The stored time comes from Utils.GetTimestamp, not from now.
    /// </summary>
    public void ShowSparks(int now)
    {
        if (now - _lastSparkTs > SparkInterval)
        {
            _mech.CreateRandomParticle(titanPieceParticle);
            _lastSparkTs = Utils.GetTimestamp();
        }
    }

    public Mech GetMech()
    {
        return _mech;
    }

    /// <summary>
    /// SetUpSpeedupBtnText must be called first to supply the Text this writes to.
    /// </summary>
    public void SetSpeedupBtnString(string data)
    {
        _speeduBtnText.text = data;
    }
    
    public void SetUpSpeedupBtnText(Text text, TextAnchor aligment = TextAnchor.MiddleCenter)
    {
        _speeduBtnText = text;
        _speeduBtnText.alignment = aligment;
    }

    public void SetSpeedupRepairBtnString(string data)
    {
        _speeduBtnRepairText.text = data;
    }

    /// <summary>
    /// Keeps the Text for SetSpeedupRepairBtnString and sets its alignment, centered by default.
    /// </summary>
    public void SetUpSpeedupRepairBtnText(Text text, TextAnchor aligment = TextAnchor.MiddleCenter)
    {
        _speeduBtnRepairText = text;
        _speeduBtnRepairText.alignment = aligment;
    }

    /// <summary>
    /// Fraction of full armor, e.g. armor 250 of 1000 gives 0.25 on the bar.
    /// </summary>
    public void SetLife()
    {
        lifeProgressBar.value = titan.armor / (float)titan.stats.armor;
    }
    
    /// <summary>
    /// The button values are only touched when the titan has a repair cost.
    /// </summary>
    public void SetRepairCost()
    {
        var repairCost = titan.repairCost;
        if (repairCost != null)
        {
            _visualizerLogic.SetRepairCostButtonValues(this, repairCost);
        }
    }

    public void GrayMesh(bool repairing)
    {
    }

    public void NormalMesh()
    {
    }

    /// <summary>
    /// Seconds left are rounded up to whole minutes: 61 seconds count as 2. At or under the
    /// SPEEDUP_FREE global the repair ends at once; above it a speed-up popup opens with
    /// repairCost[2] and FinishSpeedUpRepairButCheck as its callback.
    /// </summary>
    public void SpeedupRepairPressed()
    {
        int timeleft = titan.endRepairTs - Utils.GetTimestamp();
        SoundManager.instance.PlayClick();

        if (Mathf.CeilToInt(timeleft / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
        {
            FinishSpeedUpRepair();
        }
        else
        {
            PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpRepairButCheck, titan.endRepairTs,
                titan.repairCost[2]);
        }
    }

    /// <summary>
    /// Adds up the time of every speed-up item used in the popup, in minutes times 60, e.g. two
    /// uses of a 15-minute item take 1800 seconds off endRepairTs. If that reaches now the repair
    /// finishes, otherwise only the shortened end time is sent to the server.
    /// </summary>
    private void FinishSpeedUpRepairButCheck()
    {
        int money = 0;

        foreach (var keyvalue in PopupSpeedUpItems.SPEED_UPS_USED)
        {
            for (int index = 0; index < keyvalue.Value; index++)
            {
                money += GameDataManager.Instance.speedUps[keyvalue.Key].time*60;
            }
        }

        titan.endRepairTs -= money;
        if (titan.endRepairTs <= Utils.GetTimestamp())
        {
            FinishSpeedUpRepair();
        }
        else
        {
            CommandManager.Instance.SendTitanSpeedupRepairCommand(titan);
        }
    }

    /// <summary>
    /// Completes the repair locally, sends the speed-up command and redraws.
    /// </summary>
    private void FinishSpeedUpRepair()
    {
        titan.SpeedupRepair();
        CommandManager.Instance.SendTitanSpeedupRepairCommand(titan);
        RefreshData();
    }
    
    public void SetClass(TitanClass tc, bool delay)
    {
        titanClass = tc;
        LoadSkeleton(delay);
    }

    /// <summary>
    /// Destroys rootNode's current children, scales rootNode for the class and loads that class's
    /// skeleton prefab, with HEALER sharing the support skeleton and size. _mech switches to the
    /// skeleton's Mech, which is generated for the class.
    /// </summary>
    private void LoadSkeleton(bool delay)
    {
        rangedSize = Vector3.one * 120;
        tankSize = Vector3.one * 140;
        supportSize = Vector3.one * 125;
        foreach (Transform t in rootNode)
        {
            Destroy(t.gameObject);
        }
        GameObject tmp = null;
        switch (titanClass)
        {
            case TitanClass.RANGED:
                tmp = rangedSkeleton;
                rootNode.transform.localScale = rangedSize;
                titanScale = rangedSize;
                break;
            case TitanClass.TANK:
                tmp = tankSkeleton;
                rootNode.transform.localScale = tankSize;
                titanScale = tankSize;
                break;
            case TitanClass.SUPPORT:
                tmp = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
            case TitanClass.HEALER:
                tmp = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
        }

        GameObject skeleton = ObjectsInstantiator.LoadObject(tmp);

        skeleton.transform.SetParent(rootNode);
        // With delay the skeleton is parked 1000 units to the left and brought back by Delay after
        // one second.
        skeleton.transform.localPosition = delay ? Vector3.left *1000f: Vector3.zero;
        skeleton.transform.localScale = Vector3.one;
        skeleton.transform.localRotation = Quaternion.Euler(0, 180, 0);
        _mech = skeleton.GetComponent<Mech>();
        _mech.Generate_Mech_Structure(titanClass);
        if (delay)
        {
            StartCoroutine(Delay(skeleton.transform));
        }
    }

    private IEnumerator Delay(Transform t)
    {
        yield return new WaitForSeconds(1);
        t.localPosition = Vector3.zero;
    }

    /// <summary>
    /// A null part is not applied, but the idle animation still starts. Unless _detailed is set,
    /// the power label switches to the titan's power with pilot, so titan must not be null here.
    /// </summary>
    public void SetPiece(TitanArm arm, PlayerTitanPart ptp)
    {
        if (ptp != null)
        {
            _mech.SetPiece(arm, ptp);
        }
        StartCoroutine(StartAnimation());
        if (!_detailed)
        {
            lblPower.text = Tools.GetFormatedNumberString(titan.withPilotPower);
        }
    }

    /// <summary>
    /// The random wait of up to one second staggers the idle start, so titans do not animate in
    /// step. It expects an Animator on rootNode's first child.
    /// </summary>
    public IEnumerator StartAnimation()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 1f));
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
    }

    public void StopAnimation()
    {
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
    }

    /// <summary>
    /// Forwards the click to the hangar controller with this slot's object.
    /// </summary>
    public void Clicked()
    {
        _controller.TitanPanelPressed(gameObject);
    }

    /// <summary>
    /// Does nothing while the repair button is hidden. If resources for repairCost[0] and [1] are
    /// short, the no-resources popup gets this method as its retry callback. Otherwise the
    /// resources are paid first. A titan at zero armor starts a timed repair, any other titan is
    /// repaired at once, and the player data is saved.
    /// </summary>
    public void RepairPressed()
    {
        if (!repairButton.gameObject.activeSelf) return;
        int currentAmount1;
        int currentAmount2;
        int currentAmount3;
        if (!PlayerManager.Instance.player.ResourcesAvailable(titan.repairCost[0], titan.repairCost[1], 0,
            out currentAmount1, out currentAmount2, out currentAmount3))
        {
            PopupManager.Instance.ShowPopupNoResources(currentAmount1, currentAmount2,
                RepairPressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        Utils.CreateResourcesParticles(titan.repairCost[0], titan.repairCost[1], 0, repairButton.gameObject);

        PlayerManager.Instance.player.RemoveResources(titan.repairCost[0], titan.repairCost[1], 0, "titan_" + titan.uid, "repair");

        MegaManager.Instance.UpdateTopBar();

        if (titan.armor == 0)
        {
            titan.StartRepairing();
        }
        else
        {
            titan.ImmediateRepair();
        }

        RefreshData();
        SoundManager.instance.playSound(Sounds.SID_REPAIR);
        PlayerManager.Instance.player.SaveData();
    }

    /// <summary>
    /// Same rule as the repair speed-up, using the assembly finish time titan.collect and cost[3]
    /// as the popup price.
    /// </summary>
    public void SpeedupAssemblePressed()
    {
        int timeleft = titan.collect - Utils.GetTimestamp();

        if (Mathf.CeilToInt(timeleft / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
        {
            FinishSpeedUpAssemble();
        }
        else
        {
            PopupManager.Instance.ShowSpeedUp(SpeedUpType.ASSAMBLE, FinishSpeedUpAssembleButCheck, titan.collect,
                titan.cost[3]);
        }
    }

    /// <summary>
    /// Takes the summed speed-up seconds off titan.collect. If the new time is already past, the
    /// assembly finishes; otherwise the new time is sent.
    /// </summary>
    private void FinishSpeedUpAssembleButCheck()
    {
        int money = 0;
        
        foreach (var keyvalue in PopupSpeedUpItems.SPEED_UPS_USED)
        {
            for (int index = 0; index < keyvalue.Value; index++)
            {
                money += GameDataManager.Instance.speedUps[keyvalue.Key].time*60;
            }
        }
        
        titan.collect -= money;
        if (titan.collect <= Utils.GetTimestamp())
        {
            FinishSpeedUpAssemble();
        }
        else
        {
            CommandManager.Instance.SendCollectionSpeedupCommand(titan);
        }
    }

    private void FinishSpeedUpAssemble()
    {
        titan.SpeedupAssembler();
        CommandManager.Instance.SendCollectionSpeedupCommand(titan);
        RefreshData();
        SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED);
    }

    /// <summary>
    /// Classes outside the player's allowed list are refused with an alert. After CalculateCost,
    /// cost[1] and cost[2] must be affordable, with this method as the popup's retry callback.
    /// Assembly starts and is reported before the resources are removed at the end.
    /// </summary>
    public void AssembleButtonPressed()
    {
        if (!PlayerManager.Instance.player.allowedClasses.Contains(titan.titanClass))
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_titan_class_not_allowed"), LocalizationManager.Instance.GetText("tid_assembler_not_allowed_" + titan.titanClass.ToString().ToLower()));
            return;
        }

        titan.CalculateCost();
        int currentAmount1;
        int currentAmount2;
        int currentAmount3;

        if (!PlayerManager.Instance.player.ResourcesAvailable(titan.cost[1], titan.cost[2], 0,
            out currentAmount1, out currentAmount2, out currentAmount3))
        {
            PopupManager.Instance.ShowPopupNoResources(currentAmount1, currentAmount2, AssembleButtonPressed);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        
        SoundManager.instance.playSound(Sounds.SID_BUTTON_ASSEMBLE);

        titan.StartAssembling();

        AnalyticsManager.Instance.Assemble(titan);
        
        CommandManager.Instance.SendCollectionStartCommand(titan);
        RefreshData();

        // The speed-up tutorial starts only if it has not been seen, at least two titans are
        // completed, the player holds speed-up item 2, and the rounded minutes left exceed twice
        // the free speed-up limit.
        if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.SPEEDUPS.ToString().ToLower()))
        {
            if (PlayerManager.Instance.player.completedTitans.Count >= 2)
            {
                if (PlayerManager.Instance.player.speedUps[2] > 0)
                {
                    int timeleft = titan.collect - Utils.GetTimestamp();

                    if (Mathf.CeilToInt(timeleft / 60f) > GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt * 2)
                    {
                        assembleSpeedUp.gameObject.name = "tut_speedup_assemble_button";
                        TutorialManager.instance.StartSpeedupTut();
                    }
                }
            }
        }

        PlayerManager.Instance.player.RemoveResources(titan.cost[1], titan.cost[2], 0, "collection_" + titan.uid + "_" + titan.withPilotPower, "assemble");
        MegaManager.Instance.UpdateTopBar();
    }

    /// <summary>
    /// Claims the finished titan and tells the server. During a tutorial the controller returns
    /// home first. Bars and panels are refreshed and the data saved before the victory animation
    /// plays.
    /// </summary>
    public void ClaiMAssemblePressed()
    {
        titan.ClaimAssembled();
        CommandManager.Instance.SendCollectionClaimCommand(titan);

        if (TutorialManager.instance.active)
        {
            _controller.HomePressed();
        }
        
        MainMenuController.Instance.RefreshBars();
        RefreshData();
        PlayerManager.Instance.player.SaveData();
        
        SoundManager.instance.PlayClick();
        
        DoClaimAnimation();
    }

    /// <summary>
    /// Plays the victory trigger on the model's Animator at normal speed and spawns the assembled
    /// effect under assembledParticlesTr, which is destroyed after 4 seconds.
    /// </summary>
    private void DoClaimAnimation()
    {
        var anim = rootNode.GetChild(0).GetComponent<Animator>();
        
        anim.speed = 1;
        anim.SetTrigger("IsVictory");
        
        var stuff = ObjectsInstantiator.LoadObject(SharedEffectsManager.Instance.titanAssembledFx);
        var t = stuff.transform;
        t.SetParent(assembledParticlesTr);
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        Destroy(stuff, 4);
    }

    public void PilotPressed()
    {
        _visualizerLogic.PilotPressedOuter(this, _controller);
    }
    
    /// <summary>
    /// Renames the slot and its assemble, speed-up and claim buttons to the names the mini tutorial
    /// looks for.
    /// </summary>
    public void PrepareForMiniTutorial()
    {
        name = "TutorialHangarTitanVisualizer";
        assembleButton.name = "TutorialAssembleButton";
        assembleSpeedUp.name = "TutorialSpeedupAssembleButton";
        claimAssembled.name = "TutorialClaimAssembleButton";
    }

    public void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch)
    {
        // do nothing
    }

    public bool IsInCommonHangar()
    {
        return isInCommonHangar;
    }

    public void SetIsInCommonHangar(bool isInCommonHangar)
    {
        this.isInCommonHangar = isInCommonHangar;
    }

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int i)
    {
        _index = i;
    }

    public void SetLoadTag(string loadTag)
    {
        _loadTag = loadTag;
    }

    public TitanCollectionData GetCollectionData()
    {
        return collectionData;
    }

    public Titan GetTitan()
    {
        return titan;
    }

    /// <summary>
    /// Live check of the current position, with the same test PostInit uses before building.
    /// </summary>
    public bool IsInViewport()
    {
        return MathHelper.IsInViewport(_transform.position);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Transform GetTransform()
    {
        return _transform;
    }
}
