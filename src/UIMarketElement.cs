/*
 * Fills one market slot with an artifact, card piece, resource bundle or pilot cards. It uses the
 * entry for the current showroom of the element's shop type, and it shows the price with either a
 * credits button or a resource button. Init stores the data and picks the showroom number, which
 * the type-specific Init methods and SetCost then use to build keys. When the slot is not active,
 * every child image is grayed out except the locked sticker, both buttons are turned off, and a
 * locked message with the minimum base level is shown.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIMarketElement : MonoBehaviour
{
    public Text lblTitle;

    public PayResourcesButton cost;
    public PayCreditsButton costCredits;
    public CardPiece card;
    public UIPilotCard uiPilot;
    public Button but;
    public Button butTodo;
    public GameObject rootResources;
    public GameObject rootArtifact;

    public GameObject rooTitanium;
    public GameObject rootUranium;

    public Text lblTitanium;
    public Text lblUranium;

    public Image imgArtifact;
    public Text lblArtifact;

    public GameObject rootLocked;

    public Text lblLocked;

    public MarketController controller;

    public Image lockedSticker;

    /// <summary>
    /// "c" selects the credits button; "t" or "u" is read as titanium or uranium on the resource
    /// button.
    /// </summary>
    public string costType;
    public int costValue;

    int num;

    public MarketElementData data;


	public void Init(MarketElementData aData,bool active,MarketController aController, int minBaseLevel)
    {
        data = aData;
        controller = aController;
        // The showroom number picks the same variant in every lookup below: "showroom_N" in
        // showRooms and "currency_N" in costs.
        num = MarketShop.GetCurrentShowRoom(data.marketShopType);

        card.gameObject.SetActive(data.elementType == MarketElementType.PIECES);
        uiPilot.gameObject.SetActive(data.elementType == MarketElementType.PILOTS);
        rootResources.gameObject.SetActive(data.elementType == MarketElementType.RESOURCES);
        rootArtifact.gameObject.SetActive(data.elementType == MarketElementType.ARTIFACTS);

        switch (data.elementType)
        {
            case MarketElementType.ARTIFACTS:
                InitArtifact();
                break;
            case MarketElementType.PIECES:
                InitPiece();
                break;
            case MarketElementType.RESOURCES:
                InitResources();
                break;
            case MarketElementType.PILOTS:
                InitPilot();
                break;
        }
        SetCost();
        if(costType == "c"){
            costCredits.gameObject.SetActive(true);
            cost.gameObject.SetActive(false);
            costCredits.SetValues(costValue, true);
        }else{
            // A cost type other than "t" or "u" leaves both amounts at zero on the resource
            // button.
            int titanium = costType == "t" ? costValue : 0;
            int uranium = costType == "u" ? costValue : 0;
            costCredits.gameObject.SetActive(false);
            cost.gameObject.SetActive(true);
            cost.SetValues(titanium,uranium, true);
        }


        foreach (Image i in GetComponentsInChildren<Image>())
        {
            // lockedSticker keeps its normal material, so it stays in full color over the
            // grayed-out item.
            i.material = !active &&  i != lockedSticker? SharedImagesManagerEx.Instance.disabledUI : null;
        }
        but.interactable = active;
        butTodo.interactable = active;
        rootLocked.gameObject.SetActive(!active);
        lblLocked.text = LocalizationManager.Instance.GetText("tid_market_locked", minBaseLevel);
	}

    /// <summary>
    /// Walks the global reward order and keeps the last currency that has a positive price. For
    /// each currency, a showroom key such as "t_2" wins over the plain "t". For example, with num
    /// 2, costs {"t": 100, "c_2": 5} and order [t, c], the type becomes "c" with value 5. If
    /// nothing matches, the values from before are kept.
    /// </summary>
    void SetCost()
    {
        foreach (SimpleJSON.JSONNode n in GameDataManager.Instance.GetGlobal(GLOBAL.REWARD_ORDER).AsArray)
        {
            if (data.costs.ContainsKey(n.Value + "_" + num) && data.costs[n.Value + "_" + num] > 0)
            {
                costType = n.Value;
                costValue = data.costs[n.Value+ "_" + num];
            }
            else if (data.costs.ContainsKey(n.Value) && data.costs[n.Value ] > 0)
            {
                costType = n.Value;
                costValue = data.costs[n.Value ];
            }
        }
    }
    void InitArtifact()
    {
        // The element's showroom entry names a key into the matching market table. InitPiece,
        // InitResources and InitPilot use the same lookup for their own tables.
        string s = data.showRooms["showroom_" + num];
        SimpleJSON.JSONClass o = GameDataManager.Instance.marketArtifacts[s];
        string artifact = o["artifact"].Value;

        imgArtifact.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact);
        lblArtifact.text = o["amount"].Value;

        Artifact art = Artifact.GetArtifactBasedOnString(artifact);
        // The title comes from the artifact's rarity in lower case, for example
        // "tid_artifact_rare".
        lblTitle.text = LocalizationManager.Instance.GetText("tid_artifact_" + art.rarity.ToString().ToLower());
    }

    void InitPiece()
    {
        string s = data.showRooms["showroom_" + num];
        SimpleJSON.JSONClass o = GameDataManager.Instance.marketPieces[s];
        // The piece is built from market data for display on the card only, and is never given to
        // the player here.
        PlayerTitanPart part = PlayerTitanPart.CreateUselessTitanPart(o);

        lblTitle.text = LocalizationManager.Instance.GetText("tid_market_" + part.rarity.ToString().ToLower() + "_piece");

        card.Init(part, null, false, 0.3f, 0);


    }
    void InitResources()
    {
        string s = data.showRooms["showroom_" + num];
        SimpleJSON.JSONClass o = GameDataManager.Instance.marketResources[s];

        int uranium = o["u"].AsInt;
        int titanium = o["t"].AsInt;

        // A resource row shows only when its amount is positive, so a bundle of titanium alone
        // hides the uranium row.
        rooTitanium.gameObject.SetActive(titanium > 0);
        rootUranium.gameObject.SetActive(uranium > 0);

        lblUranium.text = uranium.ToString();
        lblTitanium.text = titanium.ToString();



        lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_buy_resources_element");

    }
    void InitPilot()
    {
        string s = data.showRooms["showroom_" + num];
        SimpleJSON.JSONClass o = GameDataManager.Instance.marketPilotCards[s];

        string pilot = o["pilot"].Value;
        uiPilot.Init(pilot, o["cards"].AsInt, false);
        lblTitle.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
    }

	/// <summary>
	/// Buying goes through the controller's popup, with the whole element data passed on.
	/// </summary>
	public void BuyPressed()
    {
        controller.ShowBuyPopup(data);
	}
	
}
