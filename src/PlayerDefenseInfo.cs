/*
 * Holds a named list of evo values. The JSON constructor sets pointsUsed to their sum, the default
 * constructor starts with a single 0, and ToJSON writes only the evos.
 */
using System.Collections.Generic;
using SimpleJSON;

public class PlayerDefenseInfo
{
	public string name;

	public List<int> evos;

	public int pointsUsed;

	public PlayerDefenseInfo()
	{
		evos = new List<int>();
		evos.Add(0);
	}

	public PlayerDefenseInfo(JSONArray arEvos)
	{
		evos = new List<int>();
		for (int i = 0; i < arEvos.Count; i++)
		{
			evos.Add(arEvos[i].AsInt);
			pointsUsed += arEvos[i].AsInt;
		}
	}

	public JSONArray ToJSON()
	{
		JSONArray jSONArray = new JSONArray();
		for (int i = 0; i < evos.Count; i++)
		{
			jSONArray.Add(new JSONData(evos[i]));
		}
		return jSONArray;
	}
}
