/*
 * Market building button: while the building is still at level 0 it shows the closed-building
 * popup, and otherwise it opens the market screen.
 */
using UnityEngine;

public class MarketBuildingButton : BuildingButton
{
    public GameObject flag;

    public override void Init()
    {
        base.Init();
    }

    public void OnButtonPressed()
    {
        if (this.building.currentLevel == 0)
        {
            PopupManager.Instance.ShowPopupBuildingClosed(this.building.buildingType);
        }
        else
        {
            MainMenuController.Instance.OpenMarket();
        }
    }
}
