/*
 * Drives the fusion screen for one titan. Init stores the titan and hangar building, builds the
 * inventory of unattached parts, switches to the pieces tab and spawns the titan model. Parts move
 * from the inventory into materialSlots by drag (EndPieceDrag) or tap (PiecePressed), both of
 * which go through SetPiece to swap inventory contents and refresh the slot visuals and stats.
 * ContinueFuse charges the cost that statsTable computed, fuses the slotted parts into baseTitan,
 * sends the command and plays the animation, while RankUp spends rank costs from objFuse plus the
 * artifacts. subStatus chooses the visible panels, and the hangar controller is told through
 * FusionClosed on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FusionController : MonoBehaviour, ISliderReceiver
{
	public enum FusionSubStatus
	{
		TITAN,
		PIECES,
		ARTIFACTS
	}

	/// <summary>
	/// Cache key under which the spawned model is released through CachingLoader; InstantiateTitan
	/// passes the same text as a literal.
	/// </summary>
	private const string IKey = "fuser";

	public FusionSubStatus subStatus;

	public GameObject piecesPanel;

	public FusionArtifactsPanel artifactsPanel;

	public GameObject rightPiecesPanel;

	public GameObject rightArtifactsPanel;

	public Titan baseTitan;

	private List<PlayerTitanPart> titanParts;

	public Button fuseButton;

	public TitanFuserStatsTable statsTable;

	public FusionAnimation fusionAnimation;

	public RankAnimation rankAnimation;

	public GameObject panelFusion;

	public PieceButtonController[] pieceButtonControllers;

	public InventoryPage inventory;

	public PieceButtonController[] materialSlots;

	public RectTransform rightPanel;

	public GameObject toggleArtifacts;

	public GameObject togglePieces;

	private HangarBuilding pb;

	private HangarController controller;

	public GameObject rootTitan;

	public GameObject titanGO;

	/// <summary>
	/// Uri of the currently spawned model, which CleanTitan needs to release it; empty when nothing
	/// is spawned.
	/// </summary>
	private string instantiadedUri = string.Empty;

	private void OnDestroy()
	{
		controller = null;
		rightPanel = null;
		inventory = null;
		fusionAnimation = null;
		rankAnimation = null;
		panelFusion = null;
		statsTable = null;
		pb = null;
		piecesPanel = null;
		artifactsPanel = null;
		rightPiecesPanel = null;
		rightArtifactsPanel = null;
		baseTitan = null;
		toggleArtifacts = null;
		togglePieces = null;
		CleanUpUtils.CleanUp(ref materialSlots);
		CleanUpUtils.CleanUp(ref pieceButtonControllers);
		CleanUpUtils.CleanUp(ref fuseButton);
		CleanUpUtils.CleanUp(ref titanParts);
		rootTitan = null;
	}

	public void CleanTitan()
	{
		// Releases the model only when one exists and the loader singleton is alive; the uri is
		// reset either way, so a second call does nothing. The last argument is true because IKey
		// is non-empty.
		if (titanGO != null && GenericSingleton<CachingLoader>.Instance != null)
		{
			GenericSingleton<CachingLoader>.Instance.Destroy(instantiadedUri, IKey, null, false, false, !string.IsNullOrEmpty(IKey));
			titanGO = null;
		}
		instantiadedUri = string.Empty;
	}

	public void RefreshTitan()
	{
		InstantiateTitan();
	}

	public void InstantiateTitan()
	{
		// The previous model is released first, so only one spawned instance sits under rootTitan.
		CleanTitan();
		Utils.InstantiateTitan(rootTitan, baseTitan.titanData, out titanGO, out instantiadedUri, "fuser");
	}

	public bool EndPieceDrag(InventoryPiece pGameObject)
	{
		// A hangar below level 1 blocks every drop with an alert; PiecePressed applies the same
		// check.
		if ((int)pb.currentLevel < 1)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_title"), LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_desc"));
			return false;
		}
		Camera worldCamera = pGameObject.canvas.worldCamera;
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			// Slot and piece are compared in screen space, and the drop goes to the first slot in
			// array order within 100 pixels; a piece 80 px from slot 0 and 50 px from slot 1 lands
			// in slot 0.
			Vector3 slotPosition = worldCamera.WorldToScreenPoint(pieceButtonController.gameObject.transform.position);
			Vector3 piecePosition = worldCamera.WorldToScreenPoint(pGameObject.transform.position);
			float num = Vector3.Distance(slotPosition, piecePosition);
			if (!(num < 100f))
			{
				continue;
			}
			// Collects the parts of the other filled slots plus the dragged one and runs
			// baseTitan.Fuse on them with false.
			List<PlayerTitanPart> list = new List<PlayerTitanPart>();
			foreach (PieceButtonController pieceButtonController2 in materialSlots)
			{
				if (pieceButtonController != pieceButtonController2 && pieceButtonController2.ptp != null)
				{
					list.Add(pieceButtonController2.ptp);
				}
			}
			list.Add(pGameObject.ptp);
			Titan aTitan = baseTitan.Fuse(list, false);
			// During mini tutorial 4 a drop onto a filled slot is refused; a successful drop
			// advances that tutorial by one step.
			if (TutorialManager.instance.activeMiniTutorial == 4 && pieceButtonController.ptp != null)
			{
				return false;
			}
			SetPiece(pieceButtonController, pGameObject);
			if (TutorialManager.instance.activeMiniTutorial == 4)
			{
				TutorialManager.instance.GoToNextStepMini(false);
			}
			return true;
		}
		return false;
	}

	public bool PiecePressed(InventoryPiece pGameObject)
	{
		// A tap puts the part into the first empty slot and returns false when every slot is full.
		if (pGameObject == null || pGameObject.ptp == null)
		{
			return false;
		}
		if ((int)pb.currentLevel < 1)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_title"), LocalizationManager.Instance.GetText("tid_fuser_fuse_limit_desc"));
			return false;
		}
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			if (pieceButtonController.ptp == null)
			{
				SetPiece(pieceButtonController, pGameObject);
				return true;
			}
		}
		return false;
	}

	private void SetPiece(PieceButtonController pbc, InventoryPiece element)
	{
		if (element != null)
		{
			// SwapPieces exchanges the new part with whatever the slot held, possibly null; the
			// slot is then set to the new part and the page, panel and stats are redrawn.
			inventory.SwapPieces(element.ptp, pbc.ptp);
		}
		pbc.Init(element.ptp, element);
		inventory.ShowPage();
		UpdatePiecesPanel();
		RefreshStats();
	}

	private void Start()
	{
	}

	public void Init(Titan aTitan, HangarController aController)
	{
		baseTitan = aTitan;
		controller = aController;
		// The hangar building is cached for the level checks in drag, tap and RefreshStats.
		pb = (HangarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
		// baseTitan must be set before PieceSelected, because it clears the slots, builds the
		// inventory and initialises the panels from that titan.
		PieceSelected(baseTitan);
		togglePieces.GetComponent<SwitchableButton>().Pressed();
		PiecesTogglePressed();
		InstantiateTitan();
	}

	public void Reset()
	{
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			pieceButtonController.Init();
		}
	}

	/// <summary>
	/// Every body-slot controller that matches both part type and arm is updated, not just the
	/// first.
	/// </summary>
	public void SetTitanPiece(TitanPartType titanPartType, TitanArm arm, PlayerTitanPart ptp, InventoryPiece element)
	{
		PieceButtonController[] array = pieceButtonControllers;
		foreach (PieceButtonController pieceButtonController in array)
		{
			if (titanPartType == pieceButtonController.titanPartType && arm == pieceButtonController.titanArm)
			{
				pieceButtonController.Init(ptp, element);
			}
		}
	}

	private void ChangeStatus()
	{
		ChangeSubStatus();
	}

	private void ChangeSubStatus()
	{
		// Only PIECES and ARTIFACTS have panels; TITAN hides both and runs neither refresh branch.
		piecesPanel.SetActive(subStatus == FusionSubStatus.PIECES);
		artifactsPanel.gameObject.SetActive(subStatus == FusionSubStatus.ARTIFACTS);
		rightPiecesPanel.SetActive(subStatus == FusionSubStatus.PIECES);
		rightArtifactsPanel.gameObject.SetActive(subStatus == FusionSubStatus.ARTIFACTS);
		switch (subStatus)
		{
		case FusionSubStatus.PIECES:
			UpdatePiecesPanel();
			break;
		case FusionSubStatus.ARTIFACTS:
			artifactsPanel.Init(baseTitan, this);
			RefreshStats();
			break;
		}
	}

	private void UpdatePiecesPanel()
	{
		// Below max level the fuse button is shown, but it is clickable only with at least one
		// slot filled: level 5 of 10 with empty slots gives a visible but disabled button, and
		// level 10 of 10 hides it.
		fuseButton.interactable = baseTitan != null && HasMaterial() && baseTitan.level < baseTitan.maxLevel;
		fuseButton.gameObject.SetActive(baseTitan != null && baseTitan.level < baseTitan.maxLevel);
		// The artifacts tab shows only while the rank is below rank_max from the fuse constants.
		bool flag = baseTitan != null && baseTitan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
		toggleArtifacts.gameObject.SetActive(flag);
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			pieceButtonController.GetComponent<Button>().interactable = baseTitan != null;
		}
		// Below max level the slots are drawn white with a border coloured by the part; at max
		// level they are disabled and greyed, and the border colour is stored in borderColor
		// first.
		if (baseTitan != null && baseTitan.level < baseTitan.maxLevel)
		{
			array = materialSlots;
			foreach (PieceButtonController pieceButtonController2 in array)
			{
				pieceButtonController2.back.color = Color.white;
				pieceButtonController2.backBack.color = Color.white;
				pieceButtonController2.pieceTable.pieceImg.color = Color.white;
				if (pieceButtonController2.ptp != null)
				{
					pieceButtonController2.border.color = TitanPart.GetColorForThisPiece(pieceButtonController2.ptp);
				}
			}
		}
		else
		{
			array = materialSlots;
			foreach (PieceButtonController pieceButtonController3 in array)
			{
				pieceButtonController3.GetComponent<Button>().interactable = false;
				pieceButtonController3.back.color = Color.grey;
				pieceButtonController3.backBack.color = Color.grey;
				pieceButtonController3.pieceTable.pieceImg.color = Color.grey;
				pieceButtonController3.borderColor = pieceButtonController3.border.color;
				pieceButtonController3.border.color = Color.grey;
			}
		}
		RefreshStats();
	}

	private bool HasMaterial()
	{
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			if (pieceButtonController.ptp != null)
			{
				return true;
			}
		}
		return false;
	}

	public bool HomePressed()
	{
		// Ignored while either animation plays; every path returns false, and baseTitan is cleared
		// before the controller is told the fuser closed.
		if (fusionAnimation.animating || rankAnimation.animating)
		{
			return false;
		}
		baseTitan = null;
		if (artifactsPanel.extended)
		{
			artifactsPanel.ArtifactClosed();
		}
		controller.FusionClosed();
		return false;
	}

	public void SetPiece(TitanPartType titanPartType, TitanArm arm, PlayerTitanPart ptp, InventoryPiece element, bool addParticle)
	{
	}

	public void RefreshArtifacts()
	{
		artifactsPanel.Init(baseTitan, this);
	}

	public void RefreshStats()
	{
		// The stats table shows on the pieces tab, and on other tabs only when the titan is at max
		// level and the hangar is at least level 1.
		statsTable.gameObject.SetActive(subStatus == FusionSubStatus.PIECES || (baseTitan.level == baseTitan.maxLevel && (int)pb.currentLevel >= 1));
		if (subStatus == FusionSubStatus.PIECES)
		{
			// On the pieces tab, statsTable previews the titan fused from the slots; its
			// fuseCost[0] and fuseCost[1] are shown on the button and later charged by
			// ContinueFuse.
			statsTable.Init(baseTitan, materialSlots, this);
			fuseButton.GetComponent<PayResourcesButton>().SetValues(statsTable.newTitan.fuseCost[0], statsTable.newTitan.fuseCost[1]);
		}
		else
		{
			statsTable.Init(baseTitan, this);
		}
	}

	public void Fuse()
	{
		List<PlayerTitanPart> list = new List<PlayerTitanPart>();
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			if (pieceButtonController.ptp != null)
			{
				list.Add(pieceButtonController.ptp);
			}
		}
		// Fuse is also the retry callback handed to the no-resources popup, so a retry rebuilds
		// the whole flow.
		ContinueFuse(true);
	}

	private void ContinueFuse(bool yes)
	{
		if (!yes)
		{
			return;
		}
		List<PlayerTitanPart> list = new List<PlayerTitanPart>();
		PieceButtonController[] array = materialSlots;
		foreach (PieceButtonController pieceButtonController in array)
		{
			if (pieceButtonController.ptp != null)
			{
				list.Add(pieceButtonController.ptp);
			}
		}
		int currentCoins = default(int);
		int currentHardCurrency = default(int);
		int currentSkulls = default(int);
		// The cost pair comes from statsTable.newTitan, so RefreshStats must have run with the
		// current slots.
		int fuseCost = statsTable.newTitan.fuseCost[0];
		int fuseCost2 = statsTable.newTitan.fuseCost[1];
		// On a shortage the popup shows the current coins and hard currency, an error click plays,
		// and nothing is consumed.
		if (!PlayerManager.Instance.player.ResourcesAvailable(fuseCost, fuseCost2, 0, out currentCoins, out currentHardCurrency, out currentSkulls))
		{
			PopupManager.Instance.ShowPopupNoResources(currentCoins, currentHardCurrency, Fuse);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.playSound(Sounds.SID_FUSION);
		// The level is captured before fusing so the animation learns whether it rose: 3 to 4
		// passes true, 3 to 3 passes false.
		uint level = baseTitan.level;
		baseTitan = baseTitan.Fuse(list, true);
		CommandManager.Instance.SendPieceFuseCommand(baseTitan, list);
		PlayerManager.Instance.player.goals.PieceFused(baseTitan);
		GoalsManager.instance.RefreshGoals();
		AnalyticsManager.Instance.Fussion(baseTitan);
		MegaManager.Instance.UpdateTopBar();
		fusionAnimation.Init(this, level < baseTitan.level);
		fuseButton.interactable = false;
		// Resources are removed after the fuse and its command; the tag joins the lower-cased
		// class, part type, category, rarity and modification of the body part.
		PlayerManager.Instance.player.RemoveResources(fuseCost, fuseCost2, 0, string.Format("fuse_{0}_{1}_{2}_{3}_{4}", baseTitan.body.titanPart.titanClass.ToString().ToLower(), baseTitan.body.titanPart.partType.ToString().ToLower(), baseTitan.body.titanPart.titanCategory.ToString().ToLower(), baseTitan.body.rarity.ToString().ToLower(), baseTitan.body.titanPart.partModification.ToString().ToLower()), "fuse");
		MegaManager.Instance.UpdateTopBar();
		UpdatePiecesPanel();
	}

	public void RankUp()
	{
		string key = baseTitan.titanData.titanClass.ToString().ToLower() + "_" + baseTitan.titanData.category.ToString().ToLower();
		// The cost is read from objFuse["rank_<next>"]["<class>_<category>"], where "t" and "u"
		// give the first two resource amounts; a rank 2 titan reads "rank_3".
		int aInt = GameDataManager.Instance.objFuse["rank_" + (baseTitan.rank + 1)].AsObject[key].AsObject["t"].AsInt;
		int aInt2 = GameDataManager.Instance.objFuse["rank_" + (baseTitan.rank + 1)].AsObject[key].AsObject["u"].AsInt;
		int currentCoins;
		int currentHardCurrency;
		int currentSkulls;
		if (!PlayerManager.Instance.player.ResourcesAvailable(aInt, aInt2, 0, out currentCoins, out currentHardCurrency, out currentSkulls))
		{
			PopupManager.Instance.ShowPopupNoResources(currentCoins, currentHardCurrency, RankUp);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		Utils.CreateResourcesParticles(aInt, aInt2, 0, fuseButton.gameObject);
		PlayerManager.Instance.player.RemoveResources(aInt, aInt2, 0, string.Format("rankup_{0}_{1}_{2}_{3}_{4}", baseTitan.body.titanPart.titanClass.ToString().ToLower(), baseTitan.body.titanPart.partType.ToString().ToLower(), baseTitan.body.titanPart.titanCategory.ToString().ToLower(), baseTitan.body.rarity.ToString().ToLower(), baseTitan.body.titanPart.partModification.ToString().ToLower()), "rankup");
		MegaManager.Instance.topBar.UpdateTopBar();
		// Every artifact with a positive amount in the panel is consumed before the rank-up is
		// applied.
		foreach (FusionArtifact artifact in artifactsPanel.artifacts)
		{
			if (artifact.ammount > 0)
			{
				PlayerManager.Instance.player.RemoveArtifact(artifact.artifactId, artifact.ammount);
			}
		}
		baseTitan.RankUp(true);
		CommandManager.Instance.SendPieceRankCommand(baseTitan);
		PlayerManager.Instance.player.goals.PieceRanked(baseTitan);
		GoalsManager.instance.RefreshGoals();
		rankAnimation.Init(this, true);
		AnalyticsManager.Instance.RankUp(baseTitan, (int)baseTitan.level);
	}

	public void GoToFuser()
	{
		// Switches to the artifacts tab as if its toggle had been pressed.
		toggleArtifacts.GetComponent<SwitchableButton>().Pressed();
		ArtifactsTogglePressed();
	}

	public void MaterialPressed(GameObject but)
	{
		PieceButtonController component = but.GetComponent<PieceButtonController>();
		// Ignored unless the button has a controller holding an inventory element; the part goes
		// back to the inventory and the slot is cleared.
		if (!(component == null) && !(component.element == null))
		{
			inventory.ReAdd(component);
			component.Init();
			inventory.ShowPage();
			UpdatePiecesPanel();
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		}
	}

	public void PieceSelected(Titan piece, bool resetMaterials = true)
	{
		int aMaxTiers = 1;
		if (resetMaterials)
		{
			subStatus = FusionSubStatus.PIECES;
			panelFusion.gameObject.SetActive(true);
		}
		// The inventory lists parts attached to no titan, minus those already in slots; with
		// resetMaterials the slots are emptied first, so nothing is removed.
		List<PlayerTitanPart> list = new List<PlayerTitanPart>();
		foreach (PlayerTitanPart value in PlayerManager.Instance.player.GetTitanParts().Values)
		{
			if (value.titan == null)
			{
				list.Add(value);
			}
		}
		if (resetMaterials)
		{
			PieceButtonController[] array = materialSlots;
			foreach (PieceButtonController pieceButtonController in array)
			{
				pieceButtonController.Init();
			}
		}
		PieceButtonController[] array2 = materialSlots;
		foreach (PieceButtonController pieceButtonController2 in array2)
		{
			if (pieceButtonController2.ptp != null)
			{
				list.Remove(pieceButtonController2.ptp);
			}
		}
		inventory.Init(list, this, aMaxTiers, true, null);
		statsTable.Init(baseTitan, this);
		artifactsPanel.Init(baseTitan, this);
		UpdatePiecesPanel();
		// resetMaterials forces the pieces tab; otherwise the current subStatus is redrawn.
		if (resetMaterials)
		{
			togglePieces.GetComponent<SwitchableButton>().Pressed();
			PiecesTogglePressed();
		}
		else
		{
			ChangeSubStatus();
		}
	}

	public void CurrentPiece(InventoryPiece piece)
	{
	}

	public void PiecesTogglePressed()
	{
		subStatus = FusionSubStatus.PIECES;
		ChangeSubStatus();
	}

	public void ArtifactsTogglePressed()
	{
		subStatus = FusionSubStatus.ARTIFACTS;
		ChangeSubStatus();
	}
}
