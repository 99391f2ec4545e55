/*
 * Lets alliance members donate titanium and uranium and trigger an alliance level-up. Init
 * requests the alliance state and hides the panel. GotAlliance stores the reply, shares it with
 * the alliance controller, fills labels and sliders and decides whether level-up is allowed.
 * Donating checks the connection, sends the donation, deducts it locally, then polls the alliance
 * state until the server shows the new totals and reloads the panel. The current* fields hold the
 * totals from the last SetValues and are the baseline the polling compares against.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceFundsPanel : MonoBehaviour {

    public GameObject allObj;

    public Button btnDonate;
    public Button btnLevelUp;


    public Text lblLevel;

    public Slider titaniumSliderStatic;
    public Slider uraniumSliderStatic;
    public Slider blackcoinsSliderStatic;
    public Slider powerSliderStatic;

    public Slider titaniumSlider;
    public Slider uraniumSlider;
    public Slider blackcoinsSlider;
    public Text lblTitaniumDonate;
    public Text lblUraniumDonate;
    public Text lblBlackcoinsDonate;
    public Text lblTitaniumCurrent;
    public Text lblUraniumCurrent;
    public Text lblBlackcoinsCurrent;
    public Text lblPowerCurrent;
    public Text lblTitaniumRequirment;
    public Text lblUraniumRequirment;
    public Text lblBlackcoinsRequirment;
    public Text lblPowerRequirment;
    private JSONClass allianceInfo;
    private MyAlliancePanel controller;
    private AlliancePlayer player;

    public void Init(AlliancePlayer aPlayer, MyAlliancePanel aController)
    {
        controller = aController;
        player = aPlayer;

        GetAllianceInfo(player.alliance);

        // Hidden until GotAlliance arrives and fills the values.
        allObj.SetActive(false);
    }

    private void SetValues ()
    {
        lblLevel.text = allianceInfo["alliance"].AsObject["level"].Value;

        lblTitaniumDonate.text = "0";
        lblUraniumDonate.text = "0";
        lblBlackcoinsDonate.text = "0";

        // Donation sliders reset to zero on every refresh, so a finished donation does not stay
        // selected.
        titaniumSlider.value = 0;
        uraniumSlider.value = 0;
        blackcoinsSlider.value = 0;

        currentT = allianceInfo["alliance"].AsObject["resources"].AsObject["t"].AsInt;
        currentU = allianceInfo["alliance"].AsObject["resources"].AsObject["u"].AsInt;
        currentB = allianceInfo["alliance"].AsObject["resources"].AsObject["b"].AsInt;
        currentPower = allianceInfo["alliance"].AsObject["power"].AsInt;

        lblTitaniumCurrent.text = currentT.ToString();
        lblUraniumCurrent.text = currentU.ToString();
        lblBlackcoinsCurrent.text = currentB.ToString();
        lblPowerCurrent.text = currentPower.ToString();

        // Requirements are for the next level, indexed by the current level plus one.
        AllianceLevelUpRequirments nextLevelReqs = GameDataManager.Instance.allianceData.levelUpRequirments[(int)allianceInfo["alliance"].AsObject["level"].AsInt + 1];

        lblTitaniumRequirment.text = nextLevelReqs.t.ToString();
        lblUraniumRequirment.text = nextLevelReqs.u.ToString();
        lblPowerRequirment.text = nextLevelReqs.power.ToString();

        titaniumSliderStatic.maxValue = 1.12f;
        // Each bar is offset by 0.12 and its maximum raised by the same amount, so an empty pool
        // still shows a sliver and a met requirement fills the bar. For example, 500 of 1000 gives
        // 0.62 of 1.12.
        titaniumSliderStatic.value = ((float)currentT / (float)nextLevelReqs.t) + 0.12f;

        uraniumSliderStatic.maxValue = 1.12f;
        uraniumSliderStatic.value = ((float)currentU / (float)nextLevelReqs.u) + 0.12f;

        powerSliderStatic.maxValue = 1.12f;
        powerSliderStatic.value = ((float)currentPower / (float)nextLevelReqs.power) + 0.12f;

        int t = PlayerManager.Instance.player.GetTitanium();
        int u = PlayerManager.Instance.player.GetUranium();

        // The most a player can give is the smaller of what they own and what is still missing.
        // Owning 300 with 800 of 1000 gathered allows 200.
        titaniumSlider.maxValue = (t <= (nextLevelReqs.t - currentT)) ? t : (nextLevelReqs.t - currentT);
        uraniumSlider.maxValue = (u <= (nextLevelReqs.u - currentU)) ? u : (nextLevelReqs.u - currentU);

        // If the requirement is already met, the remaining need is zero or negative, so the slider
        // is disabled and its maximum clamped to zero below.
        if (titaniumSlider.maxValue <= 0)
        {
            titaniumSlider.interactable = false;
        }
        else
        {
            titaniumSlider.interactable = true;
        }

        if (uraniumSlider.maxValue <= 0)
        {
            uraniumSlider.interactable = false;
        }
        else
        {
            uraniumSlider.interactable = true;
        }

        if (titaniumSlider.maxValue <= 0)
        {
            titaniumSlider.maxValue = 0;
        }

        if (uraniumSlider.maxValue <= 0)
        {
            uraniumSlider.maxValue = 0;
        }
    }

    private void CheckPermissions()
    {
        AllianceLevelUpRequirments nextLevelReqs = GameDataManager.Instance.allianceData.levelUpRequirments[(int)allianceInfo["alliance"].AsObject["level"].AsInt + 1];

        // Level-up is enabled only when titanium, uranium and power all reach the next level's
        // requirements.
        if (currentT < nextLevelReqs.t)
        {
            btnLevelUp.interactable = false;
        }
        else if (currentU < nextLevelReqs.u)
        {
            btnLevelUp.interactable = false;
        }
        else if (currentPower < nextLevelReqs.power)
        {
            btnLevelUp.interactable = false;
        }
        else
        {
            btnLevelUp.interactable = true;
        }
    }

    void Update()
    {
        // Labels and the donate button are refreshed every frame to follow slider drags. Donating
        // needs at least one positive rounded amount.
        lblTitaniumDonate.text = titaniumSlider.value.ToString("F0");
        lblUraniumDonate.text = uraniumSlider.value.ToString("F0");
        lblBlackcoinsDonate.text = blackcoinsSlider.value.ToString("F0");

        int valueT = Mathf.RoundToInt(titaniumSlider.value);
        int valueU = Mathf.RoundToInt(uraniumSlider.value);
        int valueB = Mathf.RoundToInt(blackcoinsSlider.value);
        if (valueT <= 0 && valueU <= 0 && valueB <=0)
        {
            btnDonate.interactable = false;
        }
        else
        {
            btnDonate.interactable = true;
        }
    }

    private void GetAllianceInfo(int alliance)
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");

        ObmelorDictionary<string, string> post = Utils.CreateCommonDictionary("-1");
        post.Add("alliance", alliance.ToString());

        // The reply goes to GotAlliance or DidntGetAlliance, and the blocker stays up until one of
        // them runs.
        PVPCommunicationManager.Instance.StartCallService("alliance/state", "GET", post,
          GotAlliance, DidntGetAlliance);
    }

    public void GotAlliance(JSONClass json)
    {
        Debug.Log(json);

        controller.blocker.ShowMsg(json.ToString());

        allianceInfo = json["data"].AsObject;
        MegaManagerAlliance.Instance.controller.allianceInfoShared = allianceInfo;

        allObj.SetActive(true);

        SetValues();

        CheckPermissions();
    }

    public void DidntGetAlliance(string msg)
    {
        Debug.Log(msg);

        controller.blocker.ShowMsg(msg);

        // On failure the whole alliance screen flow restarts with the "fund" target.
        MegaManagerAlliance.Instance.controller.Init("fund");
    }

    public void DonatePressed()
    {
        int valueT = Mathf.RoundToInt(titaniumSlider.value);
        int valueU = Mathf.RoundToInt(uraniumSlider.value);
        int valueB = Mathf.RoundToInt(blackcoinsSlider.value);

        if (valueT <= 0 && valueU <= 0 && valueB<=0)
        {
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }

        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");

        // The donation itself is only sent from HasConnection, after the connection check
        // succeeds.
        StartCoroutine(Utils.CheckConnection(HasConnection, DoesntHaveConnection));
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    }

    private void HasConnection()
    {
        controller.blocker.ShowMsg(string.Empty);
     
        int valueT = Mathf.RoundToInt(titaniumSlider.value);
        int valueU = Mathf.RoundToInt(uraniumSlider.value);

        // Only titanium and uranium are sent. The amounts are remembered so the polling loop can
        // tell when the server totals include them.
        sentT = valueT;
        sentU = valueU;
        CommandManager.Instance.DonateAlliance(valueT, valueU);
        // Resources are removed locally right after the command is sent, without waiting for a
        // server reply.
        PlayerManager.Instance.player.RemoveResources(valueT, valueU, 0, "alliance_donate", "alliance");
        MegaManager.Instance.UpdateTopBarInfo();
        PlayerManager.Instance.player.SaveData();

        StartCoroutine(LoopForCheckResources());
    }

    private void DoesntHaveConnection()
    {
        controller.blocker.ShowMsg(string.Empty);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_error_not_internet_title"), LocalizationManager.Instance.GetText("tid_error_not_internet_desc"));
    }

    private int currentT = 0;
    private int currentU = 0;
    private int currentB = 0;
    private int currentPower = 0;

    private int sentT = 0;
    private int sentU = 0;

    private IEnumerator LoopForCheckResources()
    {
        Debug.Log("<color=cyan>AllianceFundsPanel::LoopForCheckResources</color>");

        // These locals shadow the fields. The locals track the server's latest totals, while
        // this.currentT and this.currentU stay at the pre-donation baseline.
        int currentT = allianceInfo["alliance"].AsObject["resources"].AsObject["t"].AsInt;
        int currentU = allianceInfo["alliance"].AsObject["resources"].AsObject["u"].AsInt;

        // Polls while either total is below baseline plus the amount sent, and stops once both
        // reach it. A baseline of 800 plus 200 titanium sent polls until the server reports at
        // least 1000 titanium.
        while (this.currentT + sentT > currentT || this.currentU + sentU > currentU)
        {
            string url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + "/alliance/state";

            WWW www = null;
            string getString = string.Empty;

            ObmelorDictionary<string, string> dic = Utils.CreateCommonDictionary("-1");
            dic.Add("alliance", player.alliance.ToString());

            foreach (KeyValuePair<string, string> kp in dic)
            {
                getString += kp.Key + "=" + kp.Value + "&";
            }
            getString = getString.Replace(" ", "%20");
            if (dic.Count > 0)
            {
                // Drops the trailing "&" and prefixes "?" to form the query string. Spaces were
                // already encoded as %20.
                getString = "?" + getString.Remove(getString.Length - 1);
            }

            url = "https://" + ConnectionManager.Instance.GetUrl(ConnectionManager.SERVICE.GAME) + "/alliance/state" + getString;

            www = new WWW(url);

            yield return www;

            JSONNode parsedResponse = JSON.Parse(www.text);
            JSONClass objResponse = parsedResponse != null ? parsedResponse.AsObject : null;
            // A reply without status success leaves the totals unchanged, so the loop sends
            // another request.
            if (objResponse != null)
            {
                if (objResponse["status"].Value == "success")
                {
                    allianceInfo = objResponse["data"].AsObject;
                    MegaManagerAlliance.Instance.controller.allianceInfoShared = allianceInfo;

                    currentT = allianceInfo["alliance"].AsObject["resources"].AsObject["t"].AsInt;
                    currentU = allianceInfo["alliance"].AsObject["resources"].AsObject["u"].AsInt;
                }
            }
        }
        // After the loop the panel is hidden and refilled from a fresh state request.
        GetAllianceInfo(player.alliance);
        allObj.SetActive(false);
    }

    public void LevelUpPressed()
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");

        ObmelorDictionary<string, string> post = Utils.CreateCommonDictionary("-1");

        // Level-up is a PUT sent through MegaManagerAlliance. Success reloads the alliance state;
        // failure shows an alert and restarts the flow with the "fund" target.
        MegaManagerAlliance.Instance.StartCallService("alliance/levelup", "PUT", post,
          LeveledUpAlliance, DidntLevelUpAlliance);
    }

    public void LeveledUpAlliance(JSONClass json)
    {
        Debug.Log(json);

        controller.blocker.ShowMsg(json.ToString());

        GetAllianceInfo(player.alliance);
        
        allObj.SetActive(false);
    }

    public void DidntLevelUpAlliance(string msg)
    {
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_cannot_levelup"), LocalizationManager.Instance.GetText("tid_cannot_levelup_desc"));
        MegaManagerAlliance.Instance.controller.Init("fund");
    }
}
