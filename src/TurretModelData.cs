/*
 * Reads a turret's reference and its model_0, model_1, ... integers from JSON, stopping at the
 * first missing index, so keys model_0, model_1 and model_3 yield two values.
 */
using System.Collections.Generic;
using SimpleJSON;

public class TurretModelData
{
	public string reference;
	public List <int> values = new List <int>();

	public TurretModelData(JSONClass obj)
	{
		reference = obj ["ref"].Value;

		for (int i = 0; obj.ContainsKey ("model_" + i); i++) {
			values.Add (obj ["model_" + i].AsInt);
		}
	}
}
