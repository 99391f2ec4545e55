using SimpleJSON;
using UnityEngine;

// Rolls titan pieces the way the forge file's chances (per forge level) say: which titan of the
// collections, which part of it, and which rarity.
public static class RandomPartCreator
{
	public static PlayerTitanPart GetRandomTitanPart(int forgeLevel, bool minRandomStats = false, bool generateUID = true)
	{
		GameDataManager data = GameDataManager.Instance;
		TitanCollectionData titan = data.titanTypes[int.Parse(ObmelorRandomManager.GetRandomKey(data.collectionChances[forgeLevel], "forge_collection"))];
		TitanPartType partType = Utils.GetBodyPartByString(ObmelorRandomManager.GetRandomKey(data.titanPartTypeChances[forgeLevel], "forge_part"));
		TitanSubCategory rarity = Utils.GetSubCategoryByString(ObmelorRandomManager.GetRandomKey(data.rarityChances[forgeLevel], "forge_rarity"));
		AttackType attackType = partType == TitanPartType.ARM ? titan.attackType : AttackType.NONE;
		TitanPart part = data.partInfo[TitanPart.DataToId(attackType, titan.category, partType, titan.modification, titan.titanClass)];
		return new PlayerTitanPart(part, rarity, string.Empty, generateUID, minRandomStats);
	}

	public static PlayerTitanPart GetRandomTitanPartAdmin()
	{
		return GetRandomTitanPart(Random.Range(0, GameDataManager.Instance.collectionChances.Count));
	}

	// A piece a boss or a map gives: {class, part, cat, mod, rarity}.
	public static PlayerTitanPart GetDefinedTitanPartBoss(JSONClass obj)
	{
		TitanPartType partType;
		AttackType attackType;
		Utils.GetBodyPartByString(obj["part"].Value, out partType, out attackType);
		string id = TitanPart.DataToId(attackType, Utils.GetCategoryByString(obj["cat"].Value), partType, Utils.GetModificationByString(obj["mod"].Value), Utils.GetClassByString(obj["class"].Value));
		return new PlayerTitanPart(GameDataManager.Instance.partInfo[id], Utils.GetSubCategoryByString(obj["rarity"].Value), string.Empty, true, false);
	}
}
