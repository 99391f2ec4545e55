/*
 * Drives the assemble and repair widgets of a hangar titan visualizer. Every widget is reached
 * through the visualizer's fields, and the titan comes from the player's titans keyed by the
 * collection id string. AwakeLogic turns both speed-up buttons into text-only buttons. UpdateLogic
 * uses the current timestamp to recompute the remaining assembly and repair time, and from that
 * the costs, progress bars and labels, and it finishes a repair whose end time has passed.
 * RefreshDataPanelsLogic chooses a single panel layout and mesh look from the titan's assembly,
 * repair and armor state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonHangarVisualizerLogic : IChangableHangarVisualizerLogic
{
	public CommonHangarVisualizerLogic()
	{
	}
	
	public void AwakeLogic(HangarTitanVisualizer hangarVisualizer)
	{
		PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp;
		// Removing the credit icon and amount leaves only the Text child, which is re-anchored to
		// zero so the label sits in the button's centre.
		Object.Destroy(assembleSpeedUp.transform.Find("icon_cr").gameObject);
		Object.Destroy(assembleSpeedUp.transform.Find("credits").gameObject);
		assembleSpeedUp.transform.Find("Text").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		hangarVisualizer.SetUpSpeedupBtnText(assembleSpeedUp.transform.Find("Text").GetComponent<Text>(), TextAnchor.MiddleCenter);

		// The repair speed-up button gets the same text-only treatment as the assembly one.
		PayCreditsButton speedButton = hangarVisualizer.speedButton;
		Object.Destroy(speedButton.transform.Find("icon_cr").gameObject);
		Object.Destroy(speedButton.transform.Find("credits").gameObject);
		speedButton.transform.Find("Text").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		hangarVisualizer.SetUpSpeedupRepairBtnText(speedButton.transform.Find("Text").GetComponent<Text>(), TextAnchor.MiddleCenter);
	}

	public void UpdateLogic(HangarTitanVisualizer hangarVisualizer)
	{
		// The timestamp is read once, so every remaining-time comparison in this call uses the
		// same instant.
		int timestamp = Utils.GetTimestamp();
		Titan titan = hangarVisualizer.titan;
		// Assembly is shown only for an uncollected titan with every piece and a collect timestamp
		// set. RefreshDataPanelsLogic treats a collect of -1 as ready to assemble but not started.
		if (titan != null && !titan.collected && titan.HasAllPieces() && titan.collect > -1)
		{
			// Seconds left until assembly completes, zero or negative once the collect time has
			// passed.
			int num = titan.collect - timestamp;
			// Remaining time is rounded up to whole minutes, so 61 seconds counts as 2. If that is
			// at or below the SPEEDUP_FREE global, the button shows the free text.
			if (Mathf.CeilToInt((float)num / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
				hangarVisualizer.SetSpeedupBtnString(LocalizationManager.Instance.GetText("tid_speedup_free"));
			else
				hangarVisualizer.SetSpeedupBtnString(LocalizationManager.Instance.GetText("tid_speedup_not_free"));
			PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp;
			PayResourcesButton assembleButton = hangarVisualizer.assembleButton;
			Slider assembleProgressBar = hangarVisualizer.assembleProgressBar;
			Text lblTimerAssembler = hangarVisualizer.lblTimerAssembler;
			if (num > 0)
			{
				lblTimerAssembler.text = Utils.SecondsToTimer(num);
				int cost = GameDataManager.Instance.GetBuildingByType(BuildingType.HANGAR).GetSpeedupCost(num);
				assembleSpeedUp.SetValues(cost, true);
				assembleButton.gameObject.SetActive(false);
				// The bar runs from collect minus cost[3] over a length of cost[3]. The 0.12 floor
				// keeps it visibly non-empty at the start.
				assembleProgressBar.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(titan.collect - titan.cost[3], titan.cost[3], null));
				hangarVisualizer.ShowSparks(timestamp);
			}
			else
			{
				// Assembly time is over: the timer widgets are swapped for the claim button, and a
				// tutorial or mini tutorial waiting on its speed-up step is advanced.
				assembleProgressBar.gameObject.SetActive(false);
				assembleSpeedUp.gameObject.SetActive(false);
				hangarVisualizer.claimAssembled.gameObject.SetActive(true);
				if (TutorialManager.instance.active && TutorialManager.instance.stepId == GameDataManager.Instance.tutorialConsts["tutorial_step_speedup"].AsInt)
					TutorialManager.instance.GoToNextStep(true);
				else if (TutorialManager.instance.activeMiniTutorial == 3 && TutorialManager.instance.stepId == GameDataManager.Instance.tutorialConsts["minitutorial_3_step_speedup"].AsInt)
					TutorialManager.instance.GoToNextStepMini(true);
			}
			// The timer and action labels alternate on the parity of the remaining seconds. With
			// 10 left the timer shows, with 9 the action label shows.
			lblTimerAssembler.gameObject.SetActive(Mathf.RoundToInt((float)num) % 2 == 0);
			hangarVisualizer.lblActionAssembler.gameObject.SetActive(Mathf.RoundToInt((float)num) % 2 == 1);
		}
		// Repair handling runs after the assembly block for any existing titan, whether or not
		// that block ran.
		if (titan == null) 
			return;
		
		// The repair end time has passed: the titan is marked repaired and the panels are rebuilt.
		if (titan.endRepairTs > 0 && titan.endRepairTs <= timestamp)
		{
			titan.FinishRepaired();
			hangarVisualizer.RefreshData();
		}
		else if (titan.endRepairTs > 0)
		{
			Text lblTimerRepair = hangarVisualizer.lblTimerRepair;
			// This mirrors the assembly bar, running from endRepairTs minus repairCost[2] over
			// repairCost[2], with the same 0.12 floor.
			hangarVisualizer.repairProgressBar.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(titan.endRepairTs - titan.repairCost[2], titan.repairCost[2], lblTimerRepair));
			int num2 = titan.endRepairTs - timestamp;
			if (Mathf.CeilToInt((float)num2 / 60f) <= GameDataManager.Instance.GetGlobal(GLOBAL.SPEEDUP_FREE).AsInt)
				hangarVisualizer.SetSpeedupRepairBtnString(LocalizationManager.Instance.GetText("tid_speedup_free"));
			else
				hangarVisualizer.SetSpeedupRepairBtnString(LocalizationManager.Instance.GetText("tid_speedup_not_free"));
			lblTimerRepair.gameObject.SetActive(Mathf.RoundToInt((float)num2) % 2 == 0);
			hangarVisualizer.lblActionRepair.gameObject.SetActive(Mathf.RoundToInt((float)num2) % 2 == 1);
			// The speed-up price comes from the hangar building's cost for the remaining seconds.
			int cost2 = GameDataManager.Instance.GetBuildingByType(BuildingType.HANGAR).GetSpeedupCost(num2);
			hangarVisualizer.speedButton.SetValues(cost2, true);
		}
	}

	public void PreInitLogic(HangarTitanVisualizer hangarVisualizer)
	{
	}

	public Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer)
	{
		TitanCollectionData collectionData = hangarVisualizer.collectionData; 
		// Returns null when the player owns no titan under this collection id.
		return PlayerManager.Instance.player.titans.ContainsKey(collectionData.id.ToString()) 
			? PlayerManager.Instance.player.titans[collectionData.id.ToString()] 
			: null;
	}

	public HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer)
	{
		// The cast throws InvalidCastException if the returned building is not a HangarBuilding.
		return (HangarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
	}

	public void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt)
	{
		//Current titan
		Mech currentMech = hangarVisualizer.GetMech();
		Titan currentTitan = hangarVisualizer.titan;

		//Phantom color
		Material phantomMat = SharedImagesManagerEx.Instance.GetPhantomMaterial(hangarVisualizer.collectionTitan.titanClass);
		Color noColor = Color.white;
		noColor.a = 0f;

		Debug.LogFormat("<color=yellow>{0}</color>", phantomMat);
		// With no titan, the whole mech gets the phantom material. Otherwise each missing part
		// gets phantom, a part whose uid is in modifiedTitanParts gets the new-piece shader with a
		// transparent colour, and other parts are left as they are.
		if (currentTitan == null)
		{
			currentMech.SetMaterial(phantomMat);
		}
		else
		{
			//Body
			if( currentTitan.body == null ) currentMech.SetMaterialBodyPart(phantomMat, TitanPartType.BODY, TitanArm.NONE);
			else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(currentTitan.body.uid)) currentMech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.BODY, TitanArm.NONE, noColor , SharedImagesManagerEx.Instance.newPieceColor);
				
			//Legs
			if (currentTitan.legs == null) currentMech.SetMaterialBodyPart(phantomMat, TitanPartType.LEGS, TitanArm.NONE);
			else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(currentTitan.legs.uid)) currentMech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.LEGS, TitanArm.NONE, noColor , SharedImagesManagerEx.Instance.newPieceColor);
		
			//Arms
			if (currentTitan.arm_left == null) currentMech.SetMaterialBodyPart(phantomMat, TitanPartType.ARM, TitanArm.LEFT);
			else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(currentTitan.arm_left.uid)) currentMech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.LEFT, noColor , SharedImagesManagerEx.Instance.newPieceColor);

			if (currentTitan.arm_right == null) currentMech.SetMaterialBodyPart(phantomMat, TitanPartType.ARM, TitanArm.RIGHT);
			else if (PlayerManager.Instance.player.modifiedTitanParts.Contains(currentTitan.arm_right.uid)) currentMech.SetShaderBodyPart(SharedImagesManagerEx.Instance.newPieceShader, TitanPartType.ARM, TitanArm.RIGHT, noColor , SharedImagesManagerEx.Instance.newPieceColor);
		}

		// This runs after every material change above, so the stored set includes the phantom and
		// new-piece looks.
		hangarVisualizer.StoreInitMaterials();
	}

	public void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow)
	{
		Mech mech = hangarVisualizer.GetMech();
		// A delayed show hides the mech now and calls ShowTitan through LeanTween after 1 second.
		// Otherwise the mech is just made visible.
		if (delayShow)
		{
			if (mech.gameObject.activeSelf)
				mech.gameObject.SetActive(false);
			LeanTween.delayedCall(1f, new System.Action(hangarVisualizer.ShowTitan));
		}
		else if (!mech.gameObject.activeSelf)
			mech.gameObject.SetActive(true);
	}

	public void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer)
	{
		Titan titan = hangarVisualizer.titan;
		Slider lifeProgressBar = hangarVisualizer.lifeProgressBar; 
		PayResourcesButton repairButton = hangarVisualizer.repairButton;
		Slider repairProgressBar = hangarVisualizer.repairProgressBar;
		GameObject lblDestroyed = hangarVisualizer.lblDestroyed;
		PayCreditsButton speedButton = hangarVisualizer.speedButton;
		PayCreditsButton assembleSpeedUp = hangarVisualizer.assembleSpeedUp; 
		Slider assembleProgressBar = hangarVisualizer.assembleProgressBar;
		Button claimAssembled = hangarVisualizer.claimAssembled;
		PayResourcesButton assembleButton = hangarVisualizer.assembleButton;

		// The branches are tested in order and the first match wins. The incomplete and assembling
		// cases come before the collected-titan cases.
		if (titan == null || !titan.HasAllPieces())
		{
			hangarVisualizer.SetPanelsState(false, false, false, false, false, false, false, false, false);
			hangarVisualizer.NormalMesh();
		}
		else if (!titan.collected && titan.collect > -1)
		{
			hangarVisualizer.SetPanelsState(false, false, false, false, false, true, true, false, false);
			hangarVisualizer.NormalMesh();
		}
		else if (!titan.collected && titan.HasAllPieces() && titan.collect == -1)
		{
			hangarVisualizer.SetPanelsState(false, false, false, false, false, false, false, false, true);
			// The cost is recalculated before cost[1] and cost[2] are read for the assemble
			// button.
			titan.CalculateCost();
			assembleButton.SetValues(titan.cost[1], titan.cost[2], true);
			hangarVisualizer.NormalMesh();
		}
		else if (titan.endRepairTs == -1 || (titan.endRepairTs == 0 && titan.armor == 0u))
		{
			hangarVisualizer.SetPanelsState(false, true, false, true, false, false, false, false, false);
			hangarVisualizer.SetRepairCost();
			hangarVisualizer.GrayMesh(false);
		}
		else if (titan.endRepairTs == 0 && titan.armor == titan.stats.armor)
		{
			hangarVisualizer.SetPanelsState(true, false, false, false, false, false, false, false, false);
			hangarVisualizer.NormalMesh();
		}
		else if (titan.endRepairTs == 0 && titan.armor < titan.stats.armor)
		{
			lifeProgressBar.gameObject.SetActive(true);

			repairButton.gameObject.SetActive(true);
			hangarVisualizer.SetRepairCost();

			repairProgressBar.gameObject.SetActive(false);

			lblDestroyed.SetActive(false);

			speedButton.gameObject.SetActive(false);

			assembleSpeedUp.gameObject.SetActive(false);

			assembleProgressBar.gameObject.SetActive(false);

			claimAssembled.gameObject.SetActive(false);

			assembleButton.gameObject.SetActive(false);

			Debug.Log("armor : " + titan.armor + " stats armor: " + titan.stats.armor);
			hangarVisualizer.NormalMesh();
		}
		else if (titan.endRepairTs > 0)
		{
			hangarVisualizer.SetPanelsState(false, false, true, false, true, false, false, false, false);
			hangarVisualizer.GrayMesh(true);
		}
	}

	public void SetLifeOuter(HangarTitanVisualizer hangarVisualizer)
	{
		hangarVisualizer.SetLife();
	}

	public void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost)
	{
		// cost[0] and cost[1] go to the repair button as its two resource amounts.
		hangarVisualizer.repairButton.SetValues(cost[0], cost[1], true);
	}

	public void PilotPressedOuter(
		HangarTitanVisualizer hangarVisualizer, 
		IHangarController controller
	)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// Plays a click, then asks the controller to open the assembler for this visualizer with
		// false.
		controller.GoToAssembler(hangarVisualizer, false);
	}
}
