/*
 * Builds a titan goal whose subtype is chosen once from its JSON data in the constructor. The two
 * overrides then switch on that subtype. They read live counters from the player's goal data on
 * each call rather than storing them, so the progress text and the claim check always agree.
 */
using UnityEngine;

public class GoalTitan : Goal
{

    public TitanClass titanClass;
    public int power;
    public string modification;

    public GoalTitan(int idValue, GoalCategory categoryValue, SimpleJSON.JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
    {
        // Daily goals never read a class, so titanClass keeps its default and only the daily
        // assembled counter matters.
        if (daily)
        {
            specifcType = GoalTypes.TITAN_DAILY;
        }
        else
        {   
            titanClass = Utils.GetClassByString(dataValue["class"].Value);
            // Keys are checked in order, so power wins over mod if both exist. With neither key,
            // the goal asks for one assembled titan of the class.
            if (dataValue.ContainsKey("power"))
            {
                specifcType = GoalTypes.TITAN_REACH_POWER;
                power = dataValue["power"].AsInt;
            }
            else if (dataValue.ContainsKey("mod"))
            {
                specifcType = GoalTypes.TITAN_COMBO_MODIFICATION;
                modification = dataValue["mod"].Value;
            }
            else
            {
                specifcType = GoalTypes.TITAN_CREATE;
            }
        }
    }

    public override string GetProgressText()
    {
        switch (specifcType)
        {
            case GoalTypes.TITAN_DAILY:
                return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.assembled, 1);
            case GoalTypes.TITAN_CREATE:
                return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetNumTitansAssembled(titanClass), 1);
            case GoalTypes.TITAN_REACH_POWER:
                // Example: a best power of 80 against a target of 100 shows 80/100, and
                // readyToClaim stays false until the best reaches 100.
                return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.goalsData.GetTitanMaxPower(titanClass), power);
        }
        // The modification subtype has no case here, so it falls back to the base text.
        return base.GetProgressText();
    }


    public override bool readyToClaim()
    {
        switch (specifcType)
        {
            case GoalTypes.TITAN_DAILY:
                    return PlayerManager.Instance.player.goals.dailyData.assembled >= 1;
            case GoalTypes.TITAN_CREATE:
                return PlayerManager.Instance.player.goals.goalsData.GetNumTitansAssembled(titanClass) >= 1;
            case GoalTypes.TITAN_REACH_POWER:
                return PlayerManager.Instance.player.goals.goalsData.GetTitanMaxPower(titanClass) >= power;
        }
        // Subtypes without a case, including the modification one, are never ready to claim.
        return false;
    }
}
