/*
 * Visualizer rules for viewing another player's titan read-only: on awake the repair, speed-up,
 * assembly and life controls are hidden, and the titan is looked up in
 * HangarController.enemyPlayer by the collection's id. Visualizers whose titan is missing or
 * incomplete are deactivated, and only the destroyed label and repair cost still react to the
 * titan's state.
 */
using UnityEngine;

public class ShowOffHangarVisualizerLogic : IChangableHangarVisualizerLogic
{
	public void AwakeLogic(HangarTitanVisualizer hangarVisualizer)
	{
		hangarVisualizer.lifeProgressBar.gameObject.SetActive(false);
		
		hangarVisualizer.repairButton.gameObject.SetActive(false);
		
		hangarVisualizer.repairProgressBar.gameObject.SetActive(false);
		
		hangarVisualizer.lblDestroyed.SetActive(false);
		
		hangarVisualizer.speedButton.gameObject.SetActive(false);
		hangarVisualizer.assembleSpeedUp.gameObject.SetActive(false);
		hangarVisualizer.assembleProgressBar.gameObject.SetActive(false);
		hangarVisualizer.claimAssembled.gameObject.SetActive(false);
		hangarVisualizer.assembleButton.gameObject.SetActive(false);
	}
	
	public void UpdateLogic(HangarTitanVisualizer hangarVisualizer)
	{
	}
	
	public void PreInitLogic(HangarTitanVisualizer hangarVisualizer)
	{
		// Must run before GetTitanRT, which reads collectionData.id.
		hangarVisualizer.collectionData = GameDataManager.Instance.titanTypes[hangarVisualizer.collectionId];
	}
	
	public Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer)
	{
		TitanCollectionData data = hangarVisualizer.collectionData;
		return (HangarController.enemyPlayer.titans.ContainsKey(data.id.ToString())) ? HangarController.enemyPlayer.titans[data.id.ToString()] : null;
	}
	
	public HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer)
	{
		return (HangarBuilding)HangarController.enemyPlayer.GetBuildingByBuildingType(BuildingType.HANGAR);
	}
	
	public void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt)
	{
		hangarVisualizer.gameObject.SetActive(rt != null && rt.HasAllPieces());
	}
	
	public void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow)
	{
	}
	
	public void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer)
	{
		Titan t = hangarVisualizer.titan;
		GameObject lblDestroyed = hangarVisualizer.lblDestroyed;
		
		// Missing or incomplete titans hide the destroyed label.
		if (t == null || t.HasAllPieces() == false)
		{
			lblDestroyed.SetActive(false);
		}
		else if (t.collected || t.collect <= -1)
		{
			// Uncollected and complete with collect at exactly -1: the label is hidden and the
			// cost recalculated.
			if (t.collected == false && t.HasAllPieces() == true && t.collect == -1)
			{
				lblDestroyed.SetActive(false);
				t.CalculateCost();
			}
			else if (t.endRepairTs == -1 || (t.endRepairTs == 0 && t.armor == 0))
			{
				lblDestroyed.SetActive(true);
				hangarVisualizer.SetRepairCost();
			}
			else if (t.endRepairTs == 0 && t.armor == t.stats.armor)
			{
				lblDestroyed.SetActive(false);
			}
			else if (t.endRepairTs == 0 && t.armor < t.stats.armor)
			{
				hangarVisualizer.SetRepairCost();
				lblDestroyed.SetActive(false);
			}
			else if (t.endRepairTs > 0)
			{
				lblDestroyed.SetActive(false);
			}
		}
	}
	
	public void UpdateProgressOuter(HangarTitanVisualizer hangarVisualizer, string pilot)
	{
	}
	
	public void SetLifeOuter(HangarTitanVisualizer hangarVisualizer)
	{
	}
	
	public void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost)
	{
	}
	
	public void PilotPressedOuter(HangarTitanVisualizer hangarVisualizer, IHangarController controller)
	{
	}
}
