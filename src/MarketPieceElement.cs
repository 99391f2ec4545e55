/*
 * Preview of a titan-part offer. Init builds a display-only part from the offer JSON and shows it
 * in a tooltip, and Bought plays the explosion and flashes a glow tinted for that part.
 */
using UnityEngine.UI;
using UnityEngine;

public class MarketPieceElement : MonoBehaviour 
{
    public PopupPieceTooltip tooltip;
    public GameObject glow;

    private PlayerTitanPart ptp;

    public ParticleSystem explosion;

    public Vector3 initTooltipScale;

    private void OnDestroy()
    {
        tooltip = null;
        glow = null;
        ptp = null;
        explosion = null;
    }

    void Start()
    {
        // Keeps the tooltip's scale from when the element starts.
        initTooltipScale = tooltip.transform.localScale;
    }
    public void Init(SimpleJSON.JSONClass objPiece)
    {
        // This part is only for display. MarketBuyPopup.GivePiece creates the part the player
        // receives separately from the same JSON.
        ptp = PlayerTitanPart.CreateUselessTitanPart(objPiece);

        glow.SetActive(false);
        tooltip.gameObject.SetActive(true);
        tooltip.Init(ptp, string.Empty, false, null, false);
    }

    public void Bought()
    {
        explosion.Play();
        glow.SetActive(true);
        // The glow tint depends on the part kept from Init, so Bought must follow Init.
        glow.GetComponent<GlowSprite>().SetColor(TitanPart.GetColorForThisPiece(ptp));
        CanvasGroupFader cgr = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(cgr.StartFade(1f, 0f, 1f, 0f, null));
    }
}
