/*
 * Describes one level's setup, costs and rewards as public fields set from outside, plus a helper
 * that turns the level's artifact reward JSON into lists grouped by rarity. GetArtifacts looks up
 * this level in GameDataManager's PVE artifact table by levelId, so levelId must be set before it
 * is called.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class LevelGeneratorData
{	
	public int levelId;
	public bool destroyAllMode;
	public uint tacticalModeMoves;
	public uint direction;
	public UnityEngine.Vector3 pveMapPosition;
	public string levelCustomName;
	public string sectorName;
	public int sector;
	public int ambient;
	public int obstaclesType;

	public int[] orderType;
	public int turretsPerSlot;
	public ObmelorDictionary<string, int> turretsAmount;
	public int maxTitans;
	public List<TitanClass> allowedClasses;
	public float dpsMultiplier;
	public float armorMultiplier;
	public float doorArmor;
	public float time;
	public int titaniumCost;
	public int uraniumCost;
	public int titaniumReward;
	public int uraniumReward;
	public int pieces;
	public int forgeLevel;
	public int xp;
	public int playerXp;
	public int autobattleXP;
	public List<string> levelsUnlock = new List<string>();
	public List<string> classUnlock = new List<string>();

	public Dictionary<string, float> pilotsCardsChances = new Dictionary<string, float>();
	public JSONClass artifactChances;
	public JSONClass pieceReward;
	public JSONArray piecesRewards;
	public bool forgeSelectedUnlock;
	public bool fuserUnlock;

	public int bossId;
	public int difficulty;

	/// <summary>
	/// Only a positive bossId makes this a boss level; zero or a negative value means no boss.
	/// </summary>
	public bool isBoss { get { return bossId > 0; } }

	public ObmelorDictionary<ArtifactRarity, List<Artifact>> GetArtifacts()
	{
		// Lists for all six rarities are created first, so callers can index any rarity without
		// checking for a missing key.
		ObmelorDictionary<ArtifactRarity, List<Artifact>> artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>> ();
		artifacts [ArtifactRarity.POOR] = new List<Artifact> ();
		artifacts [ArtifactRarity.COMMON] = new List<Artifact> ();
		artifacts [ArtifactRarity.UNCOMMON] = new List<Artifact> ();
		artifacts [ArtifactRarity.RARE] = new List<Artifact> ();
		artifacts [ArtifactRarity.EPIC] = new List<Artifact> ();
		artifacts [ArtifactRarity.LEGENDARY] = new List<Artifact> ();

		JSONClass jsonLevel = GameDataManager.Instance.levelArtifacts [GlobalVariables.Map.PVE_MODE] [levelId];
		// Only each key is inspected and its value is never read, so one key adds one Artifact
		// whatever its value; because JSON object keys are unique, each list ends with zero or one
		// entry, e.g. {"rare": 3, "epic": 1} yields one RARE and one EPIC.
		foreach (KeyValuePair<string, JSONNode> kv in jsonLevel["reward_artifact"].AsObject)
		{
			// Both sides are lowercased, so "RARE" and "Rare" match the same rarity; keys naming
			// no rarity fall through every branch and are skipped.
			if (kv.Key.ToLower() == ArtifactRarity.POOR.ToString().ToLower())
				artifacts [ArtifactRarity.POOR].Add(new Artifact(ArtifactRarity.POOR));
			else if (kv.Key.ToLower() == ArtifactRarity.COMMON.ToString().ToLower())
				artifacts [ArtifactRarity.COMMON].Add(new Artifact(ArtifactRarity.COMMON));
			else if (kv.Key.ToLower() == ArtifactRarity.UNCOMMON.ToString().ToLower())
				artifacts [ArtifactRarity.UNCOMMON].Add(new Artifact(ArtifactRarity.UNCOMMON));
			else if (kv.Key.ToLower() == ArtifactRarity.RARE.ToString().ToLower())
				artifacts [ArtifactRarity.RARE].Add(new Artifact(ArtifactRarity.RARE));
			else if (kv.Key.ToLower() == ArtifactRarity.EPIC.ToString().ToLower())
				artifacts [ArtifactRarity.EPIC].Add(new Artifact(ArtifactRarity.EPIC));
			else if (kv.Key.ToLower() == ArtifactRarity.LEGENDARY.ToString().ToLower())
				artifacts [ArtifactRarity.LEGENDARY].Add(new Artifact(ArtifactRarity.LEGENDARY));
		}
		return artifacts;
	}
}
