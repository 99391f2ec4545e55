using System.Collections.Generic;
using UnityEngine;

// A* over the battle grid (GridControl layer 0): a tile is free when nothing but the mover stands on it,
// and no mover goes past the nearest slot barrier (MAX_Z[0]).
public static class AStar
{
	public static List<int> MAX_Z = new List<int>();

	private static int _width;
	private static int _height;

	public static void init(int width, int height)
	{
		_width = width;
		_height = height;
	}

	private static bool Walkable(int x, int z, int[] end, bool ommitLastNode, GameObject go)
	{
		if (x < 0 || x >= _width || z < 0 || z >= _height)
			return false;
		if (MAX_Z.Count > 0 && z >= MAX_Z[0])
			return false;
		if (ommitLastNode && x == end[0] && z == end[1])
			return true;
		return GridControl.instance.gridIDs[0, x, z] == 0 || (go != null && GridControl.instance.gridGameObjects[0, x, z] == go);
	}

	// Returns the tiles from start to end, followed by one null; null when there is no way.
	// With ommitLastNode the end tile may be taken (a target to walk up to).
	public static int[][] search(int[] start, int[] end, bool ommitLastNode, int myID, GameObject go, object unused = null)
	{
		if (end[0] < 0 || end[0] >= _width || end[1] < 0 || end[1] >= _height)
			return null;
		int size = _width * _height;
		var cost = new Dictionary<int, float>();
		var from = new Dictionary<int, int>();
		var closed = new HashSet<int>();
		var open = new List<int>();
		int startKey = start[0] * _height + start[1];
		int endKey = end[0] * _height + end[1];
		cost[startKey] = 0f;
		open.Add(startKey);
		while (open.Count > 0 && closed.Count < size)
		{
			int best = 0;
			float bestF = float.MaxValue;
			for (int i = 0; i < open.Count; i++)
			{
				int k = open[i];
				float f = cost[k] + Heuristic(k / _height, k % _height, end);
				if (f < bestF)
				{
					bestF = f;
					best = i;
				}
			}
			int current = open[best];
			open.RemoveAt(best);
			if (current == endKey)
				return BuildPath(from, current, startKey);
			closed.Add(current);
			int cx = current / _height, cz = current % _height;
			for (int dx = -1; dx <= 1; dx++)
			{
				for (int dz = -1; dz <= 1; dz++)
				{
					if (dx == 0 && dz == 0)
						continue;
					int nx = cx + dx, nz = cz + dz;
					if (!Walkable(nx, nz, end, ommitLastNode, go))
						continue;
					// no cutting a taken corner on a diagonal step
					if (dx != 0 && dz != 0 && (!Walkable(cx + dx, cz, end, false, go) || !Walkable(cx, cz + dz, end, false, go)))
						continue;
					int next = nx * _height + nz;
					if (closed.Contains(next))
						continue;
					float c = cost[current] + ((dx != 0 && dz != 0) ? 1.4142f : 1f);
					float old;
					if (cost.TryGetValue(next, out old))
					{
						if (c >= old)
							continue;
					}
					else
					{
						open.Add(next);
					}
					cost[next] = c;
					from[next] = current;
				}
			}
		}
		return null;
	}

	private static float Heuristic(int x, int z, int[] end)
	{
		int dx = Mathf.Abs(x - end[0]), dz = Mathf.Abs(z - end[1]);
		return Mathf.Max(dx, dz) + 0.4142f * Mathf.Min(dx, dz);
	}

	private static int[][] BuildPath(Dictionary<int, int> from, int current, int startKey)
	{
		var tiles = new List<int[]>();
		tiles.Add(new[] { current / _height, current % _height });
		while (current != startKey)
		{
			current = from[current];
			tiles.Add(new[] { current / _height, current % _height });
		}
		tiles.Reverse();
		tiles.Add(null);
		return tiles.ToArray();
	}
}
