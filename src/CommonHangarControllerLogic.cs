/*
 * Supplies the default hangar behaviour that HangarController delegates to through the
 * IChangableHangarControllerLogic hooks. It covers the init phases, titan filtering, tutorial
 * focus, sub-status switching and the home button. FirstInit hides the fuser, MidInit removes
 * tutorial-configured parts and titans from the player while a tutorial is active, and EndInit
 * hides the assembler and the loading screen. ChangeStatusTutorial may store a titan visualizer as
 * the tutorial focus through its ref parameter, and ChangeStatusTutorialEnd then moves that
 * visualizer to the front of the panel list.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class CommonHangarControllerLogic : IChangableHangarControllerLogic
{
	public void FirstInit(HangarController hc)
	{
		hc.fusionController.gameObject.SetActive(false);
	}

	public void MidInit(HangarController hc)
	{
		// Runs only during an active tutorial: each id under "pieces_to_remove" is removed as a
		// titan part, then each id under "titans_to_remove" is removed as a titan.
		if (TutorialManager.instance.active)
		{
			JSONArray aArray = GameDataManager.Instance.tutorialConsts["pieces_to_remove"].AsArray;
			int i = 0;
			for (int count = aArray.Count; i < count; i++)
			{
				PlayerManager.Instance.player.RemoveTitanPart(aArray[i].Value);
			}
			JSONArray aArray2 = GameDataManager.Instance.tutorialConsts["titans_to_remove"].AsArray;
			int j = 0;
			for (int count2 = aArray2.Count; j < count2; j++)
			{
				PlayerManager.Instance.player.RemoveTitan(aArray2[j].Value);
			}
		}
	}

	public void EndInit(HangarController hc)
	{
		hc.assemblerController.gameObject.SetActive(false);
		MainMenuController.Instance.HideLoading();
	}

	public bool IsTitanValid(HangarController hc, int id, TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null)
	{
		// A null collectionData passes the active check but is still handed to a non-null filter;
		// with no data and no filter the titan is valid.
		return (collectionData == null || collectionData.active) && (titansFilter == null || titansFilter.IsValid(collectionData));
	}

	public void OnTitanValid(HangarController hc, int id, GameObject titanGo)
	{
		if (!titanGo.activeSelf)
		{
			titanGo.SetActive(true);
		}
		// Reset runs for every valid titan, whether or not it was already active.
		titanGo.GetComponent<ITitanVisualizable>().Reset();
	}

	public HangarBuilding GetHangar(HangarController hc)
	{
		return (HangarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
	}

	public void UpgradeFinishedOuter(HangarController hc)
	{
	}

	public void ChangeStatusTutorial(HangarController hc, TitanCollectionData t, ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial)
	{
		// This check stands apart from the chain below, so during the main tutorial a matching
		// battle or mini-tutorial case can overwrite htTutorial again.
		if (TutorialManager.instance.active && t.id == GameDataManager.Instance.tutorialConsts["id_titan_tutorial"].AsInt)
		{
			htTutorial = hangarTitanVisualizer;
			htTutorial.PrepareForMiniTutorial();
		}
		// At most one of battle tutorial 3, mini tutorial 3 and mini tutorial 4 applies, tried in
		// that order, each against its own titan id constant.
		if (TutorialManager.instance.activeBattleTutorial == 3 && t.id == GameDataManager.Instance.tutorialConsts["id_titan_battletutorial_3"].AsInt)
		{
			htTutorial = hangarTitanVisualizer;
			htTutorial.PrepareForMiniTutorial();
		}
		else if (TutorialManager.instance.activeMiniTutorial == 3 && t.id == GameDataManager.Instance.tutorialConsts["id_titan_minitutorial_3"].AsInt)
		{
			htTutorial = hangarTitanVisualizer;
			htTutorial.PrepareForMiniTutorial();
		}
		else if (TutorialManager.instance.activeMiniTutorial == 4 && t.id == GameDataManager.Instance.tutorialConsts["id_titan_minitutorial_4"].AsInt)
		{
			htTutorial = hangarTitanVisualizer;
			htTutorial.PrepareForMiniTutorial();
		}
	}

	public void ChangeStatusTutorialEnd(HangarController hc, ITitanVisualizable htTutorial, List<ITitanVisualizable> titanPanels)
	{
		if (htTutorial != null)
		{
			// Remove then Insert moves the focus titan to index 0, e.g. [A, B, T] becomes [T, A,
			// B]; if it was absent it is simply added at the front.
			titanPanels.Remove(htTutorial);
			titanPanels.Insert(0, htTutorial);
		}
		// The drag and snap callbacks are registered again on every call.
		hc.snap.SetOnBeginDragCallback(hc.OnBeginDrag);
		hc.snap.SetOnSnapEndCallback(hc.OnSnapEnd);
	}

	public void ChangeSubStatusOuter(HangarController hc, HangarController.HangarSubStatus subStatus)
	{
		hc.normalPanel.gameObject.SetActive(subStatus == HangarController.HangarSubStatus.NORMAL);
		if (subStatus == HangarController.HangarSubStatus.COLLECTIONS)
		{
			hc.LoadCollections();
		}
	}

	/// <summary>
	/// Returns false when an open assembler or fuser handles the press or when collections go back
	/// to normal; returns true only after returning to the main menu.
	/// </summary>
	public bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus)
	{
		NewAssemblerController assemblerController = hc.assemblerController;
		FusionController fusionController = hc.fusionController;
		bool result = true;
		if (assemblerController.gameObject.activeSelf)
		{
			assemblerController.HomePressed();
			return false;
		}
		if (fusionController.gameObject.activeSelf)
		{
			fusionController.HomePressed();
			return false;
		}
		if (subStatus == HangarController.HangarSubStatus.COLLECTIONS)
		{
			ChangeSubStatusOuter(hc, subStatus = HangarController.HangarSubStatus.NORMAL);
			result = false;
		}
		else
		{
			MainMenuController.Instance.ReturnToMainMenu(hc.gameObject.GetComponent<RectTransform>());
			hc.initialized = false;
		}
		// The static titanToOpen is cleared whenever the press is not handled by the assembler or
		// fuser.
		HangarController.titanToOpen = null;
		return result;
	}

	public void HomePressedShiftOuter(HangarController hc)
	{
	}

	public void RefreshTitansOuter(HangarController hc)
	{
		hc.mainPanel.gameObject.SetActive(true);
		hc.assemblerController.gameObject.SetActive(false);
	}

	public void TitanPanelPressedOuter(HangarController hc, GameObject go, bool b)
	{
		// A first tap on a panel snaps to it; a tap on the panel already clicked jumps at once and
		// opens the assembler for that titan.
		if (go != hc.clicked)
		{
			hc.snap.MoveTo(go);
			hc.clicked = go;
		}
		else
		{
			hc.snap.MoveImmediate();
			hc.clicked = go;
			hc.GoToAssembler(go.GetComponent<HangarTitanVisualizer>(), false);
		}
	}
}
