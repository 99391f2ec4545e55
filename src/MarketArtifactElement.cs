/*
 * Shows one artifact offer inside the buy popup. Init fills the icon, the amount text and a
 * rarity-based title and hides the glow, and Bought later turns the glow on and fades it out.
 */
using UnityEngine.UI;
using UnityEngine;

public class MarketArtifactElement : MonoBehaviour
{
    public Image icon;
    public Text lblAmount;
    public Text lblTitle;
    public GameObject glow;

    private void OnDestroy()
    {
        lblAmount = null;
        lblTitle = null;
        glow = null;
        CleanUpUtils.CleanUp(ref icon);
    }

    public void Init(string artifact, string amount)
    {
        Artifact art = Artifact.GetArtifactBasedOnString(artifact);
        icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact);
        lblAmount.text = amount;
        glow.SetActive(false);

        // The title key comes from the artifact's rarity in lower case, so a rarity value X reads
        // tid_artifact_x; the artifact's own name is never shown.
        lblTitle.text = LocalizationManager.Instance.GetText(string.Concat("tid_artifact_", art.rarity.ToString().ToLower()));
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader cgr = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(cgr.StartFade(1f, 0f, 1f, 0f, null));
    }
}
