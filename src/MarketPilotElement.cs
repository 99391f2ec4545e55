/*
 * Preview of a pilot-card offer. Init shows the card with its amount and a title looked up as
 * tid_pilot_<pilot>_name, and Bought turns the glow on and fades it out.
 */
using UnityEngine.UI;
using UnityEngine;

public class MarketPilotElement : MonoBehaviour
{
    public UIPilotCard pilotCard;
    public Text lblTitle;
    public GameObject glow;

    /// <summary>
    /// Pilot id from the last Init, also used to build the title key.
    /// </summary>
    public string pilot;

    private void OnDestroy()
    {
        glow = null;
        lblTitle = null;
        pilotCard = null;
    }

    public void Init(string aPilot, int amount)
    {
        pilot = aPilot;
        glow.SetActive(false);
        pilotCard.Init(aPilot, amount, false);
        lblTitle.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader cgr = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(cgr.StartFade(1f, 0f, 1f, 0f, null));
    }
}
