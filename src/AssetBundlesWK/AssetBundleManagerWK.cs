/*
 * Keeps a registry of content packs, each addressed by an integer id equal to its position in a
 * list, with a reference count per entry. LoadAssetBundle either raises the count of a pack
 * already held or queues a web download or disk open. The owner's per-frame Update advances queued
 * operations, and ProcessFinishedOperation records each finished bundle and passes its id to the
 * callback. UnloadAssetBundle drops a reference and runs the entry's unload handler at zero, and
 * the LoadAsset calls read only from referenced entries. Init must run before loading, since both
 * lists start null.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using AssetBundlesWK;

namespace AssetBundlesWK
{
    public static class AssetBundleManagerWK
    {
        public const int WrongAssetBundleHandler = -1;

        /// <summary>
        /// Indexed by id: entries are appended and only removed by CleanUp, so an entry's position
        /// stays equal to its id.
        /// </summary>
        private static List<AssetBundleInfoWK> _loadedAssetBundles;
        /// <summary>
        /// Operations still running; Update removes each one once it reports finished.
        /// </summary>
        private static List<AssetBundleDownloadOperationWK> _inPorgressAssetBundles;
        /// <summary>
        /// Id of the pack requested by Init, or -1 until that load succeeds and after CleanUp.
        /// </summary>
        private static int _defaultAssetBundleId = -1;

        private const string DefaultAssetBundleName = "odr_v1.unity3d";
        private const string DefaultAssetBundleUrl = "https://client-assets.example/";

        public static void Init(bool loadDefaultBundle = false)
        {
            _inPorgressAssetBundles = new List<AssetBundleDownloadOperationWK>();
            _loadedAssetBundles = new List<AssetBundleInfoWK>();

            if (loadDefaultBundle)
            {

                var defaltTransaltionAssetBundleName = DefaultAssetBundleName;
                var defaltTransaltionAssetBundleUrl = DefaultAssetBundleUrl;
                // A failed load passes -1 to this callback, so the default id stays -1.
                LoadAssetBundle(defaltTransaltionAssetBundleName, defaltTransaltionAssetBundleUrl, id => {

                    Debug.Log(id);
                    _defaultAssetBundleId = id;
                });
            }
        }

        public static bool IsInited()
        {
            return _inPorgressAssetBundles != null && _loadedAssetBundles != null;
        }

        /// <summary>
        /// Unloads every pack together with its objects, whatever its reference count, then nulls
        /// the registry so IsInited reports false until Init runs again.
        /// </summary>
        public static void CleanUp()
        {
            for (var i = 0; i < _loadedAssetBundles.Count;i++)
            {
                var abInfo = _loadedAssetBundles[i];
                abInfo.referencesCount = 0;
                if (abInfo.assetBundle != null)
                    abInfo.assetBundle.Unload(true);
                abInfo.assetBundle = null;
                _loadedAssetBundles[i] = null;

                Debug.LogFormat("AssetBundle: {0} and Id: {1} was unloaded", abInfo.name, abInfo.id);
            }

            _loadedAssetBundles.Clear();
            _loadedAssetBundles = null;

            if (_inPorgressAssetBundles != null)
            {
                foreach (var operation in _inPorgressAssetBundles)
                    operation.CleanUp();
                _inPorgressAssetBundles.Clear();
                _inPorgressAssetBundles = null;
            }
            _defaultAssetBundleId = -1;
        }
        
        public static int GetDefaultAssetBundleId()
        {
            return _defaultAssetBundleId;
        }
        
        public static void LoadAssetBundle(string name, string uri = null, Action<int> onComplete = null)
        {
            AssetBundleInfoWK abInfo = null;
            // Entries whose count is zero are searched too, so a pack that was unloaded keeps its
            // slot and id and is reloaded into it.
            int index = FindAssetBundleInfoIndex(name, true);
            if (index >= 0)
            {
                abInfo = _loadedAssetBundles[index];
                // An entry that still holds its bundle object is reused: its count goes up and the
                // callback gets the id at once, with no operation queued.
                if (abInfo.assetBundle != null)
                {
                    abInfo.referencesCount++;

                    Debug.LogFormat("AssetBundle: {0} and Id: {1} RefCount: {2} was found", abInfo.name, abInfo.id, abInfo.referencesCount);

                    if (onComplete != null)
                        onComplete(index);
                    return;
                }
            }

            AssetBundleDownloadOperationWK operation = null;
            // A non-empty uri means a web download from uri plus name, with a slash added if
            // missing (uri "host/packs" and name "a" give "host/packs/a"); otherwise the file of
            // that name under persistentDataPath is opened.
            if (!string.IsNullOrEmpty(uri))
            {
                if (!uri.EndsWith("/"))
                    uri = uri + "/";

                var url = uri + name;
                WWW objWWW = WWW.LoadFromCacheOrDownload(url, 0);
                operation = new AssetBundleDownloadFromWebOperationWK(name, objWWW, name, index, onComplete);

            }
            else
            {
                operation = new AssetBundleOpenFromDiskOperationWK(Path.Combine(Application.persistentDataPath, name), name, index, onComplete);
            }
            // The operation carries the found slot index, or -1, so completion knows whether to
            // refill that entry or append a new one.
            _inPorgressAssetBundles.Add(operation);

        }

        /// <summary>
        /// Returns the first entry with this name; without includingDead, entries whose count is
        /// zero are skipped.
        /// </summary>
        private static int FindAssetBundleInfoIndex(string name, bool includingDead = false)
        {
            for (var i = 0; i < _loadedAssetBundles.Count;i++)
            {
                var abInfo = _loadedAssetBundles[i];
                if (abInfo.name == name)
                {
                    if (abInfo.referencesCount > 0 || includingDead)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Queued operations advance, and their callbacks fire, only when the owner calls this.
        /// </summary>
        public static void Update(float dt)
        {
            if (_inPorgressAssetBundles == null)
                return;

            var operationCount = _inPorgressAssetBundles.Count;
            // Walking backwards keeps RemoveAt from shifting entries not yet visited, and
            // operations a callback adds during the pass land past i and wait until the next call.
            for (var i = operationCount - 1; i >= 0; i--)
            {
                var operation = _inPorgressAssetBundles[i];
                if (!operation.Update())
                {
                    _inPorgressAssetBundles.RemoveAt(i);
                    ProcessFinishedOperation(operation);
                }
            }
        }

        /// <summary>
        /// On success it fills the reserved slot or appends a new entry, sets its count to 1 and
        /// passes the id to the callback. On failure it logs and passes -1. In both cases the
        /// operation's CleanUp runs last.
        /// </summary>
        private static void ProcessFinishedOperation(AssetBundleLoadOperationWK operation)
        {
            var abOperation = operation as AssetBundleDownloadOperationWK;
            if (abOperation == null)
                return;

            var index = -1;

            if (abOperation.Error == null)
            {
                AssetBundleInfoWK abInfo = null;
                index = abOperation.Index;
                if (index >= 0)
                {
                    abInfo = _loadedAssetBundles[index];
                }

                int length = _loadedAssetBundles.Count;
                if (abInfo == null)
                {
                    abInfo = new AssetBundleInfoWK();
                    // With three entries already registered, the new entry gets id 3 and lands at
                    // position 3.
                    index = abInfo.id = length;
                    _loadedAssetBundles.Add(abInfo);
                    length++;
                }

                abInfo.assetBundle = abOperation.AssetBundle;
                // The operation may supply an unload handler, which UnloadAssetBundle later calls
                // through OnUnload.
                var onUnload = abOperation.GetOnUnload();
                if (onUnload != null)
                {
                    abInfo.SetUnload(onUnload);
                }

                // The count is set rather than incremented, because a freshly finished load stands
                // for one user.
                abInfo.referencesCount = 1;
                abInfo.name = abOperation.AssetBundleName;

                Debug.LogFormat("AssetBundle: {0} and Id: {1} was loaded", abInfo.name, abInfo.id);

            }
            else
            {
                string msg = string.Format("AssetBundle failed downloading bundle {0} from {1}: {2}",
                    abOperation.AssetBundleName, abOperation.GetSourceURL(), abOperation.Error);

                Debug.LogError(msg);
            }

            if(abOperation.OnComplete != null)
                abOperation.OnComplete(index);

            abOperation.CleanUp();
        }

        /// <summary>
        /// Negative ids, such as the -1 from a failed load, are ignored. A count already at zero is
        /// not lowered further, so the unload handler runs only on the call that brings the count
        /// to zero.
        /// </summary>
        public static void UnloadAssetBundle(int id, bool withObjects = false)
        {
            if (id < 0)
                return;

            var info = _loadedAssetBundles[id];
            if (info.referencesCount > 0)
            {
                if (--info.referencesCount == 0)
                {
                    info.OnUnload(withObjects);
                    Debug.LogFormat("AssetBundle: {0} and Id: {1} was unloaded", info.name, info.id);
                }
            }
        }

        /// <summary>
        /// Returns null for a negative id or for an entry with no references. Otherwise it loads
        /// the asset by name from the bundle and logs when Unity returns null.
        /// </summary>
        public static T LoadAsset<T>(int id, string name) where T : UnityEngine.Object
        {
            Debug.LogFormat("!!!AssetBundle: {0} loading asset: {1} ", (object)id, (object)name);
            if (id < 0)
                return null;

            var info = _loadedAssetBundles[id];
            if (info.referencesCount > 0)
            {
                var asset = info.assetBundle.LoadAsset<T>(name);
                if(asset == null)
                    Debug.LogFormat("###AssetBundle: {0} loading assets: {1} NULL", (object)id, (object)name);

                return asset;
            }

            return null;
        }

        /// <summary>
        /// Same checks as LoadAsset, but returns the named asset together with its sub-assets,
        /// logging when the array is null or empty.
        /// </summary>
        public static T[] LoadAssetWithSubAssets<T>(int id, string name) where T : UnityEngine.Object
        {
            Debug.LogFormat("!!!AssetBundle: {0} loading multiple assets: {1} ", (object)id, (object)name);
            if (id < 0)
                return null;

            var info = _loadedAssetBundles[id];
            if (info.referencesCount > 0)
            {
                var assets = info.assetBundle.LoadAssetWithSubAssets<T>(name);
                if(assets == null || assets.Length == 0)
                    Debug.LogFormat("###AssetBundle: {0} loading multiple assets: {1} NULL", (object)id, (object)name);

                return assets;
            }

            return null;
        }
    }
}
