/*
 * Fills a tooltip row with a speed-up type's name, icon and count; the icon index is type - 1, so
 * type 1 shows the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpUIItemTooltip : MonoBehaviour 
{

	public Image icon;
	public Text lblQuantity;
	public Text lblName;
	public Text lblCost;
    public void Init(int type, int quantity)
    {
        lblQuantity.text = "x" + quantity;
        int time = GameDataManager.Instance.speedUps[type].time;
        lblName.text = LocalizationManager.Instance.GetText("tid_" + type + "_speedup_name");
        icon.sprite = SharedImagesManagerEx.Instance.GetSpeedUpSprite(type - 1);
        icon.SetNativeSize();
  
    }
}
