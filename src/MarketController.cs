/*
 * Market screen. Init hides the buy popup, sets the top bar title, rebuilds the offer list and
 * scrolls it to the selected toggle. UpdateShop fills tableRoot with one sorted row per offer and
 * leaves current pointing at the shop whose countdown Update redraws every 30 seconds. Rows open
 * offers through ShowBuyPopup, and ClosePressed closes that popup before it closes the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MarketController : MonoBehaviour
{
    /// <summary>
    /// Seconds between refreshes of the countdown label and the progress bar.
    /// </summary>
    private const float TimerUpdateDelay = 30f;

    public Toggle market1;
    public Toggle market2;
    public Toggle market3;

    private MarketShopType currentShop;

    public Transform tableRoot;
    public GameObject marketElementPrefab;
    
    /// <summary>
    /// Shop built last by UpdateShop. Update reads its time length, so Init must run before the
    /// countdown is drawn.
    /// </summary>
    private MarketShop current;

    public Text lblTimer;

    public MarketBuyPopup marketBuyPopup;

    public ScrollRect scrollRect;

    public Slider progressBarTime;

    public Button btnConvert;

    /// <summary>
    /// Compared against Time.time. Because it starts at 0, the first refresh waits until Time.time
    /// reaches 30.
    /// </summary>
    private float _lastTimerUpdate;

    /// <summary>
    /// Offer count per shop, written by UpdateShop and used by TogglePressed to turn a toggle into
    /// a scroll position.
    /// </summary>
    public int[] nElements;

    private void OnDestroy()
    {
        market1 = null;
        market2 = null;
        market3 = null;
        tableRoot = null;
        marketElementPrefab = null;
        current = null;
        lblTimer = null;
        marketBuyPopup = null;
        scrollRect = null;
        progressBarTime = null;
        btnConvert = null;
    }

    // Use this for initialization
    public void Init()
    {
        this.marketBuyPopup.gameObject.SetActive(false);
        btnConvert.gameObject.SetActive(false);
        MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_market"));

        UpdateShop();
        TogglePressed();
    }

    /// <summary>
    /// The halving in min, max and x cancels out. The second toggle scrolls to nElements[1] over
    /// the total, and the third to nElements[0]+nElements[1] over the total. With counts 4, 6 and 2
    /// that gives 6/12 = 0.5 and 10/12 ≈ 0.83. If no toggle is on, the scroll is left unchanged.
    /// </summary>
    public void TogglePressed()
    {
        if (market1.isOn)
        {
            scrollRect.horizontalNormalizedPosition = 0.0f;
        }
        else if (market2.isOn)
        {
            float min = 0.0f;
            float max = 0.0f + ((float)(nElements[0] + nElements[1] + nElements[2]) / 2.0f);
            float x = 0.0f + ((float)nElements[1] / 2.0f);
            scrollRect.horizontalNormalizedPosition = Mathf.InverseLerp(min, max, x);
        }
        else if (market3.isOn)
        {
            float min = 0.0f;
            float max = 0.0f + ((float)(nElements[0] + nElements[1] + nElements[2]) / 2.0f);
            float x = 0.0f + ((float)(nElements[0] + nElements[1]) / 2.0f);
            scrollRect.horizontalNormalizedPosition = Mathf.InverseLerp(min, max, x);
        }
    }

    private int CompareMarketElementOrder(MarketElementData a, MarketElementData b)
    {
        return (a.order.CompareTo(b.order));
    }

    private void UpdateShop()
    {
        foreach (Transform child in tableRoot)
        {
            // Destroy takes effect at the end of the frame, so the old rows still exist while the
            // new ones are added.
            Destroy(child.gameObject);
        }

        this.nElements = new int[1];

        // Only index 0 is visited, so only the first MarketShopType is built.
        for (int i = 0; i <= 0; ++i)
        {
            currentShop = (MarketShopType)i;

            current = GameDataManager.Instance.marketData[currentShop];
            List<MarketElementData> values = new List<MarketElementData>();
            foreach (MarketElementData item in current.data.Values)
            {
                values.Add(item);
            }
            values.Sort(CompareMarketElementOrder);

            nElements[i] = values.Count;

            // One flag for the whole shop: true once the main base level reaches the shop's
            // mainBase requirement. It is passed to every row together with mainBase.
            bool isNew = current.mainBase <= PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.MAIN_BASE).currentLevel;
            foreach (MarketElementData element in values)
            {
                GameObject go = ObjectsInstantiator.LoadObject(marketElementPrefab);
                // SetParent keeps the world transform by default, so scale, position and rotation
                // are reset to local defaults under the layout root.
                go.transform.SetParent(tableRoot);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.GetComponent<UIMarketElement>().Init(element, isNew, this, current.mainBase);
            }
        }
    }

    /// <summary>
    /// Back works in layers: an open buy popup is closed alone, and otherwise the market itself
    /// closes.
    /// </summary>
    public void ClosePressed()
    {
        if (marketBuyPopup.gameObject.activeSelf)
        {
            marketBuyPopup.ClosePressed();
            return;
        }

        MainMenuController.Instance.CloseMarket();
    }

    private void Update()
    {
        // time
        float t = Time.time;
        if (t - _lastTimerUpdate >= TimerUpdateDelay)
        {
            _lastTimerUpdate = t;

            int curTime = Utils.GetTimestamp();
            int showRoom = MarketShop.GetCurrentShowRoom(currentShop);
            // A period lasts current.time days. Example: time 2 and timestamp 1,000,000 give a
            // period of 172,800 s and index 5 (integer division has already floored). The period
            // then ends at 1,036,800, so the label shows 36,800 s left. The bar never drops below
            // 0.12.
            int periodIndex = Mathf.FloorToInt(Utils.GetTimestamp() / (86400 * current.time));
            int periodStart = periodIndex * 86400 * current.time;
            int periodEnd = (periodIndex + 1) * 86400 * current.time;
            this.lblTimer.text = Utils.SecondsToTimer(periodEnd - curTime);
            this.progressBarTime.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(periodStart, periodEnd - periodStart, null));
        }
    }

    public void ShowBuyPopup(MarketElementData element)
    {
        this.marketBuyPopup.gameObject.SetActive(true);
        this.marketBuyPopup.Init(element, this);
    }
    
    /// <summary>
    /// ClosePressed closes the buy popup if one is open and otherwise the market; the goals popup
    /// then opens.
    /// </summary>
    public void GetBlackCoinsPressded()
    {
        ClosePressed();
       
        GoalsManager.instance.popupAllGoals.gameObject.SetActive(true);
        GoalsManager.instance.popupAllGoals.Init(false);
    }
}
