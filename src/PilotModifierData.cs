/*
 * Reads seven float coefficients for pilot modifiers from one JSON object into fields.
 */
using UnityEngine;
using SimpleJSON;

public class PilotModifierData
{
	public float collectionPos;
	public float collectionNeg;
	public float collectionPosLevelup;

	public float strength2dmg;
	public float defense2armor;
	public float agility2speed;
	public float tactic2res;

	/// <summary>
	/// Each field is read with AsFloat from a fixed snake_case key, so the JSON must use exactly
	/// these key names.
	/// </summary>
	public PilotModifierData(JSONClass obj)
	{
		this.collectionPos = obj["collection_pos"].AsFloat;
		this.collectionNeg = obj["collection_neg"].AsFloat;
		this.collectionPosLevelup = obj["collection_pos_levelup"].AsFloat;
		this.strength2dmg = obj["strength2dmg"].AsFloat;
		this.defense2armor = obj["defense2armor"].AsFloat;
		this.agility2speed = obj["agility2speed"].AsFloat;
		this.tactic2res = obj["tactic2res"].AsFloat;
	}
}
