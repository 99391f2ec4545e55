/*
 * Runs a read-only hangar view of another player's titans. The titans come from the static
 * enemyPlayer, which must be set before Init runs. Init switches the main camera to orthographic,
 * fetches the enemy hangar and calls ChangeStatus. ChangeStatus gives each titan collection type
 * one panel, preinitializes it, sorts the panels, reorders their transforms to match, and hands
 * the controller to the scroll snapper. The GameObject list and the ITitanVisualizable list are
 * filled side by side, and GetCentered and the refresh methods read them later. HomePressedShit
 * restores the camera settings saved in Init, and OnExit clears the static titanToOpen.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine.UI;

public class HangarShowOffController : MenuPanelController, IHangarController {

    private HangarBuilding pb;

    /// <summary>
    /// One-shot flag passed to each panel's PreInit. ChangeStatus resets it to false after building
    /// the panels, so only the next build sees it set.
    /// </summary>
    public static bool DELAY_SHOW;

    public HangarStatus status;

    public GameObject center;

    public GameObject TitanPrefab;

    public GameObject emptyTitanPrefab;

    public GameObject lockedTitanPrefab;

    public GridLayoutGroup grid;

    public GameObject clicked;

    public List<GameObject> panels = new List<GameObject>();

    private HangarSubStatus subStatus;

    public ScrollRectSnap snap;

    public HangarBuilding assembler;

	/// <summary>
	/// Titan that CompareTitansHangar sorts ahead of all others. It is static, so it outlives this
	/// controller until OnExit or OnDestroyInternal clears it.
	/// </summary>
	public static Titan titanToOpen;

	public GameObject normalPanel;
	public GameObject mainPanel;

	/// <summary>
	/// Player whose titans and hangar are shown. Init, ChangeStatus and each panel's Init read it,
	/// so it must be assigned before Init.
	/// </summary>
	public static EnemyPlayer enemyPlayer;

    private enum HangarSubStatus {
        NORMAL,
        COLLECTIONS,
        TITAN
    }

	/// <summary>
	/// Camera state that Init records before forcing orthographic mode and that HomePressedShit
	/// writes back.
	/// </summary>
	private bool wasPrespective;
	private float size;

    /// <summary>
    /// Panels in sorted order; outside ViewAllCollections this can differ from the order of panels,
    /// and its indices are the values passed to SetIndex.
    /// </summary>
    private List<ITitanVisualizable> _titanPanels = new List<ITitanVisualizable>();

	// --------------------------------------------------------------------------
	// Set default values to static global data
	public static float outTransition = 0.4f;

    protected override void OnDestroyInternal() {
        pb = null;
        center = null;
        TitanPrefab = null;
        emptyTitanPrefab = null;
        lockedTitanPrefab = null;
        grid = null;
        clicked = null;
        snap = null;
        assembler = null;
        titanToOpen = null;
        normalPanel = null;
        mainPanel = null;

        CleanUpUtils.CleanUp(ref panels);
        CleanUpUtils.CleanUp(ref _titanPanels);
    }

    public override void Init3D() {}

    public bool IsInitialized() {
        return initialized;
    }

    /// <summary>
    /// Flattens the center container's z scale to zero for 0.2 seconds, then puts back the saved
    /// scale. It only has an effect when run as a coroutine.
    /// </summary>
    public IEnumerator ShowTitans() {
        var scale = center.transform.localScale;

        var newScale = scale;
        newScale.z = 0;
        center.transform.localScale = newScale;

        yield return new WaitForSeconds(.2f);

        center.transform.localScale = scale;
    }

    public override bool CanUpgrade()
    {
        return true;
    }

    public override void UpgradePreFinished() {
	}

    public override void Unload3D() {}

    private void Start()
    {
        showUpgradePopup = true;
    }

    public override InfoPanelType GetInfoPanelType() {
        return InfoPanelType.HANGAR_NORMAL;
    }

	public override void Init()
    {
        // Saves whether the camera was perspective and its orthographic size before forcing
        // orthographic size 5, so HomePressedShit can restore both.
        wasPrespective = !Camera.main.orthographic;
        size = Camera.main.orthographicSize;
		Camera.main.orthographic = true;
		Camera.main.orthographicSize = 5;

		mainPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // assembler and pb both hold the enemy's hangar building; the cast assumes the HANGAR
        // lookup returns a HangarBuilding.
        assembler = (HangarBuilding)enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
        pb = (HangarBuilding)enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
		normalPanel.gameObject.SetActive(true);
        // ChangeStatus only builds panels in the IDLE state, so status must be set before the
        // call.
        status = HangarStatus.IDLE;
		ChangeStatus();
        Init3D();
    }

    public override void UpgradeFinished() {
        if (initialized)
            Init();
    }

    public override void UpgradeStarted() {
    }

    public override void PopupOpened() {
    }

    public override void PopupClosed() {
    }

    /// <summary>
    /// Clearing titanToOpen stops a later CompareTitansHangar call from still pushing the old titan
    /// to the front.
    /// </summary>
    public override void OnExit() {
        initialized = false;
        titanToOpen = null;
    }

    /// <summary>
    /// Puts titanToOpen first, then orders by withPilotPower from highest to lowest. Negating
    /// CompareTo turns ascending into descending: with powers 500 and 800, -(500.CompareTo(800)) =
    /// 1, so the 800 titan sorts first.
    /// </summary>
    public static int CompareTitansHangar(Titan a, Titan b) {
        if (a == titanToOpen)
            return -1;
        if (b == titanToOpen)
            return 1;
        return -a.withPilotPower.CompareTo(b.withPilotPower);
	}

    /// <summary>
    /// Orders collection types by a chain of tie-breakers read from the PlayerManager player.
    /// Modified collections come first, then owned titans before unowned and complete titans before
    /// incomplete. Uncollected come before collected, and uncollected ones are then ordered by
    /// category and class ascending; power descending breaks any remaining tie. For example, a
    /// modified and b not gives -(true.CompareTo(false)) = -1, so a comes first.
    /// </summary>
    public static int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b) {
        var aModified = PlayerManager.Instance.player.modifiedCollections.Contains(a.id);
        var bModified = PlayerManager.Instance.player.modifiedCollections.Contains(b.id);
        if (aModified != bModified)
            return -aModified.CompareTo(bModified);

        Titan aTitan = null;
        PlayerManager.Instance.player.titans.TryGetValue(a.id.ToString(), out aTitan);
        Titan bTitan = null;
        PlayerManager.Instance.player.titans.TryGetValue(b.id.ToString(), out bTitan);
        if (aTitan != null) {
            if (bTitan == null)
                return -1;
        } else {
            if (bTitan != null)
                return 1;
        }

        bool aHasAllPieces = false;
        bool bHasAllPieces = false;
        bool aCollected = false;
        bool bCollected = false;

        uint aPower = 0;
        uint bPower = 0;
        // After the ownership check both titans are null or both are set, so reading bTitan here
        // cannot hit a null. When neither is owned, all flags stay false and power stays 0,
        // leaving category and class to decide.
        if (aTitan != null) {
            aHasAllPieces = aTitan.HasAllPieces();
            bHasAllPieces = bTitan.HasAllPieces();

            aCollected = aTitan.collected;
            bCollected = bTitan.collected;

            aPower = aTitan.power;
            bPower = bTitan.power;
        }

        if (aHasAllPieces != bHasAllPieces)
            return -aHasAllPieces.CompareTo(bHasAllPieces);

        // Not negated: false sorts before true, so uncollected titans come first.
        if (aCollected != bCollected)
            return aCollected.CompareTo(bCollected);

        if (!aCollected) { //Sort only non-collected mechs
            var aCategory = a.category;
            var bCategory = b.category;
            if (aCategory != bCategory)
                return aCategory.CompareTo(bCategory);

            var aClass = a.titanClass;
            var bClass = b.titanClass;
            if (aClass != bClass)
                return aClass.CompareTo(bClass);
        }

        return -aPower.CompareTo(bPower);
    }

    public static int CompareTitansCollectionHangar(ITitanVisualizable ha, ITitanVisualizable hb) {
        var a = ha.GetCollectionData();
        var b = hb.GetCollectionData();
        return CompareTitansCollectionHangar(a, b);
    }

    public static int CompareTitansPower(Titan a, Titan b) {
        return -a.withPilotPower.CompareTo(b.withPilotPower);
    }

    /// <summary>
    /// Replaces the entry at index when a visualizable reports a switch; an out-of-range index, or
    /// a null list, is ignored.
    /// </summary>
    private void OnVisualizableSwitch(ITitanVisualizable titanVisualizable, int index) {
        if (index >= 0 && index < (_titanPanels != null ? _titanPanels.Count : 0)) {
            _titanPanels[index] = titanVisualizable;
        }
    }

    private void ChangeStatus()
    {
        // In this mode every child under center is destroyed and rebuilt from TitanPrefab;
        // otherwise the existing children are reused.
        if (Constants.ViewAllCollections) {
            foreach (Transform child in center.transform)
                Destroy(child.gameObject);
        }

        if (status == HangarStatus.IDLE) {
            _titanPanels.Clear();
            panels.Clear();

            _titanPanels = new List<ITitanVisualizable>();
            panels = new List<GameObject>();

            var i = 0;
            var objs = new List<TitanCollectionData>();
            foreach (var val in GameDataManager.Instance.titanTypes.Values) {
                objs.Add(val);                
            }

            foreach (var value in objs) {
                GameObject titanGO;
                // One panel per titan type. Outside ViewAllCollections the i-th existing child of
                // center is reused, so center must already hold at least as many children as there
                // are titan types.
                if (Constants.ViewAllCollections) {
                    titanGO = ObjectsInstantiator.LoadObject(TitanPrefab);
                    titanGO.transform.SetParent(center.transform);
                    titanGO.transform.localPosition = Vector3.zero;
                    titanGO.transform.localRotation = Quaternion.identity;
                    titanGO.transform.localScale = Vector3.one;
                } else {
                    titanGO = center.transform.GetChild(i).gameObject;
                }
                var titanPanel = titanGO.GetComponent<ITitanVisualizable>();
                titanPanel.PreInit(value, this, delayShow: DELAY_SHOW);
                titanGO.name = "titan_" + i;
                panels.Add(titanGO);
                _titanPanels.Add(titanPanel);
                titanPanel.SetOnSwitchCallback(OnVisualizableSwitch);
                ++i;
            }

            // Sorting only happens outside ViewAllCollections, and only _titanPanels is sorted;
            // panels keeps creation order.
            Comparison<ITitanVisualizable> comparison = CompareTitansCollectionHangar;
            if (!Constants.ViewAllCollections) //No need to sort as there are less mechs in the ViewAll mode
                _titanPanels.Sort(comparison);

            // Calling SetAsLastSibling in sorted order rebuilds the transform order, so the layout
            // shows panels as sorted. SetIndex and PostInit receive the final position.
            for (int j = 0, _titanPanelsCount = _titanPanels.Count; j < _titanPanelsCount; j++) {
                var titanPanel = _titanPanels[j];
                titanPanel.SetIndex(j);
                titanPanel.GetTransform().SetAsLastSibling();
                titanPanel.PostInit();
            }

            // Clears the enemy's modified-collection set once every panel is built and sorted.
            enemyPlayer.modifiedCollections.Clear();
            DELAY_SHOW = false;

            snap.allianceHangarController = this;

            GameObject passed = null;
            passed = _titanPanels[1].GetGameObject();
            snap.Init();
        }
    }

    /// <summary>
    /// Hides this panel and closes it through PopupManager; it always returns false.
    /// </summary>
    public override bool HomePressed()
    {
        gameObject.SetActive(false);
        PopupManager.Instance.ClosePopup(GetComponent<RectTransform>(), true, false, true);
        return false;
	}

    /// <summary>
    /// Restores the camera projection and size saved in Init, then destroys this controller's
    /// GameObject.
    /// </summary>
    public void HomePressedShit()
    {
		Camera.main.orthographic = !wasPrespective;
		Camera.main.orthographicSize = size;
		Destroy(gameObject);
    }

    public void AlertClosed() {
    }

    private void Update() {
        if (!initialized)
            return;
    }

    public void SetTitanToOpen(Titan t) {
        titanToOpen = t;
    }

    public void CollectionsPressed() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        subStatus = HangarSubStatus.COLLECTIONS;
    }

    public void CloseDetail() {
        subStatus = HangarSubStatus.COLLECTIONS;
    }

    /// <summary>
    /// Returns the panel whose first child is horizontally nearest the screen center, or null when
    /// panels is empty. On a 1080-pixel-wide screen the center is 540, so a child at x = 600
    /// (distance 60) beats one at x = 420 (distance 120).
    /// </summary>
    public GameObject GetCentered() {
        float smallest = float.MaxValue;
        GameObject centered = null;
        foreach (var panel in panels) {
            var screenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, panel.transform.GetChild(0).position);
            var distance = Mathf.Abs(screenPosition.x - Screen.width / 2f);
            if (distance < smallest) {
                smallest = distance;
                centered = panel;
            }
        }
        return centered;
    }

    public void HideMainMenu() {
        mainPanel.gameObject.SetActive(false);
    }

    public void ClearSelected() {
        clicked = null;
    }

    // The show-off hangar only shows another player's titans: no assembler opens from it.
    public void TitanPanelPressed(GameObject go, bool b) {}
    public bool GoToAssembler(HangarTitanVisualizer t, bool showPilots) { return false; }

    /// <summary>
    /// Expects clicked to hold a HangarShowOffTitanVisualizer and a CanvasGroup. It reshows that
    /// panel's model and the main panel, then refreshes every panel.
    /// </summary>
    public void RefreshTitans() {		
        clicked.GetComponent<HangarShowOffTitanVisualizer>().rootNode.gameObject.SetActive(true);
        clicked.GetComponent<CanvasGroup>().alpha = 1;
        mainPanel.gameObject.SetActive(true);

        foreach (var visualizable in _titanPanels) {
            visualizable.RefreshData();
        }
    }

    /// <summary>
    /// Refreshes only the first panel whose titan uid equals id; panels with no titan are skipped.
    /// </summary>
    public void RefreshTitans(string id)
    {
        foreach (var titanPanel in _titanPanels) {
            var t = titanPanel.GetTitan();
            if (t != null && t.uid == id) {
                titanPanel.RefreshData();
                break;
            }
        }
    }
}
