/*
 * Makes prefab instances with Object.Instantiate, at the prefab's own placement or at a given one;
 * Init and CleanUp are empty.
 */
using UnityEngine;

public static class ObjectsInstantiator
{
	public static void Init()
	{
	}

	public static void CleanUp()
	{
	}

	public static GameObject LoadObject(GameObject prefab)
	{
		return Object.Instantiate(prefab);
	}

	public static GameObject LoadObject(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return Object.Instantiate(prefab, position, rotation);
	}
}
