/*
 * Serializable records through which NestedPrefabSynchHelper lists, per component, which fields
 * and properties are marked synched, each as a name, a flag and a string payload.
 */
using UnityEngine;

[System.Serializable]
public class BaseSynchHelperData
{
    public string name;
    public bool isSynched;
    public string data;
}

[System.Serializable]
public class ComponentSynchHelperData
{
    public string name;
    public bool isSynched;
    public Component component;
    public BaseSynchHelperData[] fields;
    public BaseSynchHelperData[] properties;
}

[System.Serializable]
public class FieldSynchHelperData : BaseSynchHelperData
{
}

public class NestedPrefabSynchHelper : MonoBehaviour
{
    public GameObjectHolder originalPrefab;
    public ComponentSynchHelperData[] componentsToSynch;
}

[System.Serializable]
public class PropertySynchHelperData : BaseSynchHelperData
{
}
