/*
 * Holds a count c and two JSON arrays that are kept unparsed.
 */
using SimpleJSON;

public class AllianceWarsRewardsData
{
	public int c;
	public JSONArray pieces;
	public JSONArray pilots;
}
