/*
 * Hangar logic that shows another player's titans, read from HangarController.enemyPlayer, in an
 * orthographic camera view. FirstInit saves the main camera's projection and size before
 * switching, and HomePressedShiftOuter restores them and destroys the hangar, so FirstInit must
 * run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowOffControllerLogic : IChangableHangarControllerLogic
{
	bool _wasPrespective;
	float _size;
	
	public void FirstInit(HangarController hc)
	{
		_wasPrespective = !Camera.main.orthographic;
		_size = Camera.main.orthographicSize;
		
		Camera.main.orthographic = true;
		
		Camera.main.orthographicSize = 5;
	}
	
	public void MidInit(HangarController hc)
	{
	}
	
	public void EndInit(HangarController hc)
	{
	}
	
	public HangarBuilding GetHangar(HangarController hc)
	{
		return (HangarBuilding) HangarController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
	}
	
	public bool IsTitanValid(HangarController hc, int id, TitanCollectionData collectionData = null, IHangarTitansFilter titansFilter = null)
	{
		Titan titan;
		// Valid only when enemyPlayer has a titan under the id as a string, with all pieces and
		// active data; collectionData and titansFilter are not used.
		return (HangarController.enemyPlayer.titans.TryGetValue(id.ToString(), out titan) && titan.HasAllPieces() && titan.titanData.active);
	}
	
	public void OnTitanValid(HangarController hc, int id, GameObject titanGo)
	{
	}
	
	public void UpgradeFinishedOuter(HangarController hc)
	{
		// Re-initializes only a hangar that is already initialized.
		if (hc.initialized)
		{
			hc.Init();
		}
	}
	
	public void ChangeStatusTutorial(HangarController hc, TitanCollectionData t, ITitanVisualizable hangarTitanVisualizer, ref ITitanVisualizable htTutorial)
	{
	}
	
	public void ChangeStatusTutorialEnd(HangarController hc, ITitanVisualizable htTutorial, List<ITitanVisualizable> titanPanels)
	{
		HangarController.enemyPlayer.modifiedCollections.Clear();
		
		((ScrollRectSnap)hc.snap).allianceHangarController = hc;
	}
	
	public void ChangeStatusEnd(HangarController hc)
	{
	}
	
	public void ChangeSubStatusOuter(HangarController hc, HangarController.HangarSubStatus subStatus)
	{
	}
	
	public bool HomePressedOuter(HangarController hc, HangarController.HangarSubStatus subStatus)
	{
		// Hides and closes the hangar popup and returns false; the camera is restored later in
		// HomePressedShiftOuter.
		hc.gameObject.SetActive(false);
		PopupManager.Instance.ClosePopup(hc.GetComponent<RectTransform>(), true, false, true);
		return false;
	}
	
	public void HomePressedShiftOuter(HangarController hc)
	{
		Camera.main.orthographic = !_wasPrespective;
		Camera.main.orthographicSize = _size;
		Object.Destroy(hc.gameObject);
	}
	
	public void RefreshTitansOuter(HangarController hc)
	{
	}
	
	public void TitanPanelPressedOuter(HangarController hc, GameObject go, bool b)
	{
	}
}
