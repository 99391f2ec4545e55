/*
 * Decides which alliance screen to show. Init records a target, shows the loading blocker, hides
 * all screens and requests the player state. GotPlayer builds an AlliancePlayer and, if the player
 * has an alliance, requests its state. GotAlliance shares the alliance data, works out the
 * player's rank and opens MyAlliancePanel with the target. Having no alliance, or any failed
 * request, leads to the create/find screen. allianceInfoShared is also written by
 * AllianceFundsPanel.
 */
using UnityEngine;
using SimpleJSON;

public class AllianceMainController : MonoBehaviour {


    public AllianceWarAttackPopup attackPopup;
    public AllianceCreateFindScreen createFindPScreen;
    public MyAlliancePanel myAlliancePanel;

    public JSONClass allianceInfoShared;
    private AlliancePlayer player;

    /// <summary>
    /// Passed on to MyAlliancePanel when it opens. Init sets it, and it defaults to empty.
    /// </summary>
    private string currentTaget = string.Empty;

    private void OnDestroy()
    {
        player = null;
        attackPopup = null;
        createFindPScreen = null;
        myAlliancePanel = null;
        allianceInfoShared = null;
    }

    public void Init(string target = "")
    {
        currentTaget = target;

        GetPlayer();

        createFindPScreen.blocker.gameObject.SetActive(true);
        createFindPScreen.blocker.Init("tid_loading");

        createFindPScreen.gameObject.SetActive(false);
        myAlliancePanel.gameObject.SetActive(false);
        // All screens start hidden; a later callback shows exactly one of them.
        attackPopup.gameObject.SetActive(false);
    }

    public void GetPlayer()
    {
        ObmelorDictionary<string, string> post = Utils.CreateCommonDictionary("-1");
        post.Add("data", "settings");

        MegaManagerAlliance.Instance.StartCallService("player/state", "GET", post,
          GotPlayer, DidntGetPlayer);
    }


    public void GotPlayer(JSONClass json)
    {
        Debug.Log(json.ToString());

        AlliancePlayer player = new AlliancePlayer();
        player.alliance = json["data"].AsObject["alliance"].AsInt;
        player.icon = json["data"].AsObject["icon"].AsInt;
        // The id comes from the logged-in user id, not from the reply.
        player.id = ConnectionManager.userID;
        player.mapHash = json["data"].AsObject["map"].Value;
        player.dataHash = json["data"].AsObject["data"].Value;
        player.playerName = json["data"].AsObject["name"].Value;

        this.player = player;

        // Alliance 0 means the player has none, so the create/find screen opens.
        if (player.alliance == 0)
        {
            DidntGetAlliance(json.ToString());
        }
        else
        {
            GetAllianceInfo(this.player.alliance);
        }
    }

    private void GetAllianceInfo(int alliance)
    {
        ObmelorDictionary<string, string> post = Utils.CreateCommonDictionary("-1");
        post.Add("alliance", alliance.ToString());

        // Unlike the other requests, this one runs directly through ConnectionManager's coroutine
        // on the game service.
        StartCoroutine(ConnectionManager.Instance.CallService("alliance/state", "GET", post,
          GotAlliance, DidntGetAlliance, ConnectionManager.SERVICE.GAME));
    }

    public void GotAlliance(JSONClass json)
    {
        Debug.Log(json);

        createFindPScreen.blocker.ShowMsg(json.ToString());

        JSONClass allianceInfo = json["data"].AsObject;
        allianceInfoShared = allianceInfo;

        // The rank is the first of rank_1 to rank_4 whose member list contains the user id. If
        // none does, the rank defaults to 1.
        if (allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(ConnectionManager.userID))
        {
            player.rank = 1;
        }
        else if (allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(ConnectionManager.userID))
        {
            player.rank = 2;
        }
        else if (allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(ConnectionManager.userID))
        {
            player.rank = 3;
        }
        else if (allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(ConnectionManager.userID))
        {
            player.rank = 4;
        }
        else
        {
            player.rank = 1;
        }

        // player.alliance is nonzero whenever this request was made, so this opens
        // MyAlliancePanel.
        if (this.player.alliance != 0)
        {
            GoToMyAlliance();
        }
        else
        {
            GoToCreateFind();
        }
    }

    public void DidntGetAlliance(string msg)
    {
        Debug.Log(msg);

        createFindPScreen.blocker.ShowMsg(msg);

        GoToCreateFind();
    }

    public void DidntGetPlayer(string msg)
    {
        Debug.Log(msg);

        createFindPScreen.blocker.ShowMsg(msg);

        GoToCreateFind();
    }

    /// <summary>
    /// Works like GoToCreateFind but hands creation data to the create/find screen.
    /// </summary>
    public void GoToCreateFindFromMyAlliance(AllianceCreateData acd)
    {
        createFindPScreen.gameObject.SetActive(true);
        myAlliancePanel.gameObject.SetActive(false);

        createFindPScreen.Init(acd);
    }

    public void GoToCreateFind()
    {
        createFindPScreen.gameObject.SetActive(true);
        myAlliancePanel.gameObject.SetActive(false);

        createFindPScreen.Init(null);
    }

    public void GoToMyAlliance()
    {
        createFindPScreen.gameObject.SetActive(false);
        myAlliancePanel.gameObject.SetActive(true);
        myAlliancePanel.Init(this.player, currentTaget);
    }


    public void GoToMainMenuPressed()
    {
        MegaManager.Instance.topBar.DeactivateBuildingInfo();
        MegaManager.Instance.LoadScene("MainMenuScene");
    }
}
