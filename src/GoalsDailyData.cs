/*
 * Holds ten int counters of goal progress for the current day, such as forges, fusions, turrets
 * destroyed and PvP wins. The constructor reads them from a JSON object and CreateJSONData writes
 * them back under the same snake_case keys, so loading and then saving keeps every value; Reset
 * zeroes them all.
 */
using SimpleJSON;

public class GoalsDailyData
{
	public int numForged;

	public int assembled;

	public int pilot;

	public int fused;

	public int building;

	public int turrets;

	public int autobattle;

	public int pveMap;

	public int pvpAttack;

	public int pvpWin;

	public GoalsDailyData(JSONClass obj)
	{
		numForged = obj["num_forged"].AsInt;
		assembled = obj["assembled"].AsInt;
		pilot = obj["pilot"].AsInt;
		fused = obj["fused"].AsInt;
		building = obj["building"].AsInt;
		turrets = obj["turrets"].AsInt;
		autobattle = obj["autobattle"].AsInt;
		pveMap = obj["pve_map"].AsInt;
		pvpAttack = obj["pvp_attack"].AsInt;
		pvpWin = obj["pvp_win"].AsInt;
	}

	public JSONClass CreateJSONData()
	{
		JSONClass jSONClass = new JSONClass();
		jSONClass["num_forged"] = new JSONData(numForged);
		jSONClass["assembled"] = new JSONData(assembled);
		jSONClass["pilot"] = new JSONData(pilot);
		jSONClass["fused"] = new JSONData(fused);
		jSONClass["building"] = new JSONData(building);
		jSONClass["turrets"] = new JSONData(turrets);
		jSONClass["autobattle"] = new JSONData(autobattle);
		jSONClass["pve_map"] = new JSONData(pveMap);
		jSONClass["pvp_attack"] = new JSONData(pvpAttack);
		jSONClass["pvp_win"] = new JSONData(pvpWin);
		return jSONClass;
	}

	/// <summary>
	/// Clears the counters on this same instance, so an owner holding the reference sees the
	/// cleared values without replacing the object.
	/// </summary>
	public void Reset()
	{
		numForged = 0;
		assembled = 0;
		pilot = 0;
		fused = 0;
		building = 0;
		turrets = 0;
		autobattle = 0;
		pveMap = 0;
		pvpAttack = 0;
		pvpWin = 0;
	}
}
