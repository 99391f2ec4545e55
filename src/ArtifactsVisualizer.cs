/*
 * Fills a fixed set of icon slots from artifacts grouped by rarity, one artifact per slot, and
 * hides the slots left over.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ArtifactsVisualizer : MonoBehaviour
{
    public GameObject[] artifacts;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init(ObmelorDictionary<ArtifactRarity, List<Artifact>> dic)
    {
        // The dictionary is first flattened into one list in its own order. For example, with 2
        // poor and 1 rare artifact and 5 slots, slots 0–2 are shown and slots 3–4 are hidden.
        int count = 0;
        List<Artifact> lai = new List<Artifact>();
        foreach (KeyValuePair<ArtifactRarity, List<Artifact>> par in dic)
        {
            foreach (Artifact a in par.Value)
            {
                lai.Add(a);
            }
        }

        foreach (Artifact a in lai)
        {
            artifacts[count].SetActive(true);
            artifacts[count].GetComponent<ArtifactIcon>().Init(a);
            count++;
        }
        for (; count < artifacts.Length; count++)
        {
            artifacts[count].SetActive(false);
        }
    }
}
