/// <summary>
/// A resource building: data, level, max and gathered amounts, stats update, gathered reset.
/// </summary>
public interface IExtractorBuilding
{
	BuildingData getBuildingData();
	int getCurrentLevel();
	int max();
	int gathered();
	void updateStats();
	void resetGathered();
}
