/*
 * What the hangar view answers: init state, home, centered titan, selection and the assembler.
 */
using UnityEngine;

public interface IHangarController
{
	bool IsInitialized();
	bool HomePressed();
	GameObject GetCentered();
	void ClearSelected();
	void TitanPanelPressed(GameObject go, bool b = false);
	bool GoToAssembler(HangarTitanVisualizer t, bool showPilots);
}
