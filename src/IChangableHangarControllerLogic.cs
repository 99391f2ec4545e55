/*
 * The hooks that make up a HangarController's logic, each taking the controller as its first
 * argument: three init stages, the hangar, titan validity and its follow-up, upgrade end, tutorial
 * status, sub status, home presses, titan refresh and panel presses.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IChangableHangarControllerLogic
{
	void FirstInit(HangarController hc);
	void MidInit(HangarController hc);
	void EndInit(HangarController hc);
	HangarBuilding GetHangar(HangarController hc);
	bool IsTitanValid(HangarController hc, int id, TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null);
	void OnTitanValid(HangarController hc, int id, GameObject titanGo);
	void UpgradeFinishedOuter(HangarController hc);
	/// <summary>
	/// htTutorial is passed by ref so an implementation can set the tutorial's visualizer, which
	/// ChangeStatusTutorialEnd then takes by value.
	/// </summary>
	void ChangeStatusTutorial(HangarController hc, TitanCollectionData t, ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial);
	void ChangeStatusTutorialEnd(HangarController hc, ITitanVisualizable htTutorial, List<ITitanVisualizable> titanPanels);
	void ChangeSubStatusOuter(HangarController hc, HangarController.HangarSubStatus subStatus);
	bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus);
	void HomePressedShiftOuter(HangarController hc);
	void RefreshTitansOuter(HangarController hc);
	void TitanPanelPressedOuter(HangarController hc, GameObject go, bool b);
}
