/*
 * Represents an artifact only by its rarity. It can be built from a rarity, from an index cast to
 * ArtifactRarity, or from a JSON id whose text before an underscore names the rarity.
 * CreateJSONData writes the lowercased rarity as the id, which GetArtifactBasedOnString reads back
 * as the same rarity.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class Artifact
{
	public ArtifactRarity rarity;

	public Artifact(ArtifactRarity aRarity)
	{
		rarity = aRarity;
	}

	public Artifact(JSONClass obj)
	{
		Artifact temp = GetArtifactBasedOnString(obj["id"].Value);

		rarity = temp.rarity;
	}

	public string name
	{
		get
		{
			return string.Format("{0}", rarity.ToString().ToLower());
		}
	}

	public static Color GetRarityColor(Artifact a)
	{
		return Constants.colors[(int)a.rarity];
	}

	/// <summary>
	/// Compares rarity only; this overload does not override object.Equals.
	/// </summary>
	public bool Equals(Artifact obj)
	{
		return rarity == obj.rarity;
	}

	public static Artifact GetArtifactBasedOnIndex(int index)
	{
		return new Artifact((ArtifactRarity)index);
	}
	
	public static Artifact GetArtifactBasedOnString(string s)
	{
		string[] split = s.Split("_"[0]);

		ArtifactRarity rarity = ArtifactRarity.COMMON;

		// Only the text before the first underscore counts, and case is ignored. For example,
		// rare_3 gives RARE, and any unmatched prefix falls back to COMMON.
		switch (split[0].ToLower())
		{
			case "poor":
				rarity = ArtifactRarity.POOR;
				break;
			case "common":
				rarity = ArtifactRarity.COMMON;
				break;
			case "uncommon":
				rarity = ArtifactRarity.UNCOMMON;
				break;
			case "rare":
				rarity = ArtifactRarity.RARE;
				break;
			case "epic":
				rarity = ArtifactRarity.EPIC;
				break;
			case "legendary":
				rarity = ArtifactRarity.LEGENDARY;
				break;
		}

		return new Artifact (rarity);
	}

	public JSONClass CreateJSONData()
	{
		JSONClass dataArtifact = new JSONClass ();
		dataArtifact["id"] = rarity.ToString().ToLower();

		return dataArtifact;
	}

}
