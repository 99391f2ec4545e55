/*
 * Shows the prize for a finished ranking and also grants it. Init looks up the reward row that
 * covers the player's position, shows the credits, titanium, uranium, titan piece and pilot
 * entries that are present, then adds them to the player, records the ranking as awarded, saves,
 * and sends a claim command to the server.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    public GameObject pieceRoot;

    public CardPiece piece;

    public GameObject creditsRoot;

    public Text lblCredits;

    public GameObject titaniumRoot;

    public Text lblTitanium;

    public GameObject uraniumRoot;

    public Text lblUranium;

    public GameObject pilotsRoot;

    public Image pilotImage;

    public Text lblPilotAmount;

    public Text lblPosition;

    /// <summary>
    /// Lookup order is "rewards_" + ranking, then ranking itself, then "rewards". Each key is a
    /// lower bound and position_max is an inclusive upper bound, so position 7 matches key "4" with
    /// position_max 10. The first match wins, and null is returned when no entry matches.
    /// </summary>
    private JSONClass GetReward(string ranking, int position)
    {
        ObmelorDictionary<string, JSONClass> obmelorDictionary = null;
        if (GameDataManager.Instance.pvpRewards.ContainsKey("rewards_" + ranking))
        {
            obmelorDictionary = GameDataManager.Instance.pvpRewards["rewards_" + ranking];
        }
        else if (GameDataManager.Instance.pvpRewards.ContainsKey(ranking))
        {
            obmelorDictionary = GameDataManager.Instance.pvpRewards[ranking];
        }
        else
        {
            obmelorDictionary = GameDataManager.Instance.pvpRewards["rewards"];
        }
        foreach (KeyValuePair<string, JSONClass> item in obmelorDictionary)
        {
            if (position >= int.Parse(item.Key) && position <= item.Value["position_max"].AsInt)
            {
                return item.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Each call adds the reward to the player again, besides updating the display.
    /// </summary>
    public void Init(string ranking, int position)
    {
        JSONClass reward = GetReward(ranking, position);
        if (reward == null)
        {
            // An empty object makes every amount read as 0, which hides each root.
            reward = new JSONClass();
        }
        bool flag2 = false;
        lblPosition.text = LocalizationManager.Instance.GetText("tid_ranking_reward_position", position);
        creditsRoot.gameObject.SetActive(reward["c"].AsInt != 0);
        lblCredits.text = reward["c"].Value;
        titaniumRoot.gameObject.SetActive(reward["t"].AsInt != 0);
        lblTitanium.text = reward["t"].Value;
        uraniumRoot.gameObject.SetActive(reward["u"].AsInt != 0);
        lblUranium.text = reward["u"].Value;
        if (reward["pieces"].Count > 0)
        {
            flag2 = true;
            pieceRoot.gameObject.SetActive(value: true);
            piece.Init(PlayerTitanPart.CreateUselessTitanPart(reward["pieces"].AsObject), null);
        }
        else
        {
            pieceRoot.gameObject.SetActive(value: false);
        }
        if (reward["pilots"].Count > 0)
        {
            pilotsRoot.gameObject.SetActive(value: true);
            // Only one pilot image exists, so when several pilots are listed the last one iterated
            // is shown.
            foreach (KeyValuePair<string, JSONNode> item in reward["pilots"].AsObject)
            {
                pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(item.Key);
                lblPilotAmount.text = item.Value;
            }
        }
        else
        {
            pilotsRoot.gameObject.SetActive(false);
        }
        PlayerManager.Instance.player.AddResources(reward["t"].AsInt, reward["u"].AsInt, reward["c"].AsInt, false, "pvp_claim", "pvp", false);
        PlayerTitanPart playerTitanPart = null;
        if (flag2)
        {
            playerTitanPart = new PlayerTitanPart(reward["pieces"].AsObject);
            bool isNew2 = false;
            PlayerManager.Instance.player.AddTitanPart(playerTitanPart, ref isNew2);
        }
        PlayerManager.Instance.player.tournamentsAwarded.Add(ranking);
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.topBar.UpdateTopBar();
        CommandManager.Instance.SendPVPClaimCommand(ranking, playerTitanPart);
    }
}
