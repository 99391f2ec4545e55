/*
 * Tracks a player's building type, level and upgrade time, caching its BuildingData from
 * GameDataManager. Only the level is serialized, as a string.
 */
using SimpleJSON;

public class PlayerBuilding
{
	private int _currentLevel;

	public BuildingType buildingType;

	public int upgradeTime;

	public BuildingData buildingData;

	public int currentLevel
	{
		get
		{
			return _currentLevel;
		}
		set
		{
			_currentLevel = value;
		}
	}

	public PlayerBuilding(BuildingType aBuildingType, int aCurrentLevel)
	{
		// A market always starts at level 1, whatever level is passed in.
		if (aBuildingType == BuildingType.MARKET)
		{
			currentLevel = 1;
		}
		else
		{
			currentLevel = aCurrentLevel;
		}
		buildingType = aBuildingType;
		buildingData = GameDataManager.Instance.GetBuildingByType(aBuildingType);
	}

	public virtual JSONClass CreateJSONData()
	{
		JSONClass jSONClass = new JSONClass();
		jSONClass["level"] = currentLevel.ToString();
		return jSONClass;
	}

	public void Open()
	{
		if (currentLevel == 0)
		{
			currentLevel = 1;
		}
	}
}
