/*
 * One entry in the speed-up popup: it shows an item's count, name, icon and price. It either uses
 * an owned item, or buys one with credits and uses it at once. If the controller's
 * CheckIfIsBetterChoice returns true for the type, either path first asks for confirmation. The
 * speed-up is then applied through the controller, which has its shared counts updated and is
 * asked to refresh.
 */
using PlayerManagerEnums;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpUIItem : MonoBehaviour 
{

	public Image icon;
	public Text lblQuantity;
	public Text lblName;
	public Button btnUse;
    public Button btnGetAndUse;
	public Text lblCost;
	private PopupSpeedUpItems controller;
	private int type;
	public int quantity;
    private int cost;
    private int order;
	public bool active;


    public void Init(PopupSpeedUpItems controller, int order, int type, int quantity, bool active)
    {
        this.controller = controller;
        this.type = type;
        this.quantity = quantity;
        this.order = order;
        this.active = active;
        lblQuantity.text = "x" + quantity;
        lblName.text = LocalizationManager.Instance.GetText("tid_" + type + "_speedup_name");
        // The cost is read from speedUps[type].c, and the icon index is order - 1, so order 1
        // selects the first sprite.
        cost = GameDataManager.Instance.speedUps[type].c;
        
        icon.sprite = SharedImagesManagerEx.Instance.GetSpeedUpSprite(order - 1);
        icon.SetNativeSize();
        if (quantity > 0)
        {
            // Renames the use button only during the speed-ups context tutorial and only for type
            // 2.
            if (TutorialManager.instance.activeContextTutorial == ContextTutorials.SPEEDUPS && type == 2)
            {
            btnUse.gameObject.name = "tut_button_use_speedup";
            }
            btnUse.gameObject.SetActive(true);
            btnGetAndUse.gameObject.SetActive(false);
        }
        else
        {
            btnUse.gameObject.SetActive(false);
            btnGetAndUse.gameObject.SetActive(true);
            lblCost.text = GameDataManager.Instance.speedUps[type].c.ToString();
        }
    }

	public void UsePressed()
    {
        // When CheckIfIsBetterChoice returns true, a yes/no popup decides whether ContinueUse
        // proceeds.
        if (controller.CheckIfIsBetterChoice(type))
        {
            PopupManager.Instance.ShowYesNoPopup(
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup"),
                LocalizationManager.Instance.GetText("tid_warning_to_big_speedup_desc"), ContinueUse);
        }
        else
        {
            ContinueUse(true);   
        }
        
    }

    private void ContinueUse(bool yes)
    {
        if (!yes)
        {
            return;
        }
        controller.UseSpeedUp(type);
        // Both this item's count and the controller's shared count drop by one; the shared count
        // is clamped at 0.
        quantity--;
        controller.currentQuantity[type]--;
        if (controller.currentQuantity[type] <= 0)
        {
            controller.currentQuantity[type] = 0;
        }
        // An inactive item that runs out is recorded in usedInActive before the controller
        // refreshes.
        if (!active && quantity <= 0)
        {
            controller.usedInActive.Add(type);
        }
        controller.Refresh(type);
    }

    public void GetAndUsePressed()
    {
        int fuelProvided;
        int creditsLeft;
        int resourcesNeeded;
        // Credits are checked here before confirmation, but only removed in ContinueGetAndUse
        // after a yes.
        if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out fuelProvided, out creditsLeft, out resourcesNeeded))
        {
            if (controller.CheckIfIsBetterChoice(type))
            {
                PopupManager.Instance.ShowYesNoPopup(
                    LocalizationManager.Instance.GetText("tid_warning_to_big_speedup"),
                    LocalizationManager.Instance.GetText("tid_warning_to_big_speedup_desc"), ContinueGetAndUse);
            }
            else
            {
                ContinueGetAndUse(true);   
            }
        }
        else
        {
            PopupManager.Instance.ShowPopupNoCredits(resourcesNeeded);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        }
    }

    private void ContinueGetAndUse(bool yes)
    {
        if (!yes)
        {
            return;
        }
        PlayerManager.Instance.player.RemoveResources(0, 0, cost, "item_buy_speedup_" + type, "speedup");
        MegaManager.Instance.topBar.UpdateTopBar();
        // Adding one before ContinueUse makes the net change to this item's count zero: 0 becomes
        // 1, then 0 again. The shared count drops to -1 and is clamped back to 0.
        quantity++;
        ContinueUse(true);
    }
}
