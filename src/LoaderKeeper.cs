/*
 * Scene bootstrap. Awake initializes the atlas resolver, creates the loader singleton and the
 * pools, preloads prefabsToPreload into the prefab cache (as a coroutine or at once), and then
 * loads and instantiates objectsToLoad. OnDestroy undoes this in reverse, releasing everything
 * through the loader with the leak checker and then dropping the singleton.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class LoaderKeeper : MonoBehaviour
{
	public bool				precachePrefabsAsynch;
	public GameObjectHolder[]		prefabsToPreload;
	public GameObjectHolder[]		objectsToLoad;

    void Awake()
	{
        AtlasResolver.Init();

		GenericSingleton<CachingLoader>.CreateInstance();

		PrefabsToGameObjectsPool.Init();

        ObjectsInstantiator.Init();

        int count = null != prefabsToPreload ? prefabsToPreload.Length : 0;
        if (precachePrefabsAsynch)
        {
            // The coroutine runs on this component, so objectsToLoad below may be instantiated
            // before their prefabs are cached; those prefabs then come straight from Resources.
            StartCoroutine(GenericSingleton<CachingLoader>.Instance.PrecachePrefabsFromGameObjectsHoldersAsync(prefabsToPreload));
        }
        else
        {
            for (int i = 0; i < count; ++i)
            {
                GameObjectHolder holder = prefabsToPreload[i];
                GenericSingleton<CachingLoader>.Instance.Load(holder, false, false, true);
            }
        }

        count = null != objectsToLoad ? objectsToLoad.Length : 0;
        for (int i = 0; i < count; ++i)
		{
            GenericSingleton<CachingLoader>.Instance.Load(objectsToLoad[i], false, true, false);
        }
    }

	void OnDestroy()
	{
		PrefabsToGameObjectsPool.CleanUp();
        ObjectsInstantiator.CleanUp();

        if (GenericSingleton<CachingLoader>.Instance != null)
        {
            GenericSingleton<CachingLoader>.Instance.CleanupWithLeacksCheck(GenericSingleton<LeaksChecker>.Instance);
            GenericSingleton<CachingLoader>.CleanupInstance();
        }

        AtlasResolver.Cleanup();
    }
}
