/*
 * Shows skill points regenerating from the academy's start timestamp, counts down to the next
 * point and sells a full refill for credits. Start must run before Update, because the building
 * and data references are only set there.
 */
using PlayerManagerEnums;
using UnityEngine;
using UnityEngine.UI;

public class SkillPointsPanel : MonoBehaviour 
{

    public Text lblSkillPoints;
    public Text lblTimer;
    public Text lblMaxPoints;
    public PayCreditsButton buyButton;
    private AcademyBuilding academy;
    private SkillPointsData skillPointsData;
    private int nPoints;
    // Use this for initialization
    void Start()
    {
        academy = (AcademyBuilding) PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.ACADEMY);
        skillPointsData = GameDataManager.Instance.skillPointsData;
        buyButton.SetValues(skillPointsData.point2c);
    }

    void Update()
    {
        int now = Utils.GetTimestamp();
        // A zero start timestamp means full: maxPoints is shown and buying is blocked.
        if (academy.startTs == 0)
        {
            lblSkillPoints.text =skillPointsData.maxPoints.ToString();
            buyButton.GetComponent<Button>().interactable = false;
            lblMaxPoints.gameObject.SetActive(true);
            lblTimer.gameObject.SetActive(false);
            nPoints = skillPointsData.maxPoints;
        }
        else
        {
            // Points are whole elapsed intervals of time2point, capped at maxPoints; for example,
            // 1300 elapsed with time2point 500 gives 2.
            nPoints = Mathf.FloorToInt((now - academy.startTs) / (float) skillPointsData.time2point);
            nPoints = Mathf.Min(nPoints, skillPointsData.maxPoints);
            lblSkillPoints.text = nPoints.ToString();
            if (nPoints == skillPointsData.maxPoints)
            {
                buyButton.GetComponent<Button>().interactable = false;
                lblMaxPoints.gameObject.SetActive(true);
                lblTimer.gameObject.SetActive(false);
            }
            else
            {
                // The next point lands at the end of interval nPoints + 1; with startTs 4000, 2
                // points and time2point 500, that is 5500.
                int nextPointTs = academy.startTs + (nPoints + 1) * skillPointsData.time2point;
                lblTimer.text = Utils.SecondsToDHMS(nextPointTs - now);
                // Purchase is possible only when the count is zero.
                buyButton.GetComponent<Button>().interactable = nPoints == 0;
                lblMaxPoints.gameObject.SetActive(false);
                lblTimer.gameObject.SetActive(true);
            }
        }
    }

    public void BuyPressed()
    {
		int cost = GameDataManager.Instance.skillPointsData.point2c;
		
		int fuelProvided;
		int creditsLeft;
		int resourcesNeeded = 0;
		// The cost is checked as the third resource amount, and any shortfall goes to the popup.
		if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, cost, out fuelProvided, out creditsLeft, out resourcesNeeded))
		{
			// On success the academy is refilled and the credits are removed and saved; the buy
			// command is sent afterward.
			academy.RefillSkillPoints();
			Utils.CreateResourcesParticles(0,0,cost, buyButton.gameObject);
			PlayerManager.Instance.player.RemoveResources(0, 0, cost, "points_skill", "skills");

			PlayerManager.Instance.player.SaveData();
			MegaManager.Instance.UpdateTopBar();
            CommandManager.Instance.SendSkillPointsBuyCommand();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		}
		else
		{
            PopupManager.Instance.ShowPopupNoCredits(resourcesNeeded);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
    }

    public bool SkillPointsAvailable()
    {
        // Reflects the count computed in the most recent Update.
        return nPoints > 0;
    }
}
