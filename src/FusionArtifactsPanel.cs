/*
 * Lists the artifacts needed to rank a titan up and enables the rank-up button when everything is
 * ready. Init fills each artifact slot, hides slots with no requirement and sets the button's
 * price from the fuse table. ArtifactShown brings one artifact in front of a fading background and
 * hides the right and stats panels. StartCloseArtifact fades the background back out, and
 * ArtifactClosed restores the layout once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class FusionArtifactsPanel : MonoBehaviour
{
    public FusionArtifact[] artifacts;
    public Text lblRank;
    public Button btnRankUp;
    public Text lblFusionLimits;
    public GameObject statsPanel;
    public GameObject bg;
    private FusionController controller;
    public Image lights;
    public bool extended;
    private FusionArtifact currentArtifact;

    private void OnDestroy()
    {
        currentArtifact = null;
        controller = null;
        lblFusionLimits = null;
        statsPanel = null;
        bg = null;
        lblRank = null;
        CleanUpUtils.CleanUp(ref btnRankUp);
        CleanUpUtils.CleanUp(ref artifacts);
        CleanUpUtils.CleanUp(ref lights);
    }

    public void Init(Titan titan, FusionController aController)
    {
        if (titan == null)
        {
            return;
        }
        // At rank 4 or higher Init returns before changing anything, so the previous display
        // stays.
        if (titan.rank >= 4)
        {
            return;
        }
        controller = aController;
        extended = false;
        // The rank label is shown only while the titan is below its max level.
        bool less = titan.level < titan.maxLevel;
        lblRank.gameObject.SetActive(less);
        bool all = true;
        for (int i = 0; i < artifacts.Length; i++)
        {
            // Slots are numbered from 1, so artifacts[0] reads "slot_1".
            bool[] resultsArr = artifacts[i].Init(titan, i + 1, this);
            // Stays true only if every slot is met, and ignored slots count as met.
            all = (resultsArr[0] && all);
            artifacts[i].gameObject.SetActive(!resultsArr[1]);
        }
        bool rankMax = titan != null && titan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
        // Rank-up needs all artifacts, a titan at max level, and a rank below the table's
        // rank_max.
        btnRankUp.interactable = (all && titan.level == titan.maxLevel && rankMax);
        lights.gameObject.SetActive(btnRankUp.interactable);
        string s = titan.titanData.titanClass.ToString().ToLower() + "_" + titan.titanData.category.ToString().ToLower();
        // Titanium ("t") and uranium ("u") costs come from the same next-rank entry that Init used
        // for the artifacts.
        int price = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1)].AsObject[s].AsObject["t"].AsInt;
        int ur = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1)].AsObject[s].AsObject["u"].AsInt;
        btnRankUp.GetComponent<PayResourcesButton>().SetValues(price, ur, true);
        bg.gameObject.SetActive(false);
    }

    public void ArtifactShown(FusionArtifact artifact)
    {
        currentArtifact = artifact;
        bg.gameObject.SetActive(true);
        StartCoroutine(bg.GetComponent<CanvasGroupFader>().StartFade(1f, 0f, 1f / 0.3f, 0f, null));
        // Moved last so it draws over its siblings, including the background. ArtifactClosed moves
        // it back first.
        artifact.transform.SetAsLastSibling();
        controller.rightPanel.gameObject.SetActive(false);
        extended = true;
        statsPanel.gameObject.SetActive(false);
    }

    public void StartCloseArtifact()
    {
        // ArtifactClosed runs only after the fade ends, and currentArtifact must already have been
        // set by ArtifactShown.
        StartCoroutine(bg.GetComponent<CanvasGroupFader>().StartFade(0f, 1f, 1f / 0.3f, 0f, new System.Action(ArtifactClosed)));
        currentArtifact.Hide();
        statsPanel.gameObject.SetActive(true);
    }

    public void ArtifactClosed()
    {
        currentArtifact.transform.SetAsFirstSibling();
        bg.gameObject.SetActive(false);
        controller.rightPanel.gameObject.SetActive(true);
        extended = false;
    }
}
