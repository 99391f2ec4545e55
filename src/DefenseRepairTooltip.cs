/*
 * Shows a floating repair offer over one defense on the alliance map and charges for the repair.
 * Init sets the price, the currency icon, the target defense and the completion callback, then
 * pins the panel to the defense's screen position. LateUpdate keeps it pinned and closes it on a
 * later short tap. RepairPressed checks and deducts the cost, saves the player, runs the callback
 * and destroys the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DefenseRepairTooltip : MonoBehaviour {

    public UnityEngine.UI.Text lblCredits;
    public GameObject imgCreadtits;
    public GameObject imgTitanium;

    private int c;
    private bool titan;

    private Action callback;

    [HideInInspector]
    public GameObject myDefense;

    /// <summary>
    /// Awake sets it, so it always points to the newest tooltip.
    /// </summary>
    public static DefenseRepairTooltip LAST_TOOLTIP;

    private RectTransform _myTransform;
    private bool _blockNextClick;

    void Awake()
    {
        LAST_TOOLTIP = this;
        _myTransform = GetComponent<RectTransform>();
        // Starts blocked so the tap that opened the tooltip cannot also close it.
        _blockNextClick = true;
    }    

    public void Init(GameObject defense, int ac, bool isTitan, Action aCallback)
    {
        c = ac;
        callback = aCallback;
        myDefense = defense;

        lblCredits.text = Tools.GetFormatedNumberString(c).ToString(); ;

        titan = isTitan;

        if (isTitan)
        {
            imgCreadtits.SetActive(true);
            imgTitanium.SetActive(false);
        }
        else
        {
            imgCreadtits.SetActive(false);
            imgTitanium.SetActive(true);
        }

        // take position of defense

        _myTransform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(myDefense.transform.position);
    }

    public void RepairPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        // Keeps the button tap from also counting as a tap on the map grid.
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

        int titaniumRemanaing = 0,
            uraniumRemaining = 0,
            blackCoinsRemaining = 0;
        // The cost fills the third amount when titan is true and the first amount otherwise. With
        // c = 50 and titan false, the check asks for 50, 0, 0.
        if (!PlayerManager.Instance.player.ResourcesAvailable(titan ? 0 : c,
                                                                 0,
                                                                 titan ? c : 0,
                                                                out titaniumRemanaing,
                                                                out uraniumRemaining,
                                                                out blackCoinsRemaining))
        {
            if (titan)
                PopupManager.Instance.ShowPopupNoCredits(blackCoinsRemaining, null);
            else
                PopupManager.Instance.ShowPopupNoResources(c, 0, myDefense.GetComponent<StatsControl>().CreateReapirTooltip().RepairPressed, null);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        PlayerManager.Instance.player.RemoveResources(titan ? 0 : c, 0, titan ? c : 0, "repair_alliance_map", "alliance");
        if (MegaManagerBattle.instance == null)
        {
            MegaManager.Instance.topBar.UpdateTopBar();
        }
        SoundManager.instance.playSound(Sounds.SID_REPAIR, false);
        PlayerManager.Instance.player.SaveData();

        callback();

        destroy();
    }

    public void destroy()
    {
       
        Destroy(this.gameObject);
    }

    void LateUpdate()
    {
        // keep position of defense

        if (myDefense == null)
        {
            return;
        }

        _myTransform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(myDefense.transform.position);

        // detect click outside to close

        if (!_blockNextClick && Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
            {
                destroy();
                return;
            }                
        }
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
            {
                _blockNextClick = false;
            }                
        }
    }
}
