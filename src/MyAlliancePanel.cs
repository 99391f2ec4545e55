/*
 * Runs the tab bar of the alliance screen. Each tab handler brightens its own button, dims the
 * others and activates only its own sub-panel, passing it the stored player and this panel. Init
 * stores the player and opens a tab chosen by a target string. From its button, the war tab is
 * handed to MegaManagerAlliance's controller instead of being opened here.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyAlliancePanel : MonoBehaviour
{

    public MyAllianceScreen         panelMy;
    public AllianceWarsPanel        panelWars;
    public AllianceFundsPanel       panelFunds;
    public AllianceRankingsPanel    panelRankings;
    public BlockerMessager          blocker;

    public Image warButtonImage;
    public Text  warButtonText;

    public Image fundButtonImage;
    public Text  fundButtonText;

    public Image rankingButtonImage;
    public Text  rankingButtonText;

    public Image myAllianceButtonImage;
    public Text  myAllianceButtonText;

    /// <summary>
    /// Set by Init and passed to the war, member and fund panels.
    /// </summary>
    [HideInInspector]
    public AlliancePlayer player;

    private void OnDestroy()
    {
        panelMy     = null;
        panelWars   = null;
        panelFunds  = null;
        panelRankings = null;
        blocker     = null;
        player      = null;

        myAllianceButtonText = null;
        warButtonText = null;
        fundButtonText = null;
        rankingButtonText = null;

        CleanUpUtils.CleanUp(ref myAllianceButtonImage);
        CleanUpUtils.CleanUp(ref warButtonImage);
        CleanUpUtils.CleanUp(ref fundButtonImage);
        CleanUpUtils.CleanUp(ref rankingButtonImage);
    }

    /// <summary>
    /// An empty target opens the member tab, "wars" opens the war tab and "fund" opens the fund
    /// tab. Any other string only stores the player and switches nothing.
    /// </summary>
    public void Init(AlliancePlayer aPlayer, string target = "")
    {
        player = aPlayer;
        if(target == string.Empty)
        {
            MyAliancePressed();
        }
        else if (target == "wars")
        {
            GoToWar();
        }
        else if (target == "fund")
        {
            FundPressed();
        }
    }

    /// <summary>
    /// Plays no click sound, unlike the button handlers.
    /// </summary>
    public void GoToWar()
    {
        TurnOnOffMyAliance(false);
        TurnOnOffWar(true);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);
        panelWars.gameObject.SetActive(true);
        panelWars.Init(player, this);
        panelMy.gameObject.SetActive(false);
        panelFunds.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(false);
    }

    public void MyAliancePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(true);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);
        panelWars.gameObject.SetActive(false);
        // Must come after the TurnOnOff calls, because TurnOnOffWar, TurnOnOffFund and
        // TurnOnOffRanking each deactivate panelMy; placed earlier, the member panel would end up
        // hidden.
        panelMy.gameObject.SetActive(true);
        panelMy.Init(player, this);
        panelFunds.gameObject.SetActive(false);
        panelRankings.gameObject.SetActive(false);
    }
    /// <summary>
    /// Dims every tab, war included, and leaves the sub-panels as they are. The war view is
    /// requested from MegaManagerAlliance's controller instead.
    /// </summary>
    public void WarPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(false);

        MegaManagerAlliance.Instance.controller.Init("wars");
    }
    public void FundPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(true);
        TurnOnOffRanking(false);
        panelWars           .gameObject.SetActive(false);
        panelMy             .gameObject.SetActive(false);
        panelRankings       .gameObject.SetActive(false);

        panelFunds          .gameObject.SetActive(true);
        panelFunds          .Init(player, this);
    }
    public void RankingPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        TurnOnOffMyAliance(false);
        TurnOnOffWar(false);
        TurnOnOffFund(false);
        TurnOnOffRanking(true);
        panelWars           .gameObject.SetActive(false);
        panelMy             .gameObject.SetActive(false);
        panelFunds          .gameObject.SetActive(false);

        panelRankings       .gameObject.SetActive(true);
        // The rankings panel gets only this panel, not the player.
        panelRankings       .Init(this);
    }

    void TurnOnOffMyAliance(bool isOn)
    {
        // Color.white * 0.5f scales all four channels to (0.5, 0.5, 0.5, 0.5), so an inactive tab
        // is both darker and half transparent.
        myAllianceButtonImage.color = !isOn ? Color.white * 0.5f : Color.white;
        myAllianceButtonText.color  = !isOn ? Color.white * 0.5f : Color.white;
    }
    void TurnOnOffWar(bool isOn)
    {
        warButtonImage.color        = !isOn ? Color.white * 0.5f : Color.white;
        warButtonText.color         = !isOn ? Color.white * 0.5f : Color.white;

        // Every helper except TurnOnOffMyAliance also hides the member panel, whatever isOn is.
        panelMy.gameObject.SetActive(false);
    }
    void TurnOnOffFund(bool isOn)
    {
        fundButtonImage.color       = !isOn ? Color.white * 0.5f : Color.white;
        fundButtonText.color        = !isOn ? Color.white * 0.5f : Color.white;

        panelMy.gameObject.SetActive(false);
    }
    void TurnOnOffRanking(bool isOn)
    {
        rankingButtonImage.color    = !isOn ? Color.white * 0.5f : Color.white;
        rankingButtonText.color     = !isOn ? Color.white * 0.5f : Color.white;

        panelMy.gameObject.SetActive(false);
    }
}
