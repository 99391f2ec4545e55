using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

// Helpers of the game: number and time texts, screen positions, ranks, and the battle grid's
// geometry (tiles are one world unit; the grid lies in GridControl, the objects in ObjectCreationManager).
public static class Tools
{
	public const int TITAN_5_ID = 5;
	public const int TITAN_11_ID = 11;
	public const int TITAN_12_ID = 12;

	public static List<Vector3[]> passThroughTiles = new List<Vector3[]>();

	public static string GetFormatedNumberString(this long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string GetFormatedNumberString(this uint value)
	{
		return GetFormatedNumberString((long)value);
	}

	public static string GetFormatedNumberString(double value)
	{
		return GetFormatedNumberString((long)Math.Round(value));
	}

	public static string GetParsedTimeString(int seconds)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		int hours = seconds / 3600;
		int minutes = seconds % 3600 / 60;
		if (hours > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds % 60);
		}
		return string.Format("{0}:{1:00}", minutes, seconds % 60);
	}

	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}

	public static bool Is_iPhone()
	{
		return SystemInfo.deviceModel.Contains("iPhone");
	}

	public static bool Is_iPhoneScreenSize()
	{
		return (float)Screen.width / Screen.height > 1.7f;
	}

	// Canvas units (Constants.ScreenWidth across the screen), raised by yOffset.
	public static Vector3 GetScreenPositionFromWorldPosition(Vector3 worldPosition, float yOffset = 0f)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
		float scale = (float)Constants.ScreenWidth / Screen.width;
		return new Vector3(screen.x * scale, screen.y * scale + yOffset, 0f);
	}

	public static bool CheckIfPointIsOnScreen(Vector2 point, float margin)
	{
		return CheckIfPointIsOnScreen(point, margin, margin);
	}

	public static bool CheckIfPointIsOnScreen(Vector2 point, float marginX, float marginY)
	{
		return point.x >= marginX && point.x <= Screen.width - marginX && point.y >= marginY && point.y <= Screen.height - marginY;
	}

	public static bool CheckIfTouchAroundVector2(Vector2 tile, Vector3 point)
	{
		return Mathf.Abs(point.x - tile.x) <= 1f && Mathf.Abs(point.z - tile.y) <= 1f;
	}

	public static Transform SearchTranformOfName(Transform root, string name)
	{
		foreach (Transform child in root)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = SearchTranformOfName(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetGrayScaleShader(Transform root)
	{
		foreach (MeshRenderer rend in root.GetComponentsInChildren<MeshRenderer>())
		{
			for (int i = 0; i < rend.materials.Length; i++)
			{
				rend.materials[i].shader = SharedImagesManagerEx.Instance.disabledUI.shader;
			}
		}
	}

	// A sprite that fills its texture is handed back as that texture (not to be cached: it is
	// shared); a sprite cut from an atlas is copied into a texture of its own, which the caller caches.
	public static Texture TextureFromSprite(Sprite sprite, out bool cacheIt)
	{
		cacheIt = false;
		if (sprite == null)
		{
			return null;
		}
		Rect rect = sprite.rect;
		if ((int)rect.width == sprite.texture.width && (int)rect.height == sprite.texture.height)
		{
			return sprite.texture;
		}
		Texture2D texture = new Texture2D((int)rect.width, (int)rect.height);
		texture.SetPixels(sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
		texture.Apply();
		cacheIt = true;
		return texture;
	}

	// Nothing in the chat's callers names a text to hold back: every text is sent.
	public static bool TestForCat(string text)
	{
		return false;
	}

	public static bool IsBitSet(int value, int bit)
	{
		return (value & (1 << bit)) != 0;
	}

	public static int GetIndexOfKeyFromObmelorDictionary<TKey, TValue>(ObmelorDictionary<TKey, TValue> dictionary, TKey key)
	{
		int index = 0;
		foreach (TKey current in dictionary.Keys)
		{
			if (EqualityComparer<TKey>.Default.Equals(current, key))
			{
				return index;
			}
			index++;
		}
		return -1;
	}

	private static int FuseConst(string key)
	{
		return GameDataManager.Instance.objFuse["const"].AsObject[key].AsInt;
	}

	// The rank a fusion level belongs to: the first rank whose rank_<n>_max reaches the level.
	public static int GetRank(int level)
	{
		int rankMax = FuseConst("rank_max");
		for (int rank = 1; rank < rankMax; rank++)
		{
			if (level <= FuseConst("rank_" + rank + "_max"))
			{
				return rank;
			}
		}
		return rankMax;
	}

	public static int GetMaxLevel(int level)
	{
		int max = FuseConst("rank_" + GetRank(level) + "_max");
		return max > 0 ? max : FuseConst("level_max");
	}

	// The piece at the best rarity; when fused, also at the last level with the fuser's highest
	// rank bonus (the armor/dmg tables of the fuse file, "rank_<n>" per part and category).
	public static PlayerTitanPart GetMaxArmor(this PlayerTitanPart ptp, bool fused)
	{
		ptp.rarity = TitanSubCategory.LEGENDARY;
		ptp.SetStats();
		if (fused)
		{
			string fuseId = string.Format("{0}_{1}", ptp.titanPart.partType.ToString().ToLower(), ptp.titanPart.titanCategory.ToString().ToLower());
			JSONClass armorBonus = GameDataManager.Instance.objFuse["armor"].AsObject[fuseId].AsObject;
			JSONClass damageBonus = GameDataManager.Instance.objFuse["dmg"].AsObject[fuseId].AsObject;
			string rankKey = "rank_1";
			foreach (KeyValuePair<string, JSONNode> pair in armorBonus)
			{
				if (string.CompareOrdinal(pair.Key, rankKey) > 0)
				{
					rankKey = pair.Key;
				}
			}
			ptp.armor = (uint)Mathf.RoundToInt(armorBonus[rankKey].AsFloat * ptp.armor);
			ptp.damage = (uint)Mathf.RoundToInt(damageBonus[rankKey].AsFloat * ptp.damage);
			ptp.level = (uint)FuseConst("level_max");
			ptp.SetRank();
		}
		return ptp;
	}

	// Titanium and uranium beyond what the main base of that level stores are not added.
	public static void CheckIfAddResources(ref int t, ref int u, int mainBaseLevel)
	{
		Player player = PlayerManager.Instance.player;
		t = Mathf.Clamp(t, 0, Mathf.Max(0, GameDataManager.Instance.maximumStorages["t"][mainBaseLevel] - player.GetTitanium()));
		u = Mathf.Clamp(u, 0, Mathf.Max(0, GameDataManager.Instance.maximumStorages["u"][mainBaseLevel] - player.GetUranium()));
	}

	public static bool IsTheIdDefense(int id, bool withWonder = false)
	{
		switch (id)
		{
			case 1: case 2: case 3: case 4: case 8: case 9: case 10:
			case 13: case 14: case 15: case 16: case 17: case 18: case 19:
			case 20: case 21: case 22: case 23:
				return true;
			case 7:
				return withWonder;
		}
		return false;
	}

	// The big turrets: the ones AllianceDefenseEditorManager.getSmallDefenseNameBasedOnBigName names.
	public static bool IsTheIdDefenseBig(int id)
	{
		return id >= 17 && id <= 22;
	}

	// Hidden mines do not hold a slot's barrier.
	public static bool IsTheIdDefenseToCountForSlotBarier(int id)
	{
		return IsTheIdDefense(id) && id != 10;
	}

	public static bool CheckIfTileInRange(int x, int z)
	{
		return x >= 0 && x < GridControl.WORLD_WIDTH && z >= 0 && z < GridControl.WORLD_HEIGHT;
	}

	public static float GetTileBasedDistance(Vector3 a, Vector3 b)
	{
		int dx = Mathf.RoundToInt(a.x) - Mathf.RoundToInt(b.x);
		int dz = Mathf.RoundToInt(a.z) - Mathf.RoundToInt(b.z);
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	// Distance in the ground plane from point p to the segment a-b.
	private static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
	{
		float abx = b.x - a.x, abz = b.z - a.z, apx = p.x - a.x, apz = p.z - a.z;
		float lengthSqr = abx * abx + abz * abz;
		float t = lengthSqr > 0f ? Mathf.Clamp01((apx * abx + apz * abz) / lengthSqr) : 0f;
		float dx = apx - abx * t, dz = apz - abz * t;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	public static bool FindIfObstaclesBeetweenObjects(Vector3 from, Transform to, float radius)
	{
		return FindIfObstaclesBeetweenObjects(from, to.position, radius);
	}

	// An obstacle (rock, tree...) blocks when its footprint, widened by radius, crosses the line.
	public static bool FindIfObstaclesBeetweenObjects(Vector3 from, Vector3 to, float radius)
	{
		foreach (GameObject obstacle in ObjectCreationManager.instance.customObstaclesObjects)
		{
			if (obstacle == null)
			{
				continue;
			}
			Transform mesh = obstacle.transform.Find("mesh");
			Vector3 center = mesh != null ? mesh.position : obstacle.transform.position;
			float half = 0.5f * Mathf.Max(obstacle.transform.localScale.x, obstacle.transform.localScale.z);
			if (DistanceToSegment(center, from, to) < half + radius)
			{
				return true;
			}
		}
		return false;
	}

	public static bool FindIfDefensesBeetweenObjects(Vector3 from, Vector3 to, float radius)
	{
		foreach (BattleObject bo in ObjectCreationManager.ALL_DEFENSES)
		{
			if (bo == null || bo.obj == null)
			{
				continue;
			}
			Vector3 p = bo.transform.position;
			if (GetTileBasedDistance(p, from) < 0.5f || GetTileBasedDistance(p, to) < 0.5f)
			{
				continue;
			}
			if (DistanceToSegment(p, from, to) < 0.5f + radius)
			{
				return true;
			}
		}
		return false;
	}

	// Whether the tile or one of its eight neighbours holds an object of that id.
	public static bool FindIfObjectAroundTheTile(int[] tile, int id)
	{
		for (int x = tile[0] - 1; x <= tile[0] + 1; x++)
		{
			for (int z = tile[1] - 1; z <= tile[1] + 1; z++)
			{
				if (CheckIfTileInRange(x, z) && GridControl.instance.gridIDs[0, x, z] == id)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static List<int[]> GetEmptyTilesAroundTile(int x, int z, int radius)
	{
		List<int[]> tiles = new List<int[]>();
		for (int i = x - radius; i <= x + radius; i++)
		{
			for (int j = z - radius; j <= z + radius; j++)
			{
				if ((i != x || j != z) && CheckIfTileInRange(i, j) && GridControl.instance.gridIDs[0, i, j] == 0)
				{
					tiles.Add(new int[] { i, j });
				}
			}
		}
		return tiles;
	}

	// The free tile nearby that is farthest from the attacker while still within range of it;
	// {-1, -1} when none is farther than where the titan stands.
	public static int[] GetTileInRangeFarFromAttacker(int x, int z, int attackerX, int attackerZ, float range)
	{
		Vector3 attacker = new Vector3(attackerX, 0f, attackerZ);
		int[] best = new int[] { -1, -1 };
		float bestDistance = GetTileBasedDistance(new Vector3(x, 0f, z), attacker);
		foreach (int[] tile in GetEmptyTilesAroundTile(x, z, Mathf.CeilToInt(range)))
		{
			float distance = GetTileBasedDistance(new Vector3(tile[0], 0f, tile[1]), attacker);
			if (distance <= range && distance > bestDistance)
			{
				best = tile;
				bestDistance = distance;
			}
		}
		return best;
	}

	// The last tile of the path a titan can stand on before the target: occupied tiles at the end
	// are stepped back over, and for a big turret the tiles touching its centre too.
	public static int[] FindLastTileInPath(int[][] path, bool bigTarget)
	{
		if (path == null || path.Length == 0 || path[0] == null)
		{
			return null;
		}
		int last = 0;
		while (last + 1 < path.Length && path[last + 1] != null)
		{
			last++;
		}
		int[] end = path[last];
		int i = last;
		while (i > 0)
		{
			int[] tile = path[i];
			bool touchesBig = bigTarget && Mathf.Abs(tile[0] - end[0]) <= 1 && Mathf.Abs(tile[1] - end[1]) <= 1;
			if (!touchesBig && GridControl.instance.gridIDs[0, tile[0], tile[1]] == 0)
			{
				break;
			}
			i--;
		}
		return path[i];
	}

	// The first tile along the path (the farthest from the target) from which the target is in
	// range, seen past obstacles when asked, and where the titan can stand; null when none.
	public static int[] FindFarestTileInRangeInPath(int[][] path, float range, Vector3 target, bool checkObstacles, Transform titan, int titanId, StatsControl stats)
	{
		for (int i = 0; i < path.Length && path[i] != null; i++)
		{
			Vector3 tile = new Vector3(path[i][0], 0f, path[i][1]);
			if (GetTileBasedDistance(tile, target) <= range
				&& (!checkObstacles || !FindIfObstaclesBeetweenObjects(tile, target, 0.2f))
				&& GridControl.instance.registerMeOnGrid(titanId, titan.gameObject, path[i][0], path[i][1], true, stats))
			{
				return path[i];
			}
		}
		return null;
	}

	// Of the turrets next to the tile, the one that deals the most damage; {-1, -1} when none.
	public static int[] GetClossestTileWithDefenseWithHeighestDPS(int[] tile)
	{
		int[] best = new int[] { -1, -1 };
		float bestDps = float.MinValue;
		for (int x = tile[0] - 1; x <= tile[0] + 1; x++)
		{
			for (int z = tile[1] - 1; z <= tile[1] + 1; z++)
			{
				if (!CheckIfTileInRange(x, z) || !IsTheIdDefense(GridControl.instance.gridIDs[0, x, z], true))
				{
					continue;
				}
				GameObject defense = GridControl.instance.gridGameObjects[0, x, z];
				StatsControl stats = defense != null ? defense.GetComponent<StatsControl>() : null;
				float dps = stats != null ? Mathf.Max(stats.energyDPS, stats.explosionDPS) : 0f;
				if (defense != null && dps > bestDps)
				{
					best = new int[] { x, z };
					bestDps = dps;
				}
			}
		}
		return best;
	}

	// Within range and within angle degrees of forward, in the ground plane.
	private static bool IsInCone(Vector3 position, Vector3 origin, Vector3 forward, float angle, float range)
	{
		float dx = position.x - origin.x, dz = position.z - origin.z;
		float lengths = Mathf.Sqrt((dx * dx + dz * dz) * (forward.x * forward.x + forward.z * forward.z));
		return GetTileBasedDistance(position, origin) <= range
			&& (lengths < 0.0001f || dx * forward.x + dz * forward.z >= lengths * Mathf.Cos(angle * Mathf.PI / 180f));
	}

	public static List<BattleObject> GetDefensesInCone(List<BattleObject> objects, Vector3 origin, Vector3 forward, float angle, float range)
	{
		List<BattleObject> found = new List<BattleObject>();
		foreach (BattleObject bo in objects)
		{
			if (bo != null && bo.obj != null && IsInCone(bo.transform.position, origin, forward, angle, range))
			{
				found.Add(bo);
			}
		}
		return found;
	}

	public static List<GameObject> GetDefensesInCone(List<GameObject> objects, Vector3 origin, Vector3 forward, float angle, float range)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in objects)
		{
			if (go != null && IsInCone(go.transform.position, origin, forward, angle, range))
			{
				found.Add(go);
			}
		}
		return found;
	}

	public static List<BattleObject> GetDefensesInRange(List<BattleObject> objects, Vector3 position, float range)
	{
		List<BattleObject> found = new List<BattleObject>();
		foreach (BattleObject bo in objects)
		{
			if (bo != null && bo.obj != null && GetTileBasedDistance(bo.transform.position, position) <= range)
			{
				found.Add(bo);
			}
		}
		return found;
	}

	// Up to count live turrets (or titans) within range of the tile, the nearest first when asked.
	public static List<GameObject> GetNumberOfDefensesInRange(int count, float range, int x, int z, bool nearestFirst, bool titans)
	{
		Vector3 center = new Vector3(x, 0f, z);
		List<BattleObject> inRange = GetDefensesInRange(titans ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES, center, range);
		inRange.RemoveAll(bo => bo.statsControl == null || bo.statsControl.isDead);
		if (nearestFirst)
		{
			inRange.Sort((a, b) => GetTileBasedDistance(a.transform.position, center).CompareTo(GetTileBasedDistance(b.transform.position, center)));
		}
		List<GameObject> found = new List<GameObject>();
		for (int i = 0; i < inRange.Count && i < count; i++)
		{
			found.Add(inRange[i].obj);
		}
		return found;
	}

	public static void CheckAndRemoveThisPassThroughTile(Vector3 position)
	{
		if (passThroughTiles == null)
		{
			return;
		}
		passThroughTiles.RemoveAll(tiles => Array.Exists(tiles, tile => GetTileBasedDistance(tile, position) < 0.5f));
	}

	// Slots run along z: the first (lowest z) is where the titans come in, the last lies at the doors.
	public static List<GameObject> GetSortedSlotsFromList(List<GameObject> slots)
	{
		List<GameObject> sorted = new List<GameObject>(slots);
		sorted.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
		return sorted;
	}

	public static GameObject GetFirstSlotFromList(List<GameObject> slots)
	{
		List<GameObject> sorted = GetSortedSlotsFromList(slots);
		return sorted.Count > 0 ? sorted[0] : null;
	}

	public static GameObject GetLastSlotFromList(List<GameObject> slots)
	{
		List<GameObject> sorted = GetSortedSlotsFromList(slots);
		return sorted.Count > 0 ? sorted[sorted.Count - 1] : null;
	}

	public static Transform GetLastLeftSlot()
	{
		return GetFirstSlotFromList(ObjectCreationManager.instance.slotsObjects).transform;
	}

	public static Transform GetLastRightSlot()
	{
		return GetLastSlotFromList(ObjectCreationManager.instance.slotsObjects).transform;
	}

	// The tiles a slot covers, as GridControl marks them: width columns and height rows from the slot.
	public static bool CheckIfTileBelongsToLastLeftSlot(int x, int z)
	{
		Transform slot = GetLastLeftSlot();
		SlotControl control = slot.GetComponent<SlotControl>();
		int slotX = Mathf.RoundToInt(slot.position.x);
		int slotZ = Mathf.RoundToInt(slot.position.z);
		return x >= slotX && x < slotX + control.width && z >= slotZ && z < slotZ + control.height;
	}
}
