/*
 * Works out uranium gathered since the extractor's start stamp from the hourly production, the
 * global extractor speed-up and the level cap. All stats come from the "u" table, and the logic
 * matches the titanium extractor.
 */
using UnityEngine;

using SimpleJSON;

public class ExtractorUraniumBuilding : PlayerBuilding, IExtractorBuilding {
    private int _max;
    private int _prod;
    private int _startTs;

    private int _min;
    
	public ExtractorUraniumBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj)
        : base(aBuildingType, aCurrentLevel)
    {
        updateStats();
        _startTs = obj["start"].AsInt;
        // A missing or zero "start" in obj is replaced by the current time here.
        StartTs();
    }

	public BuildingData getBuildingData(){
		return this.buildingData;
	}

    public int getCurrentLevel(){
        return this.currentLevel;
    }

    public int max() {
        return _max;
    }

	public int min() {
		return _min;
	}

    public int gathered() {
        // Elapsed seconds times production per second times (1 + speed-up), clamped to _max and
        // then rounded.
        float gathered = (Utils.GetTimestamp() - _startTs) * ((float)_prod / 3600) * (1.0f + GlobalVariables.SPEED_UP_EXTRACTORS);
        if (gathered >= (float)_max)
        {
            gathered = (float)_max;
        }
        return Mathf.RoundToInt(gathered);
    }

    public void StartTs()
    {
        if (_startTs <= 0) {
            _startTs = Utils.GetTimestamp();
        }
    }


    /// <summary>
    /// Reloads max, production and min for currentLevel, so it must run again after an upgrade.
    /// </summary>
    public void updateStats()
    {
        _max = GameDataManager.Instance.extractorsBuildingsData["u"][currentLevel].max;
        _prod = GameDataManager.Instance.extractorsBuildingsData["u"][currentLevel].production;
        _min = GameDataManager.Instance.extractorsBuildingsData["u"][currentLevel].min;
    }

    public void resetGathered()
    {
        _startTs = Utils.GetTimestamp();
    }
    
	/// <summary>
	/// Example: _max 500, 200 gathered, rate 0.5 per second gives 600 seconds; once full it returns
	/// 0.
	/// </summary>
	public int timeToFill()
    {
        if (gathered() == _max)
        {
            return 0;
        }
        return Mathf.RoundToInt((_max - gathered()) / (((float)_prod / 3600)*(1.0f + GlobalVariables.SPEED_UP_EXTRACTORS)));
    }


	public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        obj["start"] =  new JSONData(_startTs);
        return obj;
    }
}
