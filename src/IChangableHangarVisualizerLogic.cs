/// <summary>
/// Swappable logic of a HangarTitanVisualizer, each member taking the visualizer first: its Awake
/// and Update steps, pre-init, materials for the titan rt, the init end with an optional delayed
/// show, its titan and assembler, data panels, life, repair cost and the pilot press.
/// </summary>
public interface IChangableHangarVisualizerLogic
{
	void AwakeLogic(HangarTitanVisualizer hangarVisualizer);
	void UpdateLogic(HangarTitanVisualizer hangarVisualizer);
	void PreInitLogic(HangarTitanVisualizer hangarVisualizer);
	Titan GetTitanRT(HangarTitanVisualizer hangarVisualizer);
	HangarBuilding GetAssembler(HangarTitanVisualizer hangarVisualizer);
	void InitSetMaterialsLogic(HangarTitanVisualizer hangarVisualizer, Titan rt);
	void InitEndLogic(HangarTitanVisualizer hangarVisualizer, bool delayShow);
	void RefreshDataPanelsLogic(HangarTitanVisualizer hangarVisualizer);
	void SetLifeOuter(HangarTitanVisualizer hangarVisualizer);
	void SetRepairCostButtonValues(HangarTitanVisualizer hangarVisualizer, int[] cost);
	void PilotPressedOuter(HangarTitanVisualizer hangarVisualizer, IHangarController controller);
}
