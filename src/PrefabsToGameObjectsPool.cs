/*
 * Load calls Init itself when the maps are null, so the pool needs no setup. After CleanUp,
 * ReleaseObject destroys whatever it is given, and the next Load starts with empty maps.
 */
using System.Collections.Generic;
using UnityEngine;

// Reuses instances of often spawned prefabs (shots, muzzle flashes): a released object is kept
// inactive and handed out again by the next Load of its prefab.
public static class PrefabsToGameObjectsPool
{
	private static Dictionary<GameObject, Stack<GameObject>> _free;
	/// <summary>
	/// Only instances that Load created are keys here; ReleaseObject destroys any other object.
	/// </summary>
	private static Dictionary<GameObject, GameObject> _prefabOf;

	public static void Init()
	{
		_free = new Dictionary<GameObject, Stack<GameObject>>();
		_prefabOf = new Dictionary<GameObject, GameObject>();
	}

	public static void CleanUp()
	{
		_free = null;
		_prefabOf = null;
	}

	public static GameObject Load(GameObject prefab, Vector3 position, Quaternion rotation, int poolSize)
	{
		if (_free == null)
		{
			Init();
		}
		Stack<GameObject> free;
		if (!_free.TryGetValue(prefab, out free))
		{
			// poolSize only sets the new stack's starting capacity.
			free = new Stack<GameObject>(poolSize);
			_free[prefab] = free;
		}
		while (free.Count > 0)
		{
			GameObject go = free.Pop();
			// Pooled objects destroyed in the meantime compare equal to null and are dropped.
			if (go != null)
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive(true);
				return go;
			}
		}
		GameObject created = Object.Instantiate(prefab, position, rotation);
		_prefabOf[created] = prefab;
		return created;
	}

	public static void ReleaseObject(GameObject go)
	{
		GameObject prefab;
		if (_prefabOf == null || !_prefabOf.TryGetValue(go, out prefab))
		{
			Object.Destroy(go);
			return;
		}
		go.SetActive(false);
		_free[prefab].Push(go);
	}
}
