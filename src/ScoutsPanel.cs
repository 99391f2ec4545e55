/*
 * Shows scout points that regenerate over time from the defense building's start timestamp, with a
 * countdown to the next point. It also lets the player buy a refill with credits. Update
 * recomputes the count every frame, and ScoutsAvailable reports the last computed value.
 */
using ConnectionManagerEnums;
using PlayerManagerEnums;
using UnityEngine;
using UnityEngine.UI;
using ObmelorMemory;

public class ScoutsPanel : MonoBehaviour 
{

    public Text lblScouts;
    public Text lblTimer;
    public Text lblMaxPoints;
    public PayCreditsButton buyButton;
    private DefenseBuilding defenseBuilding;
    private ScoutsPointData scoutsPointData;
    private int nPoints;
    void OnDestroy()
    {
        lblScouts = null;
        lblTimer = null;
        lblMaxPoints = null;
        buyButton = null;
        defenseBuilding = null;
        scoutsPointData = null;
    }

    void OnEnable()
    {
        // Reloads the building, the point data and the button price each time the panel is
        // enabled.
        Start();
    }

    private void Start()
    {
      
        defenseBuilding =
            (DefenseBuilding) PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE);
        scoutsPointData = GameDataManager.Instance.scoutsPointData;
        buyButton.SetValues(scoutsPointData.point2c);
        
        // Fills the labels immediately instead of waiting for the first frame.
        Update();
    }

    void Update()
    {
        int now = Utils.GetTimestamp();
        // A start timestamp of 0 is treated as full: the maximum is shown and buying is disabled.
        if (defenseBuilding.startTs == 0)
        {
            lblScouts.text =scoutsPointData.maxPoints.ToString();
            buyButton.GetComponent<Button>().interactable = false;
            lblMaxPoints.gameObject.SetActive(true);
            lblTimer.gameObject.SetActive(false);
            nPoints = scoutsPointData.maxPoints;
        }
        else
        {
            // Example: startTs 1000, time2point 600 and now 2500 give 1500 / 600 = 2.5, floored to
            // 2 points, then capped at maxPoints.
            nPoints = Mathf.FloorToInt((now - defenseBuilding.startTs) / (float) scoutsPointData.time2point);
            nPoints = Mathf.Min(nPoints, scoutsPointData.maxPoints);
            lblScouts.text = nPoints.ToString();
            if (nPoints == scoutsPointData.maxPoints)
            {
                buyButton.GetComponent<Button>().interactable = false;
                lblMaxPoints.gameObject.SetActive(true);
                lblTimer.gameObject.SetActive(false);
            }
            else
            {
                // Continuing the example, the third point arrives at 1000 + 3 * 600 = 2800, so the
                // timer shows 300 seconds.
                int nextPointTs = defenseBuilding.startTs + (nPoints + 1) * scoutsPointData.time2point;
                lblTimer.text = Utils.SecondsToDHMS(nextPointTs - now);
                // Buying is allowed only when no points are left.
                buyButton.GetComponent<Button>().interactable = nPoints == 0;
                lblMaxPoints.gameObject.SetActive(false);
                lblTimer.gameObject.SetActive(true);
            }
        }
    }

    public void BuyPressed()
    {
        int cost = GameDataManager.Instance.scoutsPointData.point2c;
		int fuelProvided;
		int creditsLeft;
		int resourcesNeeded = 0;
		// The cost is passed as the third resource amount; on a shortfall, resourcesNeeded feeds
		// the no-credits popup.
		if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out fuelProvided, out creditsLeft, out resourcesNeeded))
		{
			// The refill, credit deduction and save all happen locally before the buy command is
			// sent.
			defenseBuilding.RefillScoutPoints();
            Utils.CreateResourcesParticles(0,0,cost, buyButton.gameObject);
            PlayerManager.Instance.player.RemoveResources(0, 0, cost, "points_scout", "pvp");

			PlayerManager.Instance.player.SaveData();
			MegaManager.Instance.UpdateTopBar();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			CommandManager.Instance.SendScoutBuyCommand();
		}
		else
		{
			PopupManager.Instance.ShowPopupNoCredits(resourcesNeeded);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
    }

    public bool ScoutsAvailable()
    {
        return nPoints > 0;
    }
}
