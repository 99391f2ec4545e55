/*
 * Prefab component exposing the serialized atlas index to AtlasResolver.
 */
using UnityEngine;

public class AtlasesIndexStorageHolder : MonoBehaviour {
    public AtlasesIndexStorage storage;
}
