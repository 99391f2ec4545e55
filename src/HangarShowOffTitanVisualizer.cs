/*
 * Shows one titan collection type inside the show-off hangar. Init builds a reference titan with
 * the collection's maximum stats and pairs it with the enemy player's titan of the same type, if
 * the enemy has one. The enemy titan is what gets displayed, except in ViewAllCollections mode,
 * where the reference titan is shown and its model is built. The panel stays active only when the
 * enemy owns that titan with all pieces. RefreshData fills the labels, status badge, pilot box and
 * stars, and Update grows the model as the panel nears the screen center.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class HangarShowOffTitanVisualizer : MonoBehaviour, ITitanVisualizable {
    public TitanClass titanClass;

    public Transform rootNode;

    public GameObject tankSkeleton;

    public GameObject rangedSkeleton;

    public GameObject supportSkeleton;

    private HangarShowOffController controller;

    public Material grayEffect;

    public Material normalEffect;

    /// <summary>
    /// Titan being displayed: the enemy's titan, or the reference titan in ViewAllCollections mode.
    /// It may be null.
    /// </summary>
    public Titan titan;

    /// <summary>
    /// Reference titan built from the collection's maximum stats. Its power is the right-hand
    /// number of the power label.
    /// </summary>
    public Titan collectionTitan;

    private Mech mech;

    public Text lblTitanLevel;

    public Text lblPower;

    public Text lblTitanName;

    public Image imgClass;

    public GameObject lblDestroyed;

    public HangarBuilding assembler;

    public Image imgPilot;

    public Image pilotFrame;

    public GameObject noPilot;

    public GameObject pilotInfo;

    public Text pilotName;

    public Text pilotLevel;

    public Image imgMedal;

    public Vector3 tankSize;

    public Vector3 rangedSize;

    public Vector3 supportSize;

    public GameObject repairParticlePrefab;

    public GameObject repairParticleObject;

    public UISkillsPanel skillsPanel;

    public GameObject titanPieceParticle;

    public GameObject stars;
    public Image background;
    public Text[] texts;

    /// <summary>
    /// Key into GameDataManager.titanTypes that Init uses to look up collectionData.
    /// </summary>
    public int collectionId;

    bool detailed = false;

    // Assembling bubble
    public Text lblTimerAssembler;
    public Text lblActionAssembler;
    // Repairing bubble
    public Text lblTimerRepair;
    public Text lblActionRepair;
    /// <summary>
    /// Base model scale for the current class, set by LoadSkeleton. Update scales from it up to 1.2
    /// times.
    /// </summary>
    public Vector3 titanScale;

    public Transform platform;
    /// <summary>
    /// Platform position captured in Start and written back every Update frame.
    /// </summary>
    public Vector3 initialPos;
    public TitanCollectionData collectionData;

    private int lastSparkTs = 0;

    float timeAlternate = 2;
    float sparkInterval = 1.0f;

    private void OnDestroy() {
        platform = null;

        lblTimerAssembler = null;
        lblActionAssembler = null;
        lblTimerRepair = null;
        lblActionRepair = null;
        lblTitanName = null;
        repairParticlePrefab = null;
        repairParticleObject = null;
        skillsPanel = null;
        titanPieceParticle = null;
        stars = null;
        noPilot = null;
        pilotInfo = null;
        pilotName = null;
        pilotLevel = null;
        assembler = null;

        rootNode = null;
        tankSkeleton = null;
        rangedSkeleton = null;
        supportSkeleton = null;
        controller = null;
        grayEffect = null;
        normalEffect = null;
        titan = null;
        mech = null;
        lblTitanLevel = null;
        lblPower = null;
        lblDestroyed = null;

        CleanUpUtils.CleanUp(ref background);
        CleanUpUtils.CleanUp(ref texts);
        CleanUpUtils.CleanUp(ref imgPilot);
        CleanUpUtils.CleanUp(ref imgClass);
        CleanUpUtils.CleanUp(ref pilotFrame);
    }


    // Use this for initialization
    void Start () {
        initialPos = platform.localPosition;
    }
	
	// Update is called once per frame
	void Update () {
        // Does nothing until Init has attached a controller and that controller is initialized.
        if (controller == null || !controller.initialized)
            return;

        var nowTs = Utils.GetTimestamp();

        var panelScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.GetChild(0).position);
        var distance = panelScreenPos.x - Screen.width / 2f;
        // t is 1 at the screen center and falls to 0 at 300 pixels away or more. For example, a
        // panel 150 pixels off center gives t = 0.5 and a model scale of 1.1 times titanScale.
        var t = 1f - Mathf.Clamp(Mathf.Abs(distance) / 300f, 0, 1f);
        var y = initialPos.y;
        var newScale = Vector3.Lerp(titanScale, titanScale * 1.2f, t);
        platform.localPosition = new Vector3(initialPos.x, y, initialPos.z);
        rootNode.transform.localScale = newScale;
    }
    
    public void Init(TitanCollectionData aCollectionData, HangarShowOffController aController, bool delayShow = false) {
        // collectionData is looked up by this component's collectionId. The enemy titan is found
        // under that id as a string key, and is null if the enemy doesn't own it.
        collectionData = GameDataManager.Instance.titanTypes[collectionId];
        var playerTitan = HangarShowOffController.enemyPlayer.titans.ContainsKey(collectionData.id.ToString()) ? HangarShowOffController.enemyPlayer.titans[collectionData.id.ToString()] : null;

        // Builds four max-stat parts, points each at one new titan and attaches them, then runs
        // CheckBonuses once all four are in place.
        var leftArm = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var rightArm = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.ARM, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var legs = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.LEGS, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var body = PlayerTitanPart.CreateCloudTitanMaxStats(TitanPartType.BODY, collectionData.titanClass, collectionData.modification, collectionData.category, collectionData.attackType.ToString().ToLower());
        var cachedTitan = new Titan(collectionData.titanClass, false);
        leftArm.titan = cachedTitan;
        rightArm.titan = cachedTitan;
        legs.titan = cachedTitan;
        body.titan = cachedTitan;
        cachedTitan.arm_left = leftArm;
        cachedTitan.arm_right = rightArm;
        cachedTitan.legs = legs;
        cachedTitan.body = body;
        cachedTitan.CheckBonuses();

        Init(cachedTitan, playerTitan, aController, delayShow);
    }

    public void Init(Titan t, Titan rt, HangarShowOffController aController, bool delayShow = false) {
        assembler = (HangarBuilding)HangarShowOffController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);

        // Outside ViewAllCollections titan is rt, which is null when the enemy lacks this type;
        // RefreshData's preview branch covers that case.
        titan = Constants.ViewAllCollections ? t : rt;
        collectionTitan = t;

        mech = GetComponentInChildren<Mech>();
        // Only ViewAllCollections rebuilds the skeleton and attaches the reference parts here;
        // otherwise mech is whatever Mech already sits among the children.
        if (Constants.ViewAllCollections) {
            SetClass(collectionTitan.titanClass, false);
            SetPiece(TitanArm.NONE, collectionTitan.body);
            SetPiece(TitanArm.NONE, collectionTitan.legs);
            SetPiece(TitanArm.LEFT, collectionTitan.arm_left);
            SetPiece(TitanArm.RIGHT, collectionTitan.arm_right);
        }

        // The panel shows only when the enemy owns this titan with all pieces. The check uses rt
        // even in ViewAllCollections mode.
        gameObject.SetActive(rt != null && rt.HasAllPieces());
        controller = aController;

        RefreshData();
    }

    public void RefreshData() {
        // Level is the integer average of the four part levels: 3 + 4 + 4 + 5 = 16 gives 4, and 3
        // + 3 + 3 + 4 = 13 gives 3. Power shows actual over maximum, with 0 when no titan is
        // shown.
        var power = titan != null ? titan.power : 0;
        if (titan != null && titan.HasAllPieces())
            lblTitanLevel.text = ((titan.body.level + titan.legs.level + titan.arm_left.level + titan.arm_right.level) / 4).ToString();
        else
            lblTitanLevel.text = "0";
        lblPower.text = string.Format("{0}/{1}", Tools.GetFormatedNumberString(power), Tools.GetFormatedNumberString(collectionTitan.power));
        lblTitanName.text = LocalizationManager.Instance.GetText("tid_collections_name_" + collectionData.id);
        imgClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(collectionTitan.titanClass);

        UIHelper.SetNativeSizeEx(imgClass, EUIHelperImageSize.NativeSize, 0, 0);

        // Branches are checked in order and the first match wins. A collect of exactly -1 on an
        // uncollected titan counts as free and recalculates cost. Otherwise the repair timestamp
        // and armor decide the badge: endRepairTs of -1, or 0 with zero armor, shows it. Full
        // armor, partial armor or a running repair (endRepairTs above 0) hide it, and partial
        // armor also calls SetRepairCost.
        if (titan != null && titan.HasAllPieces()) { //BUSY CHECK 
            if (titan.collected || titan.collect <= -1) {
                if (!titan.collected && titan.HasAllPieces() && titan.collect == -1) { //NO BUSY
                    lblDestroyed.SetActive(false);
                    titan.CalculateCost();
                }
                else if (titan.endRepairTs == -1 || (titan.endRepairTs == 0 && titan.armor == 0)) { //BUSY
                    lblDestroyed.SetActive(true);
                    SetRepairCost();
                }
                else if (titan.endRepairTs == 0 && titan.armor == (titan.stats.armor)) {
                    //NO BUSY
                    lblDestroyed.SetActive(false);
                }
                else if (titan.endRepairTs == 0 && titan.armor < (titan.stats.armor)) {
                    //NO HAY ARMADURA
                    SetRepairCost();
                    lblDestroyed.SetActive(false);
                }
                else if (titan.endRepairTs > 0) { //IN REPAIR
                    lblDestroyed.SetActive(false);
                }
            }
        } else {
            lblDestroyed.SetActive(false);
        }

        PilotData pilotData;
        if (titan != null && titan.HasAllPieces()) { //BUSY CHECK 
            // A defending titan overrides the earlier result: the badge is shown again, with its
            // text switched to the busy tid.
            if (titan.defender) {
                lblDestroyed.SetActive(true);
                lblDestroyed.transform.Find("lblDestroyed").GetComponent<UILocalization>().SetNewTid("tid_busy");
            }
			// The pilot's name and photo come from the pilot's name, and the frame color from that
			// pilot's GameDataManager entry; without a pilot the frame resets to white.
			noPilot.gameObject.SetActive(titan.pilot == null);
			pilotInfo.gameObject.SetActive(titan.pilot != null);

			if (titan.pilot != null) {
				pilotName.text = LocalizationManager.Instance.GetText("tid_pilot_" + titan.pilot.name + "_name");
				pilotLevel.text = titan.pilot.level.ToString();
				imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(titan.pilot.name, true);
				pilotData = GameDataManager.Instance.pilots[titan.pilot.name];
				pilotFrame.color = pilotData.GetPilotLevelColor();
			} else {
				pilotFrame.color = Color.white;
			}

			// Stars are the average of each part's category index plus one. Categories 0, 1, 1, 2
			// give (1 + 2 + 2 + 3) / 4 = 2, and 0, 1, 1, 1 give 1.75; dividing by 4f keeps the
			// fraction.
			var total = (int)titan.body.titanPart.titanCategory + 1 + ((int)titan.legs.titanPart.titanCategory + 1) + ((int)titan.arm_left.titanPart.titanCategory + 1) + ((int)titan.arm_right.titanPart.titanCategory + 1);
			Utils.ChangeStars(stars, total / 4f);
		} else {
			// preview mode
			var total = (int)collectionTitan.body.titanPart.titanCategory + 1 + ((int)collectionTitan.legs.titanPart.titanCategory + 1) + ((int)collectionTitan.arm_left.titanPart.titanCategory + 1) + ((int)collectionTitan.arm_right.titanPart.titanCategory + 1);
			Utils.ChangeStars(stars, total / 4f);

			noPilot.gameObject.SetActive(true);
			pilotInfo.gameObject.SetActive(false);
		}
    }

    public void SetRepairCost() {
        int[] cost = titan.repairCost;
        if (cost == null)
            return;
	}

    public void SetClass(TitanClass tc, bool delay) {
        titanClass = tc;
        LoadSkeleton(delay);
    }

    /// <summary>
    /// Clears rootNode, then picks the skeleton prefab and scale by class; HEALER reuses the
    /// support skeleton and size. The new model is turned 180 degrees on Y, and its Mech builds its
    /// structure for the class.
    /// </summary>
    private void LoadSkeleton(bool delay) {
		foreach (Transform child in rootNode) {
			Destroy (child.gameObject);
		}
        GameObject skeleton = null;
        switch (titanClass) {
            case TitanClass.RANGED:
                skeleton = rangedSkeleton;
                rootNode.transform.localScale = rangedSize;
                titanScale = rangedSize;
                break;
            case TitanClass.TANK:
                skeleton = tankSkeleton;
                rootNode.transform.localScale = tankSize;
                titanScale = tankSize;
                break;
            case TitanClass.SUPPORT:
                skeleton = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
            case TitanClass.HEALER:
                skeleton = supportSkeleton;
                rootNode.transform.localScale = supportSize;
                titanScale = supportSize;
                break;
        }
		var go = ObjectsInstantiator.LoadObject (skeleton);
		
		go.transform.SetParent (rootNode);		
        // With delay, the model is parked 1000 units to the left, and Delay moves it back to the
        // origin after one second.
        go.transform.localPosition = delay ? Vector3.left * 1000 : Vector3.zero;
		go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.Euler(0, 180, 0);
		mech = go.GetComponent<Mech> ();
		mech.Generate_Mech_Structure (titanClass);
        if (delay)
            StartCoroutine(Delay(go.transform));
    }

    private IEnumerator Delay(Transform t) {
        yield return new WaitForSeconds(1);
        t.localPosition = Vector3.zero;
    }

    /// <summary>
    /// A null part is skipped, but the idle animation still starts and the power label is still set
    /// from titan.withPilotPower, so titan must be set before this call.
    /// </summary>
    public void SetPiece(TitanArm arm, PlayerTitanPart ptp) {
        if (ptp != null) {
			mech.SetPiece(arm, ptp, null);
        }
        StartCoroutine(StartAnimation());
        if (!detailed)
            lblPower.text = Tools.GetFormatedNumberString(titan.withPilotPower);
    }


    /// <summary>
    /// Waits a random 0 to 1 seconds before setting Idle, so panels built together don't start
    /// idling in step. It drives the Animator on rootNode's first child, which is the skeleton
    /// LoadSkeleton placed.
    /// </summary>
    public IEnumerator StartAnimation() {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", true);
    }

    public void StopAnimation() {
        rootNode.GetChild(0).GetComponent<Animator>().SetBool("Idle", false);
    }

    /// <summary>
    /// The index is not stored: GetIndex always gives 0 and SetIndex ignores its argument, so the
    /// controller's SetIndex calls have no effect here.
    /// </summary>
    public int GetIndex() {
        return 0;
    }

    public void SetIndex(int i) {
        return;
    }

    public bool IsInCommonHangar() {
        return false;
    }

    public void SetIsInCommonHangar(bool isInCommonHangar) {}

    public TitanCollectionData GetCollectionData() {
        return collectionData;
    }

    public Titan GetTitan() {
        return titan;
    }

    public GameObject GetPilotInfo()
    {
        return pilotInfo;
    }

    /// <summary>
    /// Routes the controller's PreInit to Init, casting the controller to HangarShowOffController.
    /// </summary>
    public void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null) {
        Init(aCollectionData, (HangarShowOffController)aController, delayShow);
    }

    public void PostInit() {}

    public void RepairPressed() {}

    public void PrepareForMiniTutorial()
    {

    }

    public bool IsInViewport() {
        return true;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }

    public Transform GetTransform() {
        return transform;
    }

    public void SetOnSwitchCallback(System.Action<ITitanVisualizable, int> onSwitch) {}
    public void SetLoadTag(string loadTag) {}
    public void Reset() {}
    public void ReInit() {}
}
