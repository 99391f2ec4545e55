/*
 * Holds a player level's xp, an unlock value and six reward groups as JSON objects.
 */
using SimpleJSON;

public class PlayerLevel
{
	public int xp;
	public JSONClass artifacts;
	public JSONClass pilots;
	public JSONClass buildings;
	public JSONClass resources;
	public JSONClass speedUps;
	public JSONClass forge;
	public int unlock;

	/// <summary>
	/// Returns false only when all six reward groups are empty; any group with an entry makes it
	/// true.
	/// </summary>
	public bool HasReward()
	{
		if (artifacts.Count == 0 &&
		    pilots.Count == 0 &&
		    buildings.Count == 0 &&
		    resources.Count == 0 &&
		    speedUps.Count == 0 &&
			forge.Count == 0)
		{
			return false;
		}

		return true;
	}
}
