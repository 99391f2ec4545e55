/*
 * Fills one row of the goals popup from a Goal and handles that row's claim button. Init must run
 * first. It stores the goal and the popup controller that ClaimPressed later uses, picks one
 * reward icon and amount for both reward displays, and greys the row once the goal is finished.
 * ClaimPressed spawns reward particles and plays a sound. It then claims the goal, sends the claim
 * by category and id through the command manager, and asks the popup to rebuild its goals.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalUIElementControl : MonoBehaviour
{
    public Text goalDescription;
    public Text progressText;
    public Text goalDescriptionBig;
    public Text rewardNumber;
    public GameObject titaniumIcon;
    public GameObject uraniumIcon;
    public GameObject blackCoinIcon;
    public GameObject creditsIcon;

    public Text rewardNumber2;
    public GameObject titaniumIcon2;
    public GameObject uraniumIcon2;
    public GameObject blackCoinIcon2;
    public GameObject creditsIcon2;

    public GameObject noRewards;

    public GameObject buttonReward;

    public Goal goal;

    /// <summary>
    /// Blocks ClaimPressed from running twice for this row; nothing here resets it.
    /// </summary>
    bool _claimed;
    bool wasCooldown;

    PopupAllGoalsControl controller;

    public void Init(Goal g, PopupAllGoalsControl aController) {
        goal = g;
        controller = aController;

        // Credits take priority over titanium, then uranium. If all three are zero the shown value
        // is 0 and the icon states are left untouched. The black coin icons are only ever switched
        // off here.
        uint rewardValue = 0;
        if (g.rewardC != 0)
        {
            rewardValue = g.rewardC;
            creditsIcon.gameObject.SetActive(true);
            blackCoinIcon.gameObject.SetActive(false);
            titaniumIcon.gameObject.SetActive(false);
            uraniumIcon.gameObject.SetActive(false);

            creditsIcon2.gameObject.SetActive(true);
            blackCoinIcon2.gameObject.SetActive(false);
            titaniumIcon2.gameObject.SetActive(false);
            uraniumIcon2.gameObject.SetActive(false);
        }
        else if (g.rewardT != 0)
        {
            rewardValue = g.rewardT;
            creditsIcon.gameObject.SetActive(false);
            blackCoinIcon.gameObject.SetActive(false);
            titaniumIcon.gameObject.SetActive(true);
            uraniumIcon.gameObject.SetActive(false);

            creditsIcon2.gameObject.SetActive(false);
            blackCoinIcon2.gameObject.SetActive(false);
            titaniumIcon2.gameObject.SetActive(true);
            uraniumIcon2.gameObject.SetActive(false);
        }
        else if (g.rewardU != 0)
        {
            rewardValue = g.rewardU;
            creditsIcon.gameObject.SetActive(false);
            blackCoinIcon.gameObject.SetActive(false);
            titaniumIcon.gameObject.SetActive(false);
            uraniumIcon.gameObject.SetActive(true);

            creditsIcon2.gameObject.SetActive(false);
            blackCoinIcon2.gameObject.SetActive(false);
            titaniumIcon2.gameObject.SetActive(false);
            uraniumIcon2.gameObject.SetActive(true);
        }
        rewardNumber.text = rewardValue.ToString();
        rewardNumber2.text = rewardValue.ToString();

        
        // The button shows only for goals that are ready and not finished. noRewards depends on
        // readiness alone, so a finished ready goal shows neither.
        buttonReward.SetActive(g.readyToClaim() && !g.finished);
        if (TutorialManager.instance.activeBattleTutorial == 1 && g.readyToClaim())
        {
            // The button is renamed only while battle tutorial step 1 is active and the goal is
            // ready.
            buttonReward.gameObject.name = "ClaimFirstGoalButton";
        }
        noRewards.SetActive(!g.readyToClaim());

        // Finished goals grey the row background and every child Text, including both reward
        // numbers.
        GetComponent<Image>().color = g.finished ? Color.grey : Color.white;
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            text.color = g.finished ? Color.grey : Color.white;
        }
    }

    public void ClaimPressed()
    {
        if (_claimed)
        {
            return;
        }
        if (TutorialManager.instance.activeBattleTutorial == 1)
        {
            GoalsManager.instance.popupAllGoals.tutNextGoal.SetActive(true);
        }
        _claimed = true;
        // Reward amounts are cast from uint to int, and the particle size is a twelfth of the
        // screen height.
        Utils.CreateResourcesParticles((int)goal.rewardT, (int)goal.rewardU, (int)goal.rewardC, buttonReward.gameObject, Color.white, Screen.height/12f);
        SoundManager.instance.playSound(Sounds.SID_TITAN_ASSEMBLED, false);
        goal.Claim();
        // The category name is lowercased before it is sent with the goal id.
        CommandManager.Instance.SendGoalClaim(goal.category.ToString().ToLower(), goal.id);
        controller.UpdateGoals();
    }
}
