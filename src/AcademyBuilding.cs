/*
 * Tracks the player's pilot cards and the skill-point timer for the academy building, and turns
 * card totals into pilot unlocks and medal upgrades. The constructor keeps the raw card JSON, and
 * CheckCards must run before GetPilotsCards, AddCards or CreateJSONData, since those use
 * pilotsCards, which the constructor leaves unset. AddCards caps each total, unlocks a pilot once
 * its unlock threshold is reached and recomputes medals. The result says whether the UI should
 * celebrate an unlock, an upgrade or nothing.
 */
using UnityEngine;

using SimpleJSON;

public class AcademyBuilding : PlayerBuilding 
{
	/// <summary>
	/// Start of the skill-point regeneration window; 0 means the points are full.
	/// </summary>
	public int startTs;
	public ObmelorDictionary<string, int> pilotsCards;
    /// <summary>
    /// Raw card counts from the save, kept until CheckCards copies them into pilotsCards.
    /// </summary>
    public JSONClass objCards;

    public AcademyBuilding(BuildingType aBuildingType, int aCurrentLevel, JSONClass obj) : base(aBuildingType, aCurrentLevel) 
	{
        startTs = obj["start"].AsInt;
        objCards = obj["pilot_cards"].AsObject;
    }

    public override JSONClass CreateJSONData()
    {
        JSONClass obj = base.CreateJSONData();

        obj["start"] =  new JSONData(startTs);
       
		JSONClass jsonPilots = new JSONClass();
		foreach (var pilot in pilotsCards) {
			jsonPilots[pilot.Key] = new JSONData(pilot.Value);
		}
		obj["pilot_cards"] = jsonPilots;

        return obj;
    }
    public void CheckCards()
    {        
        // Rebuilding from scratch means card totals are not added twice when CheckCards runs
        // again.
        pilotsCards = new ObmelorDictionary<string, int>();
        foreach (var pilot in objCards.AsObject)
        {
			// Going through AddCards applies the cap and the unlock rule to the saved counts, so a
			// saved total that now meets the threshold unlocks the pilot and sends the unlock
			// command.
			var pilotCelebration = this.AddCards(pilot.Key, pilot.Value.AsInt);
			if (pilotCelebration.celebrationType == PilotCelebrationType.NEW) {
				CommandManager.Instance.SendPilotUnlockCommand(pilot.Key);
			}
        }
    }

	public void UpgradeFinished() {
        int points = GameDataManager.Instance.academyData[this.currentLevel].unlockPoints;
		PlayerManager.Instance.player.SaveData();
	}

	public void SkillPointUsed() {
		SkillPointsData skillPointsData = GameDataManager.Instance.skillPointsData;
		int currentTs = Utils.GetTimestamp();
		// Worked example with maxPoints 5 and time2point 600: from full (0), startTs becomes now
		// minus 2400, so 4 whole intervals have passed and 4 of 5 points remain after this use.
		if (this.startTs == 0) {
			this.startTs = currentTs - (skillPointsData.maxPoints - 1) * skillPointsData.time2point;
		} else {
			int addPoints = Mathf.FloorToInt((float)(currentTs - this.startTs) / (float)skillPointsData.time2point);
			addPoints = Mathf.Min(addPoints, skillPointsData.maxPoints);

			// While not full, moving startTs forward one interval removes exactly one earned
			// point; when full, the window restarts as in the first branch.
			if (addPoints < skillPointsData.maxPoints) {
				this.startTs += skillPointsData.time2point;
			} else {
				this.startTs = currentTs - (skillPointsData.maxPoints - 1) * skillPointsData.time2point;
			}
		}
	}

	public void RefillSkillPoints() {
		this.startTs = 0;
	}

	public int GetPilotsCards(string pilot) {
		if (!this.pilotsCards.ContainsKey(pilot)) {
			return 0;
		}

		return this.pilotsCards[pilot];
	}

	public int GetPilotMedals(string pilot) {
		if (!PlayerManager.Instance.player.pilots.ContainsKey(pilot)) {
			return 0;
		}

		return PlayerManager.Instance.player.pilots[pilot].medals;
	}

	public PilotCelebrationData AddCards(string pilot, int cards) {
		if (!this.pilotsCards.ContainsKey(pilot))
		{
			this.pilotsCards.Add(pilot, 0);
		} 
		// The total is capped at the last entry of cardsToUnlock, so extra cards beyond the final
		// level are dropped.
		this.pilotsCards[pilot] = Mathf.Min(this.pilotsCards[pilot] + cards, 
			GameDataManager.Instance.pilots[pilot].cardsToUnlock[GameDataManager.Instance.pilots[pilot].cardsToUnlock.Count-1]);

		PilotData pilotData = GameDataManager.Instance.pilots[pilot];

		// Unlocks only pilots the player doesn't own yet and only once the card count reaches the
		// unlock threshold.
		if (!PlayerManager.Instance.player.pilots.ContainsKey(pilot) &&
			this.pilotsCards[pilot] >= GameDataManager.Instance.GetCardsToUnlock(pilot))
		{
			PlayerManager.Instance.player.AddPilot(pilotData);
			AnalyticsManager.Instance.UnlockPilot(pilot);
			PlayerManager.Instance.player.pilots[pilot].medals = pilotData.GetMedals(this.pilotsCards[pilot]);

			PilotCelebrationData pilotCelebrationData = new PilotCelebrationData(PilotCelebrationType.NEW, pilot);

			return new PilotCelebrationData(PilotCelebrationType.NEW, pilot);
		}
		else if (PlayerManager.Instance.player.pilots.ContainsKey(pilot))
		{
			PlayerPilot playerPilot = PlayerManager.Instance.player.pilots[pilot];
			PilotCelebrationData pilotCelebrationData = new PilotCelebrationData(PilotCelebrationType.UPGRADE, pilot);
			
			pilotCelebrationData.SetStats(
				playerPilot.GetDamageStat(), 
				playerPilot.GetArmorStat(), 
				playerPilot.GetSpeedStat(),
				playerPilot.GetResistance());

			int previousMedals = PlayerManager.Instance.player.pilots[pilot].medals;
			PlayerManager.Instance.player.pilots[pilot].medals = pilotData.GetMedals(this.pilotsCards[pilot]);
			
			// An owned pilot returns UPGRADE, with its stats from before the medal change, only
			// when the new card total raises its medal count.
			if (previousMedals < PlayerManager.Instance.player.pilots[pilot].medals)
			{
				return pilotCelebrationData;
			}				
		}

		return new PilotCelebrationData(PilotCelebrationType.NONE, pilot);
	}
}
