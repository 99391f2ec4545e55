/*
 * Singleton cache that hands out Unity assets and instances, keeping each under an InstanceIndex
 * built from a key, an optional uri and an optional load tag. Load checks that cache first;
 * otherwise it takes the prefab from the prefab cache or Resources, optionally instantiates it,
 * and records the result with its options and, when tagged, in the tag's list. Destroy and
 * DestroyByTag rebuild the same index to drop entries, destroying GameObjects and unloading other
 * assets unless their options forbid it. CleanupWithLeacksCheck writes the access log, then
 * empties and nulls every dictionary, so it must be the last call on an instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class CachingLoader : GenericSingleton<CachingLoader>, ICleanupable, IInitializable
{
	private const string NullString = "NULL";
	private const string SectionFormat = "CL_{0}";
	private const string LogFormat = "Uri: {0}#{1} \n\n Stack: {2}\n\n\n";
	private const string PhotoUriFormat = "{0}/t{1}.png";
    private const string FlagBg = "back";
    private const string FlagFront = "front";
    private const string FlagUriFormat = "Flag3DTexture_{0}_{1}";

    /// <summary>
    /// Loaded assets or live clones; a value that compares equal to null, including a destroyed
    /// object, counts as a miss at lookup and is loaded again.
    /// </summary>
    private Dictionary<InstanceIndex, Object> _cachedInstances;
	/// <summary>
	/// Options each entry was loaded with; ShouldResourcesBeCleaned reads them when the entry is
	/// released.
	/// </summary>
	private Dictionary<InstanceIndex, ECachingLoaderOptions> _cachedOptions;
	/// <summary>
	/// Prefabs by resource path; entries here are never destroyed or unloaded directly, only
	/// removed from the dictionary.
	/// </summary>
	private Dictionary<string, Object> _cachedPrefabs;
	/// <summary>
	/// For each load tag, the indices loaded with it, so DestroyByTag can release them together.
	/// </summary>
	private Dictionary<string, List<InstanceIndex>> _cachedIndices;
	private StringBuilder _accessLog;

    /// <summary>
    /// Fixed at construction; when false, LoadFromAtlasOrDirect never consults the atlas resolver.
    /// </summary>
    private bool _useLods;

	/// <summary>
	/// Dictionary key compared by struct equality, so all three strings must match by value, and
	/// null differs from empty. Load always sets key unless uri and key are both null, while the
	/// flag and photo loaders set only a non-null uri, so their entries never collide with Load's.
	/// </summary>
	private struct InstanceIndex
	{
		public string key;
		public string uri;
		public string loadTag;

        public override string ToString()
        {
            return "InstanceIndex key: " + key + " uri: " + uri + " tag: " + loadTag;
        }
	}

	public CachingLoader()
	{
		_cachedInstances = new Dictionary<InstanceIndex, Object>();
		_cachedOptions = new Dictionary<InstanceIndex, ECachingLoaderOptions>();
		_cachedPrefabs = new Dictionary<string, Object>();
		_cachedIndices = new Dictionary<string, List<InstanceIndex>>();
		_accessLog = new StringBuilder();
        _useLods = LodsHelper.DoesLodsFlagFileExist();
    }

    public void Init()
    {
    }

    public Texture CreateFlagTextureFromSprite(int flagId, bool isBackground, bool accessLog = false)
    {
        Object obj = null;
        Texture result = null;

        // Example: flagId 7 with isBackground true gives "Flag3DTexture_7_back".
        string uri = string.Format(FlagUriFormat, flagId, isBackground ? FlagBg : FlagFront);
        InstanceIndex index = default(InstanceIndex);
        index.uri = uri;

        // Unity's overloaded == makes a destroyed cached texture count as missing, so it is
        // rebuilt from the sprite.
        if (!_cachedInstances.TryGetValue(index, out obj) || obj == null)
        {
            bool cashIt = false;
            obj = result = Tools.TextureFromSprite(isBackground ? SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(flagId) : SharedImagesManagerEx.Instance.GetFlagSymbol(flagId), out cashIt);
            // Only textures that Tools.TextureFromSprite reports as cacheable are stored; others
            // are rebuilt on every call.
            if (cashIt)
            {
                _cachedInstances[index] = obj;
            }
        }
        else
        {
            result = obj as Texture;
        }

        if (accessLog && obj != null)
        {
            _accessLog.AppendFormat(LogFormat, uri, string.Empty, Environment.StackTrace);
        }

        return result;
    }

	public Sprite LoadPhotoSprite(Titan titan, bool accessLog = false)
	{
		Object obj = null;
		Sprite result = null;

		// Example: uid 42 gives persistentDataPath + "/t42.png", and that full path is the cache
		// key.
		string uri = string.Format(PhotoUriFormat, Application.persistentDataPath, titan.uid);
		InstanceIndex index = default(InstanceIndex);
		index.uri = uri;

		if (!_cachedInstances.TryGetValue(index, out obj) || obj == null)
		{
            obj = result = Utils.LoadPhoto(uri, (int)titan.titanClass);
			// Stored even when the load returned null; the lookup above treats that as a miss, so
			// a failed photo is retried on the next call.
			_cachedInstances[index] = obj;
		}
		else
		{
			result = obj as Sprite;
		}

		if (accessLog && obj != null)
		{
			_accessLog.AppendFormat(LogFormat, uri, string.Empty, Environment.StackTrace);
		}

		return result;
	}

    public Sprite LoadFromAtlasOrDirect(string uri, bool checkAtlas = true)
    {
		string atlasName;
		string spriteName;
        int lodIndex;
        
        // The atlas branch loads every sprite of the resolved atlas texture for the LOD, with
        // spriteName as both subName and key plus ComplexKey. The index it looks up (atlas path,
        // spriteName, no tag) is exactly the one Load stores for each sub-asset, so later calls
        // for any sprite of that atlas hit the cache.
        if (checkAtlas && _useLods && AtlasResolver.TryGetAtlasAndTextureByURI(uri, out atlasName, out spriteName, out lodIndex))
        {
            return GenericSingleton<CachingLoader>.Instance.Load<Sprite>(AtlasConfig.GetAltasPathByNameWithLodIndexInResources(atlasName, lodIndex), spriteName, spriteName, ECachingLoaderOptions.ComplexKey);
        }
        else
        {
            return GenericSingleton<CachingLoader>.Instance.Load<Sprite>(uri);
        }
    }

    /// <summary>
    /// A null holder yields null. GetOptions turns the flags into options and never sets ComplexKey
    /// or NoResourcesCleanUp.
    /// </summary>
    public GameObject Load(GameObjectHolder holder, bool accessLog = false, bool instantiate = true, bool prefabsPreCache = false, System.Action<Object> onPreInstantiation = null)
    {
        return holder != null
            ? Load<GameObject>(holder.uri, null, null, GetOptions(accessLog, instantiate, prefabsPreCache), onPreInstantiation)
            : null;
	}

	public void Destroy(GameObjectHolder holder, bool resourcesCealnUp = false, bool resourcesCealnUpImmediate = false)
	{
		if (holder == null)
			return;
		// Goes through the key-only overload, so it finds the entry only if it was loaded without
		// ComplexKey and without a tag, which is how Load(holder) stores it.
		Destroy(holder.uri, resourcesCealnUp, resourcesCealnUpImmediate);
	}

    /// <summary>
    /// Runs as a coroutine, resuming after each Resources.LoadAsync request finishes, so prefabs
    /// load one at a time. Each result is stored under the holder uri, the key Load consults in the
    /// prefab cache.
    /// </summary>
    public IEnumerator PrecachePrefabsFromGameObjectsHoldersAsync(GameObjectHolder[] holders)
    {
        Object loaded = null;
        int i = 0, count = ListUtils.Count(holders);
        while (i < count)
        {
            string innerKey = holders[i].uri;
            if (!_cachedPrefabs.TryGetValue(innerKey, out loaded) || loaded == null)
            {
                var assetLoadingRequest = Resources.LoadAsync(innerKey);
                yield return assetLoadingRequest;
                _cachedPrefabs[innerKey] = assetLoadingRequest.asset;
            }

            ++i;
        }
    }

    /// <summary>
    /// A live cached object for the index is returned as is, except to an Instantiate load, which
    /// always makes a clone of its own and caches it in place of the last. On a miss with an empty
    /// subName, the source is the prefab cache or Resources. With a subName, every asset at uri is
    /// loaded and cached by name. An empty uri returns null without
    /// caching anything.
    /// </summary>
    public T Load<T>(string uri, string subName = null, string key = null, ECachingLoaderOptions options = ECachingLoaderOptions.None, System.Action<Object> onPreInstantiation = null, string loadTag = null) where T : Object
    {
        Object obj = null;

        bool prefabsPreCache = (options & ECachingLoaderOptions.PrefabsPreCache ) != 0;
        bool instantiate = (options & ECachingLoaderOptions.Instantiate) != 0;
        bool log = (options & ECachingLoaderOptions.AccessLog) != 0;
        bool complexKey = (options & ECachingLoaderOptions.ComplexKey) != 0;
        bool subNameIsNullOrEmpty = string.IsNullOrEmpty(subName);

        // Without ComplexKey the index ignores uri. For example, loading key "hero" from path A
        // and then from path B returns A's object the second time.
        string internalKey = string.IsNullOrEmpty(key) ? uri : key;
        InstanceIndex index = default(InstanceIndex);
        index.uri = complexKey ? uri : null;
        index.key = internalKey;
        index.loadTag = loadTag;

		if (instantiate || !_cachedInstances.TryGetValue(index, out obj) || obj == null)
		{
			if (!string.IsNullOrEmpty(uri))
			{
                if (subNameIsNullOrEmpty)
                {
                    // By operator precedence this reads (neither flag set) || (not in the prefab
                    // cache). A plain load always goes to Resources, while precache or instantiate
                    // first tries the prefab cached under uri.
                    if (!prefabsPreCache && !instantiate || !_cachedPrefabs.TryGetValue(uri, out obj))
                    {
                        obj = Resources.Load<T>(uri) as Object;
                        if (prefabsPreCache)
                        {
                            _cachedPrefabs[uri] = obj;
                        }
                    }

                    if (instantiate)
                    {
                        // The callback receives the prefab, which may be null, before the null
                        // check and before any clone exists.
                        if (onPreInstantiation != null)
                        {
                            onPreInstantiation(obj);
                        }

                        if (obj == null)
                        {
                            return null;
                        }

                        // The clone, not the prefab, goes into the instance cache, so Destroy
                        // later destroys only the clone.
                        obj = Object.Instantiate(obj) as Object;
                    }

                    // A pure precache (PrefabsPreCache without Instantiate) keeps the asset only
                    // in the prefab cache. Every other load records its result here, even a null
                    // one when nothing is instantiated.
                    if (!prefabsPreCache || instantiate)
                    {
                        if (loadTag != null)
                        {
                            List<InstanceIndex> indexes;
                            if (!_cachedIndices.TryGetValue(loadTag, out indexes) || indexes == null)
                            {
                                indexes = new List<InstanceIndex>();
                                _cachedIndices[loadTag] = indexes;
                            }
                            // The tag list gets the same index as the instance cache, so
                            // DestroyByTag can find the entry.
                            indexes.Add(index);
                        }

                        _cachedInstances[index] = obj;
                        _cachedOptions[index] = options;
                    }
                }
                else
                {
                    // Sub-assets are cached with uri set whether or not ComplexKey is given, and
                    // they are never added to a tag list. If several share subName, the last one
                    // wins.
                    var objs = Resources.LoadAll<T>(uri);
                    for (int i = 0, count = objs.Length; i < count; ++i)
                    {
                        var res = objs[i];
                        var iIndex = default(InstanceIndex);
                        iIndex.uri = uri;
                        iIndex.key = res.name;
                        iIndex.loadTag = loadTag;
                        _cachedInstances[iIndex] = res;
                        _cachedOptions[iIndex] = options;
                        if (res.name == subName)
                        {
                            obj = res;
                        }
                    }
                }
			}
		}

		if (log && obj != null)
		{
			_accessLog.AppendFormat(LogFormat, uri, subNameIsNullOrEmpty ? string.Empty : subName, Environment.StackTrace);
		}

        // A mismatched T yields null rather than an exception.
        return obj as T;
	}

	public void Destroy(string key, bool resourcesCealnUp = false, bool resourcesCleanUpImmediate = false)
	{
		// uri is passed as null, so the prefab-cache branch of the full overload never runs, and
		// resourcesCealnUp has an effect only together with resourcesCleanUpImmediate.
		Destroy(null, key, null, resourcesCealnUp, resourcesCleanUpImmediate);
	}

	public void Destroy(string uri, string key, string loadTag = null, bool resourcesCealnUp = false, bool resourcesCleanUpImmediate = false, bool useComplexKey = false)
	{
		Object obj = null;

		// The index is rebuilt exactly as Load builds it, so uri, key, loadTag and useComplexKey
		// must match the original Load call, or nothing is released.
		string innerUri = useComplexKey ? uri : null;
		string innerKey = string.IsNullOrEmpty(key) ? uri : key;

		InstanceIndex index = default(InstanceIndex);
        index.uri = innerUri;
        index.key = innerKey;
        index.loadTag = loadTag;

        if (_cachedInstances.TryGetValue(index, out obj))
        {
            if (obj != null)
            {
                if (obj is GameObject)
                {
                    Object.Destroy(obj);
                }
                else if (ShouldResourcesBeCleaned(index))
                {
                    Resources.UnloadAsset(obj);
                }
            }

            _cachedInstances.Remove(index);
            _cachedOptions.Remove(index);
            
            // Only the first matching index in the tag's list is removed, and the list stays
            // registered even when it becomes empty.
            if (loadTag != null)
            {
                List<InstanceIndex> indexes;
                if (_cachedIndices.TryGetValue(loadTag, out indexes) && indexes != null)
                {
                    var ind = indexes.IndexOf(index);
                    if (ind >= 0)
                    {
                        indexes.RemoveAt(ind);
                    }
                }
            }
        }

        // Removing the prefab only drops the reference; Resources.UnloadUnusedAssets frees the
        // asset once nothing else references it.
        if (resourcesCealnUp && !string.IsNullOrEmpty(uri) && _cachedPrefabs.TryGetValue(uri, out obj))
        {
            DebugUtils.Log("Prefab is unloaded " + obj.name, Color.red);
            _cachedPrefabs.Remove(uri);
        }

		if (resourcesCealnUp)
		{
			if (resourcesCleanUpImmediate)
				Resources.UnloadUnusedAssets();
		}
	}

    /// <summary>
    /// Releases every entry loaded with loadTag the same way Destroy does, skipping indices whose
    /// entries are already gone, and then drops the tag. An unknown tag only logs, and a null tag
    /// makes the dictionary lookup throw.
    /// </summary>
    public void DestroyByTag(string loadTag)
    {
        List<InstanceIndex> indexes;
        if (!_cachedIndices.TryGetValue(loadTag, out indexes) || indexes == null)
        {
            DebugUtils.Log("Tag not found " + loadTag, Color.red);
            return;
        }
        Object obj = null;
        for (int i = 0, count = indexes.Count; i < count; ++i)
        {
            var index = indexes[i];
            if (_cachedInstances.TryGetValue(index, out obj))
            {
                if (obj != null)
                {
                    if (obj is GameObject)
                    {
                        Object.Destroy(obj);
                    }
                    else if (ShouldResourcesBeCleaned(index))
                    {
                        Resources.UnloadAsset(obj);
                    }
                }

                _cachedInstances.Remove(index);
                _cachedOptions.Remove(index);
            }
        }
        indexes.Clear();
        _cachedIndices.Remove(loadTag);
    }

	/// <summary>
	/// Same as CleanupWithLeacksCheck without a leak checker.
	/// </summary>
	public void Cleanup()
	{
		CleanupWithLeacksCheck();
	}

	/// <summary>
	/// Example: accessLog false, instantiate false and prefabsPreCache true give PrefabsPreCache
	/// alone, the preload mode LoaderKeeper uses.
	/// </summary>
	static ECachingLoaderOptions GetOptions(bool accessLog = false, bool instantiate = true, bool prefabsPreCache = false)
	{
		ECachingLoaderOptions options = ECachingLoaderOptions.None;

		if (accessLog)
			options |= ECachingLoaderOptions.AccessLog;
		if (instantiate)
			options |= ECachingLoaderOptions.Instantiate;
		if (prefabsPreCache)
			options |= ECachingLoaderOptions.PrefabsPreCache;

		return options;
	}

	/// <summary>
	/// Keys are copied first because removing from a dictionary while enumerating it throws. Every
	/// live object is reported to the leak checker. With prefabsCacheCleanUp set, entries are only
	/// removed; otherwise GameObjects are destroyed, and other assets are unloaded when the
	/// predicate is absent or allows it.
	/// </summary>
	static void CleanupResourcesDicitionary<T>(Dictionary<T, Object> resources, ILeaksChecker leaksChecker = null, bool prefabsCacheCleanUp = false, System.Func<T, bool> shouldResourcesBeCleaned = null)
	{
		List<T> keys = new List<T>(resources.Keys);
		for (int i = 0, count = keys.Count; i < count; ++i)
		{
			T key = keys[i];
			Object obj = resources[key];
			if (obj != null)
			{
				if (leaksChecker != null)
				{
					leaksChecker.AddObject(obj, obj.name);
				}
				if (!prefabsCacheCleanUp)
				{
					if (obj is GameObject)
					{
						Object.Destroy(obj);
					}
					else if (shouldResourcesBeCleaned == null || shouldResourcesBeCleaned(key))
					{
						Resources.UnloadAsset(obj);
					}
				}
			}
			resources.Remove(key);
		}
		resources.Clear();
	}

    /// <summary>
    /// True when no options were recorded, as with flag textures and photos, or when
    /// NoResourcesCleanUp is not set.
    /// </summary>
    bool ShouldResourcesBeCleaned(InstanceIndex index)
    {
        ECachingLoaderOptions options;
        return !_cachedOptions.TryGetValue(index, out options) || (options & ECachingLoaderOptions.NoResourcesCleanUp) == 0;
    }

    public void CleanupWithLeacksCheck(ILeaksChecker leaksChecker = null)
	{
		// Example: with the loaded level "Menu", the log is written under section "CL_Menu".
		// _accessLog is null afterwards, so a later call that asks for logging would throw.
		if (_accessLog != null && _accessLog.Length > 0)
		{
			DebugUtils.DumpToFile(string.Format(SectionFormat, UnityEngine.Application.loadedLevelName), _accessLog.ToString(), true);
			RefToUriUtils.Clear(_accessLog);
			_accessLog = null;
		}
		// Because of this check, a second call skips the dictionaries but still unloads unused
		// assets and forces a garbage collection.
		if (_cachedInstances != null)
		{
			// Instances are cleaned while _cachedOptions still exists, because the predicate reads
			// it.
			CleanupResourcesDicitionary(_cachedInstances, leaksChecker, shouldResourcesBeCleaned: ShouldResourcesBeCleaned);
			_cachedInstances = null;
        
			// Prefabs are only dropped here; the UnloadUnusedAssets call below frees whatever
			// nothing else references.
			CleanupResourcesDicitionary(_cachedPrefabs, leaksChecker, true);
			_cachedPrefabs = null;

            _cachedOptions.Clear();
            _cachedOptions = null;

			_cachedIndices.Clear();
			_cachedIndices = null;
		}
		
		Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Matches the exact runtime type, not subclasses. Names come from both caches, so one asset
    /// can appear twice.
    /// </summary>
    public string[] GetLoadedPrefabsNames(System.Type ofType)
    {
        var names = new List<string>();
        foreach (var value in _cachedInstances.Values)
        {
            if (value != null && value.GetType() == ofType)
            {
                names.Add(value.name);
            }
        }
        foreach (var value in _cachedPrefabs.Values)
        {
            if (value != null && value.GetType() == ofType)
            {
                names.Add(value.name);
            }
        }
        return names.ToArray();
    }
}
