/*
 * Runs the find and create panels of the alliance screen as two tabs. Init hides the blocker and
 * opens the create tab when it is given data, and the find tab otherwise. Each tab handler plays a
 * click, dims the other tab's button image and text, shows its own panel, hides the other panel,
 * and passes this screen to the panel's Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceCreateFindScreen : MonoBehaviour
{
    public Button findButton;
    public Button createButton;
    public Image findButtonImage;
    public Text findButtonText;
    public Image createButtonImage;
    public Text createButtonText;

    public AllianceCreatePanel createPanel;
    public AllianceFindPanel findPanel;
    public BlockerMessager blocker;
    /// <summary>
    /// Set by Init; a non-null value makes Init open the create tab instead of the find tab.
    /// </summary>
    [HideInInspector]
    public AllianceCreateData currentAcd;

    void OnDestroy()
    {
        currentAcd = null;
        createButtonText = null;
        findButtonText = null;
        createPanel = null;
        findPanel = null;
        blocker = null;
        CleanUpUtils.CleanUp(ref findButton);
        CleanUpUtils.CleanUp(ref createButton);
        CleanUpUtils.CleanUp(ref findButtonImage);
        CleanUpUtils.CleanUp(ref createButtonImage);
    }
    public void Init(AllianceCreateData acd = null)
    {
        this.blocker.gameObject.SetActive(false);
        this.currentAcd = acd;
        if (this.currentAcd != null)
        {
            // Opening a tab from Init goes through the same handlers, so it also plays the click
            // sound.
            this.CreatePressed();
        }
        else 
        {
            this.FindPressed();
        }
    }
    private void TurnOnOffCreate(bool isOn)
    {
        // Color.white * 0.5f scales alpha as well, so an inactive tab gets (0.5, 0.5, 0.5, 0.5),
        // which is half-bright and half-transparent.
        this.createButtonImage.color = !isOn ? Color.white * 0.5f : Color.white;
        this.createButtonText.color = !isOn ? Color.white * 0.5f : Color.white;
    }
    private void TurnOnOffFind(bool isOn)
    {
        this.findButtonImage.color = !isOn ? Color.white * 0.5f : Color.white;
        this.findButtonText.color = !isOn ? Color.white * 0.5f : Color.white;
    }
    public void FindPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        this.TurnOnOffCreate(false);
        this.TurnOnOffFind(true);
        this.createPanel.gameObject.SetActive(false);
        this.findPanel.gameObject.SetActive(true);
        this.findPanel.Init(this);
    }
    public void CreatePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        this.TurnOnOffCreate(true);
        this.TurnOnOffFind(false);
        this.findPanel.gameObject.SetActive(false);
        this.createPanel.gameObject.SetActive(true);
        this.createPanel.Init(this);
    }
}
