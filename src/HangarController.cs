/*
 * Builds and runs the robot hangar screen. The controller logic picked in Awake (common or
 * show-off) is called at fixed points, and ChangeStatus rebuilds the card list from every titan
 * type: it filters with the current tab filter, sorts the cards and reindexes them. Cards are
 * either children of center collected in Awake and reused, or, with Constants.ViewAllCollections,
 * new instances of TitanPrefab. The clicked field holds the card that opened the assembler, and
 * fusion and refresh calls read it later to restore that card. The player's modified collection
 * and part sets feed the sort and are cleared on exit and on home.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HangarController : MenuPanelController, IHangarController
{
	/// <summary>
	/// Passed to every card's PreInit during an IDLE rebuild and reset to false right after, so
	/// setting it affects only the next rebuild.
	/// </summary>
	public static bool DELAY_SHOW;
	public static float outTransition = 0.4f;

	/// <summary>
	/// Tag given to cards when there is no filter, as in the show-off hangar, where InitFilters is
	/// never called.
	/// </summary>
	private const string DefaultTag = "HangarMainTab";

	/// <summary>
	/// Filter slot 0 is the player's own tab and the category filters fill slots 1 to 3. Toggle i
	/// switches to filter i.
	/// </summary>
	private const int MyTabFilterId = 0;
	private const int CategoriestFilterBaseId = 1;

	private const string TitanNamePart = "titan_";

	public enum HangarSubStatus
	{
		NORMAL,
		COLLECTIONS,
		TITAN
	}

	public HangarStatus status;
	public GameObject center;
	public GameObject TitanPrefab;
	public GridLayoutGroup grid;
	public GameObject clicked;

	public ScrollRect scrollRect;
	public BaseRectSnap snap;
	public HangarBuilding assembler;

	/// <summary>
	/// Static, so all instances and the static comparers share it. CompareTitansHangar puts this
	/// titan first, and it is cleared on exit and on destroy.
	/// </summary>
	public static Titan titanToOpen;

	public List<GameObject> panels = new List<GameObject>();

	public GameObject normalPanel;

	public NewAssemblerController assemblerController;
	public GameObject mainPanel;

	public FusionController fusionController;

	[HideInInspector]
	public bool isCommonHangar = true;

	public Toggle[] filtersToggles;

	private HangarSubStatus _subStatus;

	private IChangableHangarControllerLogic _controllerLogic;

	/// <summary>
	/// Shown cards in sorted order. Each card's index from SetIndex points into this list, and
	/// OnVisualizableSwitch relies on that. panels keeps the same objects in titan type order.
	/// </summary>
	private List<ITitanVisualizable> _titanPanels = new List<ITitanVisualizable>();

	// hangar filters
	private IHangarTitansFilter[] _filters;
	private IHangarTitansFilter _currentFilter;

	private GameObject[] _dummies;

	private GameObject _toggleRoot;

	public static EnemyPlayer enemyPlayer = null;

	/// <summary>
	/// Also clears the static titanToOpen, so a destroyed hangar leaves no titan pinned to the
	/// front of the next sort.
	/// </summary>
	protected override void OnDestroyInternal()
	{
		center = null;
		TitanPrefab = null;
		grid = null;
		clicked = null;

		snap = null;
		assembler = null;

		titanToOpen = null;

		normalPanel = null;

		assemblerController = null;
		mainPanel = null;

		fusionController = null;

		CleanUpUtils.CleanUp(ref panels);
		CleanUpUtils.CleanUp(ref _titanPanels);
	}

	public override void Init3D()
    {
        
    }	

	public bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// Coroutine that sets the center's z scale to zero for 0.2 seconds, then restores the saved
	/// scale. It must be started with StartCoroutine.
	/// </summary>
	public IEnumerator ShowTitans()
	{
        Vector3 scale = center.transform.localScale;
		Vector3 newScale = scale;
		newScale.z = 0;

		center.transform.localScale = newScale;

		yield return new WaitForSeconds(0.2f);

		center.transform.localScale = scale;
	}

	public override bool CanUpgrade()
	{
		return true;
	}

	public override void UpgradePreFinished()
	{
    }

    public override void Unload3D()
    {
    }

	private void Awake()
	{
		// The logic is chosen only here, so isCommonHangar must be set before Awake. Changing it
		// later swaps neither the logic nor the filters.
		_controllerLogic = isCommonHangar ? new CommonHangarControllerLogic() : new ShowOffControllerLogic() as IChangableHangarControllerLogic;

		InitDummies();

		if (isCommonHangar)
		{
			InitFilters();
		}

		InitToggles();
	}

	private void InitToggles()
	{
		int togglesCount = ListUtils.Count(filtersToggles);
		if (togglesCount > 0)
		{
			_toggleRoot = filtersToggles[0].transform.parent.gameObject;
		}

		if (isCommonHangar)
		{
			int filtersCount = ListUtils.Count(_filters);
			// Toggles are wired only when there is one for every filter. With fewer toggles, none
			// are wired.
			if (togglesCount >= filtersCount)
			{
				for (int i = 0; i < filtersCount; ++i)
				{
					// A for-loop variable is shared by all iterations, so without this copy every
					// toggle would call SwitchFilter with filtersCount.
					int index = i;
					filtersToggles[i].onValueChanged.AddListener((bool value) =>
						{
							// Only the toggle that turns on switches the filter, because a toggle
							// turning off also fires, with false.
							if (value)
							{
								SwitchFilter(index);
							}
						});
				}
			}
		}
		else
		{
			SetTogglesActive(false);
		}
	}

	private void SetTogglesActive(bool isActive)
	{
		if (_toggleRoot != null)
		{
			_toggleRoot.SetActive(isActive);
		}
	}

	/// <summary>
	/// ChangeStatus maps titan type i to child i, so center needs at least as many children as
	/// there are titan types when ViewAllCollections is off. With no children, _dummies stays null.
	/// </summary>
	private void InitDummies()
	{
		Transform hangarTransform = center.transform;

		int count = hangarTransform.childCount;

		if (count > 0)
		{
			_dummies = new GameObject[count];

			for (int i = 0; i < count; ++i)
			{
				_dummies[i] = hangarTransform.GetChild(i).gameObject;
			}
		}
	}

	void Start()
	{
        showUpgradePopup = true;
    }

    public override InfoPanelType GetInfoPanelType()
    {
        return InfoPanelType.HANGAR_NORMAL;
    }

	public override void Init()
	{
		InitDelayed();
	}

	/// <summary>
	/// Order matters: FirstInit runs before the hangar is fetched, MidInit before the first
	/// rebuild, and EndInit after the cards exist and Init3D has run.
	/// </summary>
	public void InitDelayed()
    {
		_controllerLogic.FirstInit(this);

		mainPanel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		assembler = _controllerLogic.GetHangar(this);
		normalPanel.gameObject.SetActive(true);

		_controllerLogic.MidInit(this);

		status = HangarStatus.IDLE;
		ChangeStatus();
		Init3D();

		_controllerLogic.EndInit(this);
    }

    public override void UpgradeFinished()
    {
		_controllerLogic.UpgradeFinishedOuter(this);
    }

    public override void UpgradeStarted()
    {
        //Not needed here.
    }

    public override void PopupOpened()
    {
    }

    public override void PopupClosed()
    {
    }

	/// <summary>
	/// Drops the pinned titan and the new-item marks, so the next visit sorts without them.
	/// </summary>
	public override void OnExit()
	{
        initialized = false;

        titanToOpen = null;

        PlayerManager.Instance.player.modifiedCollections.Clear();
        PlayerManager.Instance.player.modifiedTitanParts.Clear();
	}

	/// <summary>
	/// Puts titanToOpen first, then sorts by descending withPilotPower. For example, powers 500 and
	/// 800 give 800 first because the CompareTo result is negated.
	/// </summary>
	public static int CompareTitansHangar(Titan a, Titan b)
	{
		if(a == titanToOpen)
		{
			return -1;
		}

		if(b == titanToOpen)
		{
			return 1;
		}

		return -a.withPilotPower.CompareTo(b.withPilotPower);
	}

	/// <summary>
	/// Sort keys, in turn: ids in modifiedCollections first, owned before unowned, all pieces
	/// first, uncollected before collected, then for uncollected titans category and class
	/// ascending, and last power descending. For example, -true.CompareTo(false) is -1, so a
	/// modified a comes ahead of b.
	/// </summary>
	public static int CompareTitansCollectionHangar(TitanCollectionData a, TitanCollectionData b)
	{
		bool newA = PlayerManager.Instance.player.modifiedCollections.Contains(a.id);
		bool newB = PlayerManager.Instance.player.modifiedCollections.Contains(b.id);

		if (newA != newB)
		{
			return -newA.CompareTo(newB);
		}

		Titan ta = null;
		PlayerManager.Instance.player.titans.TryGetValue(a.id.ToString(), out ta);

		Titan tb = null;
		PlayerManager.Instance.player.titans.TryGetValue(b.id.ToString(), out tb);

		if (ta != null && tb == null)
		{
			return -1;
		}
		else if (ta == null && tb != null)
		{
			return 1;
		}

		bool hasAllA = false;
		bool hasAllB = false;

		bool collectedA = false;
		bool collectedB = false;

		uint powerA = 0;
		uint powerB = 0;

		// At this point both titans are owned or neither is, so tb is non-null whenever ta is.
		// Unowned pairs keep false flags and zero power.
		if (ta != null)
		{
			hasAllA = ta.HasAllPieces();
			hasAllB = tb.HasAllPieces();

			collectedA = ta.collected;
			collectedB = tb.collected;

			powerA = ta.power;
			powerB = tb.power;
		}

		if (hasAllA != hasAllB)
		{
			return -hasAllA.CompareTo(hasAllB);
		}

		if (collectedA != collectedB)
		{
			// Not negated: false sorts before true, so uncollected titans come before collected
			// ones.
			return collectedA.CompareTo(collectedB);
		}

        if (!collectedA)
        {
            var categoryA = a.category;
            var categoryB = b.category;
            if (categoryA != categoryB)
            {
                return categoryA.CompareTo(categoryB);
            }

            var classA = a.titanClass;
            var classB = b.titanClass;
            if (classA != classB)
            {
                return classA.CompareTo(classB);
            }
        }

        return -powerA.CompareTo(powerB);
	}

    /// <summary>
    /// Overload used by List.Sort on the cards, comparing their collection data.
    /// </summary>
    public static int CompareTitansCollectionHangar(ITitanVisualizable ha, ITitanVisualizable hb)
    {
        TitanCollectionData a = ha.GetCollectionData();
        TitanCollectionData b = hb.GetCollectionData();

        return CompareTitansCollectionHangar(a, b);
    }

	public static int CompareTitansPower(Titan a, Titan b)
	{
		return -a.withPilotPower.CompareTo(b.withPilotPower);
	}

	private void InitFilters()
	{
		// Slot 0 holds the player's tab filter and is current by default. Slots 1 to 3 hold one
		// filter per TitanCategory, cast from 0, 1 and 2.
		_filters = new IHangarTitansFilter[4];

		_currentFilter = _filters[MyTabFilterId] = new MyTabFilter();

		for (int i = 0; i < 3; ++i)
		{
			_filters[i + 1] = new CategoryTitansFilter((TitanCategory)i);
		}
	}

	/// <summary>
	/// Selecting the active filter does nothing. A new filter destroys cached objects tagged with
	/// the old filter's tag, then rebuilds the list.
	/// </summary>
	private void SwitchFilter(int index)
	{
		IHangarTitansFilter newFilter = _filters[index];

		if (_currentFilter != newFilter)
		{
			// destroy old filter visualization
			GenericSingleton<CachingLoader>.Instance.DestroyByTag(_currentFilter.Tag);

			_currentFilter = newFilter;

			status = HangarStatus.IDLE;

			ChangeStatus();
		}
	}

	/// <summary>
	/// Cards call this when they replace themselves. The new visualizable takes the slot at its
	/// SetIndex index, and indices out of range are ignored.
	/// </summary>
	private void OnVisualizableSwitch(ITitanVisualizable titanVisualizable, int index)
	{
		int visualizableCount = _titanPanels == null ? 0 : _titanPanels.Count;

		if (index >= 0 && index < visualizableCount)
		{
			_titanPanels[index] = titanVisualizable;
		}
	}

	private void ChangeStatus()
	{
		// In this mode every card is instantiated anew, so the old children of center, dummies
		// included, are destroyed first.
		if (Constants.ViewAllCollections)
		{
			foreach (Transform child in center.transform)
			{
				Destroy(child.gameObject);
			}
		}

        // Only IDLE rebuilds the list. Other statuses go straight to the sub-status update.
        if (status == HangarStatus.IDLE)
        {
            _titanPanels.Clear();

            panels.Clear();

			List<TitanCollectionData> alltitans = GameDataManager.Instance.titanTypesPlain;
			
			ITitanVisualizable tutorialHighlightedVisualizable = null;
            for(int i = 0, count = alltitans.Count; i < count; ++i)
            {
                TitanCollectionData titanCollectionData = alltitans[i];

                GameObject obj;
                if (Constants.ViewAllCollections)
				{
					obj = ObjectsInstantiator.LoadObject(TitanPrefab);

					obj.transform.SetParent(center.transform);
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localRotation = Quaternion.identity;
					obj.transform.localScale = Vector3.one;
                }
				else
				{
					obj = _dummies[i];
				}

                // The logic receives a 1-based position. Types it rejects have their object hidden
                // and are left out of both lists.
                if (!_controllerLogic.IsTitanValid(this, i + 1, titanCollectionData, _currentFilter))
				{
					obj.SetActive(false);
					continue;
				}

				_controllerLogic.OnTitanValid(this, i + 1, obj);

				var visualizable = obj.GetComponent<ITitanVisualizable>();

				// Cards get the filter's tag so that SwitchFilter can later destroy what this
				// filter loaded.
				visualizable.PreInit(titanCollectionData, this, DELAY_SHOW, _currentFilter == null ? DefaultTag : _currentFilter.Tag);

				obj.name = TitanNamePart + i;

				panels.Add(obj);

				_controllerLogic.ChangeStatusTutorial(this, titanCollectionData, visualizable, ref tutorialHighlightedVisualizable);

				_titanPanels.Add(visualizable);

				visualizable.SetOnSwitchCallback(OnVisualizableSwitch);
            }

			// Instantiated cards keep titan type order, while reused dummies are sorted.
			if (!Constants.ViewAllCollections)
			{
				_titanPanels.Sort(CompareTitansCollectionHangar);
			}

            if(TutorialManager.instance.activeBattleTutorial == 3)
            {
                _titanPanels[1].GetGameObject().name = "titan_2";
            }

            _controllerLogic.ChangeStatusTutorialEnd(this, tutorialHighlightedVisualizable, _titanPanels);

            DELAY_SHOW = false;

			int titanCount = _titanPanels.Count;

			snap.Init();
			// Indices and sibling order follow the sorted list, so the layout shows cards in sort
			// order and each card knows its slot.
			for (int i = 0; i < titanCount; ++i)
			{
				ITitanVisualizable visualizable = _titanPanels[i];
				visualizable.SetIndex(i);
				visualizable.GetTransform().SetAsLastSibling();
				visualizable.PostInit();
            }           

			// Deactivating and reactivating center makes Unity run OnDisable and OnEnable on it
			// and its children after the reorder.
			center.SetActive(false);
			center.SetActive(true);

			snap.Reset();
            // A value of 0 scrolls to the left edge, where the first sorted card is.
            scrollRect.horizontalNormalizedPosition = 0f;
        }

        ChangeSubStatus();
    }

	private void ChangeSubStatus()
	{
		_controllerLogic.ChangeSubStatusOuter(this, _subStatus);
	}

	// Returns true if sub panel is closed.
	public override bool HomePressed()
	{		
		// Clearing the modified sets removes the new-first key from later sorts.
		PlayerManager.Instance.player.modifiedCollections.Clear();
		PlayerManager.Instance.player.modifiedTitanParts.Clear();

		return _controllerLogic.HomePressedOuter(this, _subStatus);
    }

	public void HomePressedShift()
	{
		PlayerManager.Instance.player.modifiedCollections.Clear();
		PlayerManager.Instance.player.modifiedTitanParts.Clear();

		_controllerLogic.HomePressedShiftOuter(this);
	}

    public void AlertClosed()
    {
    }

	/// <summary>
	/// Totals the first two cost entries of every card's titan and checks them as one purchase. For
	/// example, costs [10,2] and [5,0] check 15 and 2. Cards without a titan or a cost are skipped.
	/// </summary>
	public void RepairAllPressed()
	{
		int[] repairCost = new int[3];

		Titan t;

		for (int i = 0, count = _titanPanels.Count; i < count; ++i)
		{
			t = _titanPanels[i].GetTitan();

			if (t == null || t.repairCost == null)
			{
				continue;
			}

			repairCost[0] += t.repairCost[0];
			repairCost[1] += t.repairCost[1];
		}

		int diffEnergy = 0;
        int diffBlood = 0;
        int diffCoins = 0;

        // If resources fall short, the popup gets RepairAllPressed as its callback, so the whole
        // check runs again rather than repairing directly.
        if (!PlayerManager.Instance.player.ResourcesAvailable(repairCost[0], repairCost[1], 0, out diffEnergy, out diffBlood, out diffCoins))
		{
			// Show popup for more energies or coins...
			PopupManager.Instance.ShowPopupNoResources(diffEnergy, diffBlood, RepairAllPressed, null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		for (int i = 0, count = _titanPanels.Count; i < count; ++i)
		{
			_titanPanels[i].RepairPressed();
		}

		SoundManager.instance.playSound(Sounds.SID_REPAIR, false);
	}

	public void SetTitanToOpen(Titan t)
	{
		titanToOpen = t;
	}

	public void CollectionsPressed()
	{	
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		_subStatus = HangarSubStatus.COLLECTIONS;
		ChangeSubStatus();
	}

	public void CloseDetail()
	{
		_subStatus = HangarSubStatus.COLLECTIONS;
		ChangeSubStatus();
	}

	/* COLLECTION FUNCTIONS */		
	public void LoadCollections()
	{
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        Time.timeScale = 1;
		UILoadingPanelControl.instance.callback = GoToCollections;			
		UILoadingPanelControl.instance.showHide(true);
		MegaManager.Instance.callerPanel = null;
		MegaManager.Instance.topBar.DeactivateBuildingInfo();
	}

	public void GoToCollections()
	{
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator("Collections");
	}

	/// <summary>
	/// Returns the card whose first child is horizontally nearest the screen centre, seen through
	/// the main camera. On a 1080-wide screen, x 500 (distance 40) beats x 600 (distance 60).
	/// Returns null when there are no cards.
	/// </summary>
	public GameObject GetCentered()
	{
		float minDistance = float.MaxValue;
		GameObject ret = null;

		for(int i = 0, count = panels.Count; i < count; ++i)
		{
			GameObject panel = panels[i];

			Vector2 ssPos = RectTransformUtility.WorldToScreenPoint(Camera.main, panel.transform.GetChild(0).position);

			float dist = Mathf.Abs(ssPos.x - Screen.width / 2f);

			if (dist < minDistance)
			{
				minDistance = dist;
				ret = panel;
			}
		}

		return ret;
	}

	public void HideMainMenu()
	{
		mainPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// During battle tutorial 3, uncollected titans cannot be opened and false is returned.
	/// Otherwise the card becomes clicked and transparent, the main panel is hidden, and the
	/// assembler is shown and initialized, with the fader's callback hiding the main menu again.
	/// </summary>
	public bool GoToAssembler(HangarTitanVisualizer t, bool showPilots)
	{
		if (TutorialManager.instance.activeBattleTutorial == 3 && !t.titan.collected)
		{
			return false;
		}

		clicked = t.gameObject;

		if (t != null)
		{
			t.GetComponent<CanvasGroup>().alpha = 0;
		}

		StartCoroutine(assemblerController.GetComponent<CanvasGroupFader>().StartFade(1.0f, 0.0f, 2.0f, 0.0f, HideMainMenu));

		mainPanel.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(true);
		assemblerController.Init(this, t.GetCollectionData(), showPilots);

		return true;
	}

	public void TitanPanelPressed(GameObject go, bool b)
	{
		_controllerLogic.TitanPanelPressedOuter(this, go, b);
	}

	// Set Titan in assembler...
	public void SetSelected(GameObject go)
	{
		// Opens only when go is already clicked. OnBeginDrag clears clicked, so a snap that ends a
		// drag does not open the assembler. On success, the card's root node stays hidden until
		// RefreshTitans.
		if (clicked == go && GoToAssembler(go.GetComponent<HangarTitanVisualizer>(), false))
		{
			go.GetComponent<HangarTitanVisualizer>().rootNode.gameObject.SetActive(false);
		}
	}

	// No titan selected...
	public void ClearSelected()
	{
		clicked = null;
	}

	// When we update the panel...
	public void RefreshTitans()
	{
		// Undoes what GoToAssembler and SetSelected hid on the clicked card (root node, active
		// state, alpha), then refreshes the logic and every card.
		HangarTitanVisualizer hangarVisualizer = null;
		if (clicked != null)
		{
          HangarTitanVisualizer h = clicked.GetComponent<HangarTitanVisualizer>();
          hangarVisualizer = h;
          if((h != null) && (hangarVisualizer.rootNode != null))
          {
          	hangarVisualizer.rootNode.gameObject.SetActive(true);
          }
		}

		if (clicked != null && !clicked.activeInHierarchy)
		{
			clicked.SetActive(true);
		}

        CanvasGroup selectedCG = null;
        if(clicked != null)
        {
        	if((selectedCG = clicked.GetComponent<CanvasGroup>()) != null)
        	{
        		selectedCG.alpha = 1;
        	}
        }

		_controllerLogic.RefreshTitansOuter(this);

		for(int i = 0, count = _titanPanels.Count; i < count; ++i)
		{
			ITitanVisualizable visualizable = _titanPanels[i];

            if (visualizable == null)
			{
				continue;
			}

			visualizable.RefreshData();
		}
	}

    public void RefreshTitans(string id)
    {
		// Refreshes only the first card whose titan uid matches id. Cards with no titan are
		// skipped.
		for(int i = 0, count = _titanPanels.Count; i < count; ++i)
		{
			ITitanVisualizable visualizable = _titanPanels[i];
			Titan t = visualizable.GetTitan();
			if (t != null && t.uid == id)
			{
				visualizable.RefreshData();
				break;
			}
		}
    }

	/// <summary>
	/// Hides both the main panel and the assembler. FusionClosed returns to the assembler.
	/// </summary>
	public void GoToFusion(Titan titan)
	{
		fusionController.gameObject.SetActive(true);
		fusionController.Init(titan, this);
		mainPanel.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(false);
	}

	public void FusionClosed()
	{
		fusionController.gameObject.SetActive(false);
		assemblerController.gameObject.SetActive(true);
		assemblerController.RefreshData();
		// Expects clicked to still hold the card opened by GoToAssembler, whose titan is rebuilt
		// after fusion.
		clicked.GetComponent<HangarTitanVisualizer>().InstantiateTitan();
	}

    public void OnBeginDrag()
    {
        ClearSelected();       
    }

	public void OnSnapEnd(GameObject selected)
	{
		// Snapping onto a card counts as selecting it, so a second snap or click on the clicked
		// card opens it.
		SetSelected(selected);
	}
}
