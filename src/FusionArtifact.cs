/*
 * Shows one artifact requirement for ranking a titan up. Init reads the fuse table for the next
 * rank, keyed by the titan's class and category and by slot, and compares the player's stock with
 * the required amount. It then sets the amount label, colour, lights and icon, and lists the
 * levels where the artifact can be found. It returns two flags, whether the requirement is met and
 * whether the slot has no requirement. Hide slides the back panel to its hidden position.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class FusionArtifact : MonoBehaviour
{
    public Text lblAmount;
    public Image frame;
    public Image img;
    public Image colorFrame;
    public string artifactId;
    public int ammount;
    public RectTransform hiddenTranform;
    public RectTransform shownTransform;
    public GameObject back;
    public FusionArtifactsPanel controller;
    private Artifact _a;
    public UIArtifactSector[] sectors;
    public Button btnLocate;
    private bool locating;
    public Image[] lights;


    private void Start()
    {
        btnLocate.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _a = null;
        hiddenTranform = null;
        shownTransform = null;
        back = null;
        controller = null;
        lblAmount = null;

        CleanUpUtils.CleanUp(ref frame);
        CleanUpUtils.CleanUp(ref img);
        CleanUpUtils.CleanUp(ref lights);
        CleanUpUtils.CleanUp(ref sectors);
        CleanUpUtils.CleanUp(ref btnLocate);
    }

    public bool[] Init(Titan titan, int i, FusionArtifactsPanel aController)
    {
        bool result = false;
        controller = aController;
        locating = false;
        // Both enum names are lowercased and joined with "_" to form the table key.
        string titanKey = titan.titanData.titanClass.ToString().ToLower() + "_" + titan.titanData.category.ToString().ToLower();
        // The next rank is looked up, so a titan at rank 2 reads "rank_3".
        JSONClass jsonclass = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1).ToString()]
            .AsObject[titanKey].AsObject["slot_" + i].AsObject;
        bool ignore = false;
        if (jsonclass.Count > 0)
        {
            // Every entry overwrites the same fields, so with several entries the last one decides
            // the label, id, amount and result.
            foreach (KeyValuePair<string, JSONNode> keyValuePair in jsonclass)
            {
                // An artifact the player has never owned counts as 0.
                int value = (!PlayerManager.Instance.player.artifacts.ContainsKey(keyValuePair.Key))
                    ? 0
                    : PlayerManager.Instance.player.artifacts[keyValuePair.Key];
                // Holding 3 of 5 shows "3/5" in white with the lights off and returns false.
                // Holding 5 or more shows it in cyan with the lights on.
                lblAmount.color = value < keyValuePair.Value.AsInt ? Color.white : Color.cyan;
                lblAmount.text = $"{value}/{keyValuePair.Value.AsInt}";
                for (int j = 0; j < lights.Length; j++)
                {
                    lights[j].gameObject.SetActive(value >= keyValuePair.Value.AsInt);
                }
                artifactId = keyValuePair.Key;
                ammount = keyValuePair.Value.AsInt;
                result = (value >= keyValuePair.Value.AsInt);
                string key = keyValuePair.Key;
                // The uppercased key must name an ArtifactRarity member, or Enum.Parse throws.
                ArtifactRarity e = (ArtifactRarity) System.Enum.Parse(typeof (ArtifactRarity), key.ToUpper());
                img.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(e);
                _a = new Artifact(e);
            }
            SetSectors();
        }
        else
        {
            // A slot with no entries counts as met and is flagged so the panel hides it.
            result =  true;
            ignore = true;
            ammount = 0;
        }
        // Every Init returns the back panel to the hidden position.
        back.GetComponent<RectTransform>().anchoredPosition = hiddenTranform.anchoredPosition;
        return new[] { result, ignore };
    }

    public void SetSectors()
    {
        List<int> list = GameDataManager.Instance.GetLevelsContainingArtifact(_a);
        int i = 0;
        Debug.Log(_a.name + " found in " + list.Count);
        // Fills at most sectors.Length entries, and the loop below hides the rest. For example, 2
        // levels with 4 sectors shows sectors 0 and 1 and hides 2 and 3.
        for (i = 0; i < list.Count && i < sectors.Length; i++)
        {
            sectors[i].gameObject.SetActive(true);
            sectors[i].Init(_a, list[i]);
        }
        while (i < sectors.Length)
        {
            sectors[i].gameObject.SetActive(false);
            i++;
        }
    }

    public void LocatePressed()
    {
    }

    public void Hide()
    {
        LeanTween.move(back.GetComponent<RectTransform>(), hiddenTranform.anchoredPosition, 0.3f).setEase(LeanTweenType.easeOutCubic);
        locating = false;
    }
}
