/*
 * Resolves a texture, given by GUID and name or by extension-less asset path, to the atlas holding
 * it and the sprite name inside that atlas. Init must run before lookups: it reads the detail
 * level from AtlasConfig and fills two dictionaries from the index prefab under Resources. In
 * low-detail mode the low atlas name is returned, falling back to the high-detail atlas and index
 * when an entry lacks one or forbids LOD use. Failed lookups are logged and passed to an optional
 * error callback set by SetErrorSender.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public static class AtlasResolver {
    private const string WarningNoTextureStringFormat = "<color=red>Index for {0} : {1} is absent...</color>";
    private const string WarningNoLodStringFormat = "<color=red>Lod for {0} : {1} is absent...</color>";

    /// <summary>
    /// Keyed by GUID and name together; the struct's default equality compares both fields, so
    /// entries sharing a GUID but with different names stay separate.
    /// </summary>
    private static Dictionary<TextureIndex, AtlasIndexStorage> _index;
    private static Dictionary<string, TextureIndex> _uriGuidTranslation;

    private static bool _isLod = false;
    private static bool _getFromAnotherLod = false;
    private static int _defaultLodIndex;
    private static int _fallbackLodIndex;

    private static System.Action<string, string> SendError;

    struct TextureIndex {
        public string guid;
        public string name;
    }

    public static AtlasIndexStorage[] LoadAtlasIndex() {
        return (Resources.Load(AtlasConfig.IndexStorageUriResources) as GameObject)?.
            GetComponent<AtlasesIndexStorageHolder>().storage.index;
    }

    public static void Init() {
        if (_index != null) {
            Cleanup();
        }

        _isLod = AtlasConfig.IsLod();
        _getFromAnotherLod = AtlasConfig.GetFromAnotherLodIfAbsent;
        _defaultLodIndex = AtlasConfig.LodIndex;
        _fallbackLodIndex = AtlasConfig.HighLodIndexFallback;

        AtlasIndexStorage[] atlases = AtlasResolver.LoadAtlasIndex();
        // A missing prefab yields null, which is treated as zero entries, and Init then returns
        // without creating the dictionaries.
        int count = atlases != null ? atlases.Length : 0;

        if (count <= 0) {
            return;
        }
        _index = new Dictionary<TextureIndex, AtlasIndexStorage>();
        _uriGuidTranslation = new Dictionary<string, TextureIndex>();
        for (int i = 0; i < count; ++i) {
            AtlasIndexStorage atlasInfo = atlases[i];
            TextureIndex indexKey = new TextureIndex {
                guid = atlasInfo.textureGuid,
                name = atlasInfo.textureName
            };
            // Indexer assignment, so a later entry with the same key replaces an earlier one
            // instead of throwing.
            _index[indexKey] = atlasInfo;
            if (!string.IsNullOrEmpty(atlasInfo.textureUri)) {
                string uri = atlasInfo.textureUri;
                string extension = Path.GetExtension(uri);

                if (!string.IsNullOrEmpty(extension)) {
                    // Cuts at the first occurrence of the extension, so "Assets/UI/icon.png" is
                    // stored under "Assets/UI/icon".
                    uri = uri.Substring(0, uri.IndexOf(extension));
                }

                _uriGuidTranslation[uri] = indexKey;
            }
        }
    }

    public static void Cleanup() {
        if (_index != null) {
            _index.Clear();
        }

        _index = null;
        _isLod = false;

        SendError = null;
    }

    private static string GetAtlasLodName(string guid, AtlasIndexStorage atlasInfo, bool anotherLodFallback, ref int lodIndexToChange) {
        // With fallback on, an entry flagged DenyUseOnLods or lacking a low atlas name is reported
        // and gets the high-detail atlas, and the caller's LOD index is switched to the fallback
        // (0).
        if (anotherLodFallback && ((atlasInfo.options & (int)AtlasOption.DenyUseOnLods) != 0 || string.IsNullOrEmpty(atlasInfo.atlasLodName))) {
            if (SendError != null) {
                SendError(string.Format(WarningNoLodStringFormat, guid, atlasInfo.textureName), string.Empty);
            }
            Debug.LogWarningFormat(WarningNoLodStringFormat, guid, atlasInfo.textureName);
            lodIndexToChange = _fallbackLodIndex;
            return atlasInfo.atlasName;
        }

        return atlasInfo.atlasLodName;
    }

    public static bool TryGetAtlasAndTextureByURI(string uri, out string atlasName, out string atlasTextureName, out int atlasLodIndex) {
        TextureIndex gt;
        if (_uriGuidTranslation != null && _uriGuidTranslation.TryGetValue(uri, out gt)) {
            return TryGetAtlasAndTextureByGUID(gt.guid, gt.name, out atlasName, out atlasTextureName, out atlasLodIndex);
        }

        atlasName = null;
        atlasTextureName = null;
        atlasLodIndex = 0;
        return false;
    }

    public static bool TryGetAtlasAndTextureByGUID(string guid, string textureName,
                                                    out string atlasName, out string atlasTextureName, out int atlasLodIndex) {
        // Preset to the current detail level; GetAtlasLodName may change it to the fallback index,
        // and it keeps this value even when the lookup fails.
        atlasLodIndex = _defaultLodIndex;
        AtlasIndexStorage atlasInfo;
        var indexKey = new TextureIndex {
            guid = guid,
            name = textureName
        };
        if (_index != null && _index.TryGetValue(indexKey, out atlasInfo)) {
            atlasName = !_isLod ? atlasInfo.atlasName : AtlasResolver.GetAtlasLodName(guid, atlasInfo, _getFromAnotherLod, ref atlasLodIndex);
            atlasTextureName = atlasInfo.subTextureName;
            return true;
        } else {
            string infoLog = string.Format(WarningNoTextureStringFormat, guid, textureName);
            Debug.LogError(infoLog);
            Debug.Log("Send Error: " + (SendError != null));
            if (SendError != null) {
                SendError(infoLog, string.Empty);
            }
        }
        atlasName = null;
        atlasTextureName = null;
        return false;
    }

    public static void SetErrorSender(System.Action<string, string> sendError) {
        SendError = sendError;
    }
}
