/*
 * A titan shown in a hangar view: it keeps an index, a load tag and collection data, is prepared
 * through PreInit (which takes the IHangarController), PostInit, ReInit and Reset, and reports
 * switches to a callback.
 */
using System;
using UnityEngine;

public interface ITitanVisualizable
{
	void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch);
	bool IsInViewport();
	bool IsInCommonHangar();
	void SetIsInCommonHangar(bool isInCommonHangar);
	int GetIndex();
	void SetIndex(int i);
	void SetLoadTag(string loadTag);
	TitanCollectionData GetCollectionData();
	Titan GetTitan();
	void PreInit(TitanCollectionData aCollectionData, IHangarController aController, bool delayShow = false, string loadTag = null);
	void Reset();
	void PostInit();
	void ReInit();
	void RefreshData();
	void RepairPressed();
	void PrepareForMiniTutorial();
	GameObject GetGameObject();
	Transform GetTransform();
}
