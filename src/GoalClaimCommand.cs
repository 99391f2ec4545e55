/*
 * Builds a "goal_claim" request for one goal in a group once, at construction, and returns that
 * object from ToJSON.
 */
using System;
using SimpleJSON;

public class GoalClaimCommand : Command
{
    JSONClass objData;

    public GoalClaimCommand(string group, int goal)
    {
        // Replace rewrites every occurrence in the string, so "battle" becomes "battles" and
        // "upgrade" becomes "upgrades".
        group = group.Replace("battle", "battles");
        group = group.Replace("upgrade", "upgrades");

        id  = "goal_claim";
        objData     = new JSONClass();

        ts  = Utils.GetTimestamp();

        objData["cmd"]   =  new JSONData( id );
        objData["goal"]  =  new JSONData( goal );
        objData["group"] =  group;
        objData["ts"]    =  new JSONData( ts );
    }

    public override JSONClass ToJSON()
    {
        return objData;
    }
}
