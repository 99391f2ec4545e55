/*
 * One serialized index entry linking a source texture, keyed by GUID and name, to its atlas
 * sprite.
 */
using UnityEngine;
using System;

[Serializable]
public class AtlasIndexStorage {
    public string textureGuid;
    public string textureUri;
    public string textureName;
    public string atlasName;
    public string atlasLodName;
    public string atlasCleanName;
    public string subTextureName;

    public int options;
}
