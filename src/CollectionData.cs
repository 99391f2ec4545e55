/*
 * Describes one collection entry: a titan class, a category and a modification for each of body,
 * legs and arms, plus an attack type, all parsed from JSON strings by a case-insensitive match
 * against enum names. It also returns the settings for loading its image from the Resources
 * "Collections/" folder.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class CollectionData : DownloadableImage {
	public string id;
	public int order;

	public TitanClass titanClass;
	public TitanCategory bodyCat;
	public TitanPartModification bodyMod;
	public TitanCategory legsCat;
	public TitanPartModification legsMod;
	public TitanCategory armsCat;
	public TitanPartModification armsMod;
	public AttackType attackType;

	public string tid;
	public bool hybrid;
	public bool secret;
	public bool special;

	public CollectionData(JSONClass obj) {
		string tClass = obj["class"].Value;
		// A class string with no matching enum name leaves titanClass at its default, the enum's
		// zero value.
		for (int i = 0; i < (int)TitanClass.COUNT; i++) {
			if (tClass.ToLower() == ((TitanClass)i).ToString().ToLower()) {
				this.titanClass = (TitanClass)i;
			}
		}

		this.bodyCat = this.GetCat(obj["body_cat"].Value);
		this.legsCat = this.GetCat(obj["legs_cat"].Value);
		this.armsCat = this.GetCat(obj["arms_cat"].Value);

		this.bodyMod = this.GetMod(obj["body_mod"].Value);
		this.legsMod = this.GetMod(obj["legs_mod"].Value);
		this.armsMod = this.GetMod(obj["arms_mod"].Value);

		// Only "r" and "m" are recognised, in any case; any other value leaves attackType at its
		// default.
		if (obj["arms_dmg"].Value.ToLower() == "r")
		{
			this.attackType = AttackType.RANGED;
		}
		else if (obj["arms_dmg"].Value.ToLower() == "m")
		{
			this.attackType = AttackType.MELEE;
		}

		this.tid = obj["tid"].Value;
		this.special = obj["special"].AsBool;
	}

	/// <summary>
	/// Returns TitanCategory.COUNT when no name matches, so COUNT acts as the "not found" value.
	/// </summary>
	private TitanCategory GetCat(string s) {
		for (int i = 0; i < (int)TitanCategory.COUNT; i++) {
			if (s.ToLower() == ((TitanCategory)i).ToString().ToLower()) {
				return (TitanCategory)i;
			}
		}
		return TitanCategory.COUNT;
	}

	/// <summary>
	/// Same matching as GetCat; TitanPartModification.COUNT means no match.
	/// </summary>
	private TitanPartModification GetMod(string s) {
		for (int i = 0; i < (int)TitanPartModification.COUNT; i++) {
			if (s.ToLower() == ((TitanPartModification)i).ToString().ToLower()) {
				return (TitanPartModification)i;
			}
		}
		return TitanPartModification.COUNT;
	}
    #region IDownloadableImage

    /// <summary>
    /// The image is always taken from Resources, with id as the asset name, and never from the
    /// shared instances manager.
    /// </summary>
    public bool LoadFromResources()
    {
        return true;
    }

    public string GetAssetBundleName()
    {
        return this.id;
    }

    public string GetResourcesFolder()
    {
        return "Collections/";
    }

    public bool LoadFromSharedInstancesManager()
    {
        return false;
    }

    public Sprite GetSharedInstancesManager()
    {
        return null;
    }

    public DownloadableImageType GetImageType()
    {
        return DownloadableImageType.TEXTURE;
    }
    #endregion
}
