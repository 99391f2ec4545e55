/*
 * Shows titanium and uranium amounts. When asked, it colours each amount red if the player holds
 * less than that amount and green otherwise, and it can also show the amounts against storage
 * capacity.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesElement : MonoBehaviour
{
    public Text lblTitanium;

    public Text lblUranium;

    public Color initialTColor;

    public Color initialUColor;

    public Slider uraniumSlider;

    public Slider titaniumSlider;

    public Text lblTitaniumPercentaghfy;

    public Text lblUraniumPercentaghfy;

    /// <summary>
    /// Keeps the colours the labels start with before SetValues recolours them.
    /// </summary>
    private void Start()
    {
        initialTColor = lblTitanium.color;
        initialUColor = lblUranium.color;
    }

    public void SetValues(int titanium, int uranium, bool checkAvailable)
    {
        lblTitanium.text = Tools.GetFormatedNumberString(titanium);
        lblUranium.text = Tools.GetFormatedNumberString(uranium);
        if (checkAvailable)
        {
            int num = PlayerManager.Instance.player.GetTitanium();
            int num2 = PlayerManager.Instance.player.GetUranium();
            lblTitanium.color = ((num < titanium) ? Color.red : Color.green);
            lblUranium.color = ((num2 < uranium) ? Color.red : Color.green);
        }
        // Sliders are optional; when present, the amount is shown as a share of the player's
        // maximum storage, so 2500 of 10000 reads "25%".
        if (uraniumSlider != null)
        {
            uraniumSlider.maxValue = PlayerManager.Instance.player.GetMaximumUraniumStorage();
            uraniumSlider.value = uranium;
            lblUraniumPercentaghfy.text = ((float)uranium / uraniumSlider.maxValue * 100f).ToString("F0") + "%";
        }
        if (titaniumSlider != null)
        {
            titaniumSlider.maxValue = PlayerManager.Instance.player.GetMaximumTitaniumStorage();
            titaniumSlider.value = titanium;
            lblTitaniumPercentaghfy.text = ((float)titanium / titaniumSlider.maxValue * 100f).ToString("F0") + "%";
        }
    }
}
