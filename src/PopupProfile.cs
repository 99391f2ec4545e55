/*
 * Shows the local player's profile. Name, defense level, power, collection progress and icon are
 * filled at once from PlayerManager. Trophies and alliance details come from an asynchronous
 * "player/profile" request, and a loading indicator covers the wait. One of two callbacks then
 * picks between the alliance panel and the no-alliance panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupProfile : MonoBehaviour
{
    public Text lblPlayerName;
    public Text lblPower;
    public Text lblDefenseLevel;
    public Text lblTrophies;
    public Text lblCollections;
    public Image playerIcon;

    public Text lblAllianceName;
    public Text lblAllianceLevel;
    public Text lblRank;
    public GameObject alliancePanel;
    public GameObject loading;
    public GameObject noAlliancePanel;
    public FlagConstructor flag;

    public void Init()
    {
        // With no alliance name set, the label falls back to "Player " plus the connection user
        // id.
        lblPlayerName.text = String.IsNullOrEmpty(PlayerManager.Instance.player.playerAllianceName)? "Player "+ ConnectionManager.userID: PlayerManager.Instance.player.playerAllianceName;
        lblDefenseLevel.text = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE).ToString();
        lblPower.text = PlayerManager.Instance.player.totalPower.ToString();
        // Shown as completed titans out of all titan types, for example "3/12".
        lblCollections.text = string.Format("{0}/{1}", PlayerManager.Instance.player.completedTitans.Count, GameDataManager.Instance.titanTypes.Count);
        playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(PlayerManager.Instance.player.playerAllianceIcon);
        lblTrophies.text = "---";
        loading.gameObject.SetActive(true);
        alliancePanel.gameObject.SetActive(false);
        noAlliancePanel.gameObject.SetActive(false);
        // The only request argument is this player's own user id, and the reply goes to
        // AllianceDataReceived or AllianceDataFailed.
        ObmelorDictionary<string, string> args = new ObmelorDictionary<string, string>();
        args["player"] = ConnectionManager.userID;
        PVPCommunicationManager.Instance.StartCallService("player/profile", "GET", args, AllianceDataReceived, AllianceDataFailed);
    }

    public void AllianceDataReceived(JSONClass response)
    {
        // The payload sits under "data"; trophies are read from it before the alliance check, so
        // they show even without an alliance.
        response = response["data"].AsObject;
        loading.gameObject.SetActive(false);
        Debug.Log(response.ToString());
        lblTrophies.text = response["trophies"].AsInt.ToString();
        // A missing "alliance" key means the player has no alliance, so the empty panel shows and
        // nothing further is read.
        if (!response.ContainsKey("alliance"))
        {
            alliancePanel.gameObject.SetActive(false);
            noAlliancePanel.gameObject.SetActive(true);
            return;
        }

        alliancePanel.gameObject.SetActive(true);
        noAlliancePanel.gameObject.SetActive(false);
        lblAllianceName.text = response["alliance"].AsObject["name"];
        lblAllianceLevel.text = response["alliance"].AsObject["level"].AsInt.ToString();
        // The rank number becomes part of a localization key, so rank 2 looks up "tid_rank_2".
        lblRank.text = LocalizationManager.Instance.GetText("tid_rank_" + response["alliance"].AsObject["rank"].AsInt);
        FlagAlliance flagAlliance = new FlagAlliance(response["alliance"].AsObject["flag"]);
        flag.Init(flagAlliance);
    }

    /// <summary>
    /// On failure, trophies keep the "---" placeholder from Init and the no-alliance panel shows.
    /// </summary>
    public void AllianceDataFailed(string response)
    {
        Debug.Log(response);
        loading.gameObject.SetActive(false);
        noAlliancePanel.gameObject.SetActive(true);
    }

    public void EditPressed()
    {
        PopupManager.Instance.ShowPopupCreateProfile(null);
    }

    /// <summary>
    /// Click event for close button
    /// </summary>
    public void ClosePressed()
    {
        PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, true);
    }
}
