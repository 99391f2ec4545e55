/*
 * Builds a PvP-win goal that needs number wins, taken from the daily pvpWin counter. Empty JSON
 * data means one win, and an amount key sets the count.
 */
using UnityEngine;

public class GoalWinPVP : Goal
{

    public string titanClass;
    public int rank;
    public string type;
    public int number;
    
    public GoalWinPVP(int idValue, GoalCategory categoryValue, SimpleJSON.JSONClass dataValue, string typeValue, string rewardType, uint rewardValue, int time, bool daily) : base(idValue, categoryValue, dataValue, typeValue, rewardType, rewardValue, time)
    {
        // Data that is neither empty nor holds an amount leaves number at 0, so readyToClaim is
        // true from the start.
        if (dataValue.ToString() == "{}")
        {
            specifcType = GoalTypes.WIN_PVP;
            number = 1;
        }
        else if (dataValue.ContainsKey("amount"))
        {
            number = dataValue["amount"].AsInt;
            specifcType = GoalTypes.WIN_PVP;
        }
    }

    public override string GetProgressText()
    {
        // Uses the same counter and target as readyToClaim; for example, 2 wins of 3 shows 2/3.
        return string.Format("{0}/{1}", PlayerManager.Instance.player.goals.dailyData.pvpWin, number);
    }

    public override bool readyToClaim()
    {
        return PlayerManager.Instance.player.goals.dailyData.pvpWin >= number;
    }

}
