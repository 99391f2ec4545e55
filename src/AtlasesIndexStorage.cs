/*
 * Serializable wrapper for the array of index entries that AtlasResolver reads.
 */
using UnityEngine;
using System;

[Serializable]
public class AtlasesIndexStorage {
    public AtlasIndexStorage[] index;
}
