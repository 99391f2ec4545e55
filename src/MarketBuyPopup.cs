/*
 * Confirmation popup for one market offer. MarketController activates it and calls Init, which
 * picks the price from the offer's cost table and shows the matching payment button and the
 * preview for the offer type. ConfirmPressed checks the player's funds, grants the item, charges,
 * reports analytics and sends the claim command. StartBuyAnimation then plays the stamp and calls
 * BoughtAnimationFinished to reveal the OK and GO buttons. Each method resolves the shop's current
 * showroom again before it looks up the offered item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class MarketBuyPopup : MonoBehaviour
{
    /// <summary>
    /// Owning market screen. It is used to close the market from the GO buttons and to re-apply its
    /// scroll position after a pilot purchase.
    /// </summary>
    private MarketController controller;
    private MarketElementData element;
    public MarketResourcesElement resourcesElement;
    public MarketArtifactElement artifactElement;
    public MarketPieceElement pieceElement;
    public MarketPilotElement pilotElement;
    public GameObject boughtSprite;
    public GameObject boughtPanel;
    public GameObject okButton;
    public GameObject goButton;
    public Text lblCoins;
    public Text lblGOButton;
    public PayResourcesButton btnCost;
    public PayCreditsButton btnCostCredits;
    /// <summary>
    /// Set by SetCost and read by Init and ConfirmPressed. "t", "u" or "c" selects titanium,
    /// uranium or credits; any other value makes every cost zero.
    /// </summary>
    public string costType;
    public int costValue;
    /// <summary>
    /// Seconds the stamp's punch-scale lasts, which is also the wait before the bought panel
    /// appears.
    /// </summary>
    private float duration = 0.9f;

    private void OnDestroy()
    {
        controller = null;
        element = null;
        resourcesElement = null;
        artifactElement = null;
        pieceElement = null;
        pilotElement = null;
        boughtSprite = null;
        boughtPanel = null;
        okButton = null;
        goButton = null;
        lblCoins = null;
        lblGOButton = null;
        btnCost = null;
        btnCostCredits = null;
    }

    public void Init(MarketElementData aElement, MarketController aController)
    {
        this.controller = aController;
        this.element = aElement;
        // The same popup object is reused for every offer, so the result panel from an earlier
        // purchase is hidden here.
        this.boughtPanel.SetActive(false);

        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        this.SetCost(val);

        // Credits get their own button. Otherwise the resource button receives the cost in one of
        // its two slots, or zero in both if costType is neither t nor u.
        if (costType == "c")
        {
            btnCostCredits.gameObject.SetActive(true);
            btnCost.gameObject.SetActive(false);
            btnCostCredits.SetValues(costValue, true);
        }
        else
        {
            int titaniumCost = costType == "t" ? costValue : 0;
            int uraniumCost = costType == "u" ? costValue : 0;
            btnCostCredits.gameObject.SetActive(false);
            btnCost.gameObject.SetActive(true);
            btnCost.SetValues(titaniumCost, uraniumCost, true);
        }

        // All four previews are hidden first so only the one for this offer type stays visible; an
        // element type outside these four shows none.
        resourcesElement.gameObject.SetActive(false);
        artifactElement.gameObject.SetActive(false);
        pieceElement.gameObject.SetActive(false);
        pilotElement.gameObject.SetActive(false);

        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                ShowArtifact();
                break;
            case MarketElementType.PIECES:
                ShowPiece();
                break;
            case MarketElementType.RESOURCES:
                ShowResources();
                break;
            case MarketElementType.PILOTS:
                ShowPilot();
                break;
        }

        this.boughtSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Walks the global reward order. For each currency it takes a positive showroom-specific cost
    /// "&lt;type&gt;_&lt;num&gt;", or else a positive plain "&lt;type&gt;" cost. The loop never
    /// stops at a match, so the last currency in the order with a positive cost wins. Example:
    /// order t,u,c with costs u_2=50 and t=100 at showroom 2 first sets t 100, then u 50, giving u
    /// 50. If nothing matches, costType and costValue keep their earlier values.
    /// </summary>
    public void SetCost(int num)
    {
        foreach (JSONNode rewardOrder in GameDataManager.Instance.GetGlobal(GLOBAL.REWARD_ORDER).AsArray)
        {
            if (element.costs.ContainsKey(string.Concat(rewardOrder.Value, "_", num)) && element.costs[string.Concat(rewardOrder.Value, "_", num)] > 0)
            {
                costType = rewardOrder.Value;
                costValue = element.costs[string.Concat(rewardOrder.Value, "_", num)];
            }
            else if (element.costs.ContainsKey(rewardOrder.Value) && element.costs[rewardOrder.Value] > 0)
            {
                costType = rewardOrder.Value;
                costValue = element.costs[rewardOrder.Value];
            }
        }
    }

    /// <summary>
    /// Maps the showroom entry name into the artifact market table and hands its artifact id and
    /// amount text to the preview.
    /// </summary>
    public void ShowArtifact()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string artInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketArtifacts[artInfo];
        string art = obj["artifact"].Value;

        artifactElement.gameObject.SetActive(true);
        artifactElement.Init(art, obj["amount"].Value);
    }

    public void ShowPiece()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pieceInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketPieces[pieceInfo];

        pieceElement.gameObject.SetActive(true);
        pieceElement.Init(obj);
    }

    public void ShowResources()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string resInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketResources[resInfo];

        // Key "u" is read into titanium and key "t" into uranium. Init takes them in the opposite
        // order, so the "t" value reaches Init's t parameter and the "u" value its u parameter.
        int titanium = obj["u"].AsInt;
        int uranium = obj["t"].AsInt;

        resourcesElement.gameObject.SetActive(true);
        resourcesElement.Init(uranium, titanium);
    }

    /// <summary>
    /// Looks up the pilot card table the same way and passes the pilot id and card count to the
    /// preview.
    /// </summary>
    public void ShowPilot()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pilotInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketPilotCards[pilotInfo];
        string pilot = obj["pilot"].Value;

        pilotElement.gameObject.SetActive(true);
        pilotElement.Init(pilot, obj["cards"].AsInt);
    }

    /// <summary>
    /// Only hides the popup; the market screen behind it stays open.
    /// </summary>
    public void ClosePressed()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Buys the offer at the price SetCost chose. On missing funds it shows a popup and returns
    /// before anything is granted or charged. Because the showroom is resolved again here and in
    /// each Give method, the granted item follows the showroom current at confirm time.
    /// </summary>
    public void ConfirmPressed()
    {
        int showRoom = MarketShop.GetCurrentShowRoom(element.marketShopType);

        int pieceId = -1;
        string param = string.Empty;

        int titaniumCost = costType == "t" ? costValue : 0;
        int uraniumCost = costType == "u" ? costValue : 0;
        int creditsCost = costType == "c" ? costValue : 0;

        int outMissingTitanium;
        int outMissingUranium;
        int outMissingCredits;

        // ResourcesAvailable reports each shortfall through the out parameters used by the popups
        // below.
        if (!PlayerManager.Instance.player.ResourcesAvailable(titaniumCost, uraniumCost, creditsCost, out outMissingTitanium, out outMissingUranium, out outMissingCredits))
        {
            // A titanium or uranium shortfall opens the no-resources popup and hands it
            // ConfirmPressed as its action. A credit shortfall only opens the no-credits popup.
            if (creditsCost == 0)
            {
                PopupManager.Instance.ShowPopupNoResources(outMissingTitanium, outMissingUranium, new Action(ConfirmPressed), null);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            }
            else
            {
                PopupManager.Instance.ShowPopupNoCredits(outMissingCredits, null);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            }

            return;
        }

        // Grants the item and returns the tag used for analytics and the charge reason; pieceId
        // stays -1 unless a piece is given.
        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                param = GiveArtifact();
                break;
            case MarketElementType.PIECES:
                param = GivePiece(out pieceId);
                break;
            case MarketElementType.RESOURCES:
                param = GiveResources();
                break;
            case MarketElementType.PILOTS:
                param = GivePilot();
                break;
        }

        // Analytics
        AnalyticsManager.Instance.MarketClaim(param);

        // Charges after granting, with the reason "market_" plus the same tag.
        PlayerManager.Instance.player.RemoveResources(titaniumCost, uraniumCost, creditsCost, "market_" + param, "market", false);
        MegaManager.Instance.UpdateTopBarInfo();

        // Commands
        CommandManager.Instance.SendMarketClaim(int.Parse(element.packId), pieceId);

        // The coroutine runs on this popup, so deactivating the popup stops the animation.
        StartCoroutine(StartBuyAnimation());
    }

    /// <summary>
    /// Hides both payment buttons, punches the stamp for duration seconds, then shows the result
    /// panel. After fadeTime it fades the stamp out. Pieces and pilots wait 0.2 s and pass 1/0.2 =
    /// 5 as the fader's third argument; artifacts and resources wait 1 s and pass 1.
    /// </summary>
    private IEnumerator StartBuyAnimation()
    {
        this.btnCost.gameObject.SetActive(false);
        this.btnCostCredits.gameObject.SetActive(false);
        this.boughtSprite.SetActive(true);
        this.boughtSprite.GetComponent<CanvasGroup>().alpha = 1f;
        iTween.PunchScale(this.boughtSprite, Vector3.one * 2f, this.duration);
        yield return new WaitForSeconds(this.duration);

        this.BoughtAnimationFinished();

        float fadeTime = 1f;
        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                break;
            case MarketElementType.PIECES:
                fadeTime = 0.2f;
                break;
            case MarketElementType.RESOURCES:
                break;
            case MarketElementType.PILOTS:
                fadeTime = 0.2f;
                break;
        }
        
        yield return new WaitForSeconds(fadeTime);

        StartCoroutine(this.boughtSprite.GetComponent<CanvasGroupFader>().StartFade(0f, 1f, 1f / fadeTime, 0, null));
    }
    /// <summary>
    /// Shows the result panel. Resources get only the OK button, and the other types also get GO,
    /// labelled for the hangar or the academy. Each preview's Bought flashes its glow. Pilots also
    /// make the controller re-apply its tab scroll through TogglePressed.
    /// </summary>
    private void BoughtAnimationFinished()
    {
        boughtPanel.gameObject.SetActive(true);

        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_hangar");
                artifactElement.Bought();
                break;
            case MarketElementType.PIECES:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_hangar");
                pieceElement.Bought();
                break;
            case MarketElementType.RESOURCES:
                goButton.gameObject.SetActive(false);
                okButton.gameObject.SetActive(true);
                resourcesElement.Bought();
                break;
            case MarketElementType.PILOTS:
                goButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(true);
                lblGOButton.text = LocalizationManager.Instance.GetText("tid_market_go_to_academy");
                this.controller.TogglePressed();
                pilotElement.Bought();
                break;
        }
    }

    /// <summary>
    /// Adds the showroom's artifact amount to the player and saves, then returns the artifact id as
    /// the tag.
    /// </summary>
    private string GiveArtifact()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string artInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketArtifacts[artInfo];
        string art = obj["artifact"].Value;

        Artifact artifact = Artifact.GetArtifactBasedOnString(art);
        PlayerManager.Instance.player.AddArtifact(artifact, obj["amount"].AsInt);
        PlayerManager.Instance.player.SaveData(); //guardar el jugador cuando se gana un item

        return art;
    }

    /// <summary>
    /// Builds a new PlayerTitanPart from the showroom JSON, adds it and saves. Its uid, which must
    /// be an integer string, becomes pieceId for the claim command. AddTitanPart fills
    /// isDuplicated, but nothing here reads it.
    /// </summary>
    private string GivePiece(out int pieceId)
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pieceInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketPieces[pieceInfo];

        PlayerTitanPart pp = new PlayerTitanPart(obj);
        bool isDuplicated = false;
        PlayerManager.Instance.player.AddTitanPart(pp, ref isDuplicated);
        PlayerManager.Instance.player.SaveData();

        pieceId = int.Parse(pp.uid);

        // The tag joins class, part type, category, rarity and modification in lower case with
        // underscores.
        return string.Format("{0}_{1}_{2}_{3}_{4}",
            pp.titanPart.titanClass.ToString().ToLower(),
            pp.titanPart.partType.ToString().ToLower(),
            pp.titanPart.titanCategory.ToString().ToLower(),
            pp.rarity.ToString().ToLower(),
            pp.titanPart.partModification.ToString().ToLower());
    }

    /// <summary>
    /// Grants the showroom's resources, refreshes the top bar and saves. The tag is t_&lt;value
    /// under "t"&gt;_u_&lt;value under "u"&gt;, so t=200 and u=50 give t_200_u_50. AddResources
    /// receives the "t" value first and the "u" value second.
    /// </summary>
    private string GiveResources()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string resInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketResources[resInfo];

        int titanium = obj["u"].AsInt;
        int uranium = obj["t"].AsInt;

        string result = string.Format("t_{0}_u_{1}", uranium.ToString(), titanium.ToString());

        PlayerManager.Instance.player.AddResources(uranium, titanium, 0, false, "market", "market", false);
        MegaManager.Instance.UpdateTopBar();
        PlayerManager.Instance.player.SaveData(); ///guardar el jugador cuando se gana un item

        return result;
    }

    /// <summary>
    /// Adds the showroom's card count for that pilot and saves, then returns the pilot id as the
    /// tag.
    /// </summary>
    private string GivePilot()
    {
        int val = MarketShop.GetCurrentShowRoom(element.marketShopType);
        string pilotInfo = element.showRooms["showroom_" + val];
        JSONClass obj = GameDataManager.Instance.marketPilotCards[pilotInfo];
        string pilot = obj["pilot"].Value;

        PlayerManager.Instance.player.AddCards(pilot, obj["cards"].AsInt);
        PlayerManager.Instance.player.SaveData(); ///guardar el jugador cuando se gana un item

        return pilot;
    }

    /// <summary>
    /// Resources have no destination, and BoughtAnimationFinished keeps their GO button hidden.
    /// </summary>
    public void GOPressed()
    {
        switch (element.elementType)
        {
            case MarketElementType.ARTIFACTS:
                GoToFuser();
                break;
            case MarketElementType.PIECES:
                GoToAssembler();
                break;
            case MarketElementType.RESOURCES:
                break;
            case MarketElementType.PILOTS:
                GoToAcademy();
                break;
        }
    }

    /// <summary>
    /// This popup must be hidden first: controller.ClosePressed closes only the popup while it is
    /// active, so this order makes it close the market screen before the hangar opens.
    /// GoToAssembler does the same.
    /// </summary>
    private void GoToFuser()
    {
        ClosePressed();
        controller.ClosePressed();
        MainMenuController.Instance.OpenHangar();
    }

    private void GoToAssembler()
    {
        ClosePressed();
        controller.ClosePressed();
        MainMenuController.Instance.OpenHangar();
    }

    /// <summary>
    /// Same close order as GoToFuser, but it opens the academy.
    /// </summary>
    private void GoToAcademy()
    {
        ClosePressed();
        controller.ClosePressed();
        MainMenuController.Instance.OpenAcademy();
    }
}
