/*
 * Runs the message center screen: it sets up the top bar and tab toggles, works out the player's
 * alliance and rank, and shows the battle-log, private or search panel. Init shows the blocker and
 * goes through GetPlayer and GotPlayer, which fill the cached player from PlayerManager and
 * ConnectionManager. With an alliance, it requests "alliance/state", and GotAlliance stores the
 * flag and rank. Without one, or when that request fails, DidntGetAlliance sets a default flag.
 * Both paths end in UpdateMessagesScreen, which passes this controller to the chosen panel's Init.
 * Panels use blocker and GetMyAlliance, which needs the cached player that GotPlayer creates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NativeToolboxLib;

public class MessagesController : MonoBehaviour
{
    /// <summary>
    /// Shared loading overlay; the panels show it and pass response or error text to it.
    /// </summary>
    public BlockerMessager              blocker;

    public TopBarController             myPrivateTopBar;

    public Toggle                       defenseLogToggle;
    public Toggle                       privateToggle;
    public Toggle                       searchToggle;
    public Button                       allianceButton;

    /// <summary>
    /// Init sets each toggle's callback to OnTogglePressed.
    /// </summary>
    public BtnTgglSwitchOnOff[]         toggles;

    public MessagesBattleLogPanel       logController;
    public MessagesPrivatePanel         privateController;
    public MessageCenterSendMessagePanel allianceMessageController;
	public MessagesSearchPlayer 		serachController;

    /// <summary>
    /// Cached player; null until GotPlayer first runs, then updated in place.
    /// </summary>
    private AlliancePlayer _player;
    private AlliancePlayer player {
        get {
            return this._player;
        }
        set 
        {
            this._player = value;
        }
    }

    /// <summary>
    /// Set from the alliance/state response or to fixed defaults; null before either.
    /// </summary>
    private FlagAlliance flag;

    #region MonoBehaviour

    private void OnDestroy()
    {
        blocker = null;
        defenseLogToggle = null;
        privateToggle = null;
        logController = null;
        privateController = null;
        player = null;
        flag = null;
        CleanUpUtils.CleanUp(ref toggles);
    }

    #endregion

    #region Public

    public void Init(bool initial = false)
    {
        // The alliance button stays disabled until GotAlliance succeeds.
        allianceButton.interactable = false;

        if (initial)
        {
            // Passing true forces the battle-log tab; other calls keep the current toggle states.
            defenseLogToggle.isOn = true;
        }

        foreach (BtnTgglSwitchOnOff t in this.toggles)
        {
            t.callBack = OnTogglePressed;
        }

        myPrivateTopBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_message_center"));
        myPrivateTopBar.HidePlayerInfo();
        myPrivateTopBar.primeryBackButtonAction = ClosePressed;
        myPrivateTopBar.UpdateTopBar();

        this.blocker.gameObject.SetActive(true);
        this.blocker.Init("tid_loading");

        // GetPlayer makes no request; the alliance lookup that follows decides when a panel opens.
        GetPlayer();

        if (PVPCommunicationManager.Instance != null)
        {
            PVPCommunicationManager.Instance.ResetCurrentAttacks();
        }
    }

    public int GetMyAlliance()
    {
        // Reads the alliance id from PlayerManager on every call and stores it in the cached
        // player, so the value follows changes there. It needs GotPlayer to have set the cached
        // player first.
        this.player.alliance = PlayerManager.Instance.player.allianceId;
        return this.player.alliance;
    }

    public int GetMyRank()
    {
        // Rank set by UpdateRank; 0 when no rank list holds the player.
        return this.player.rank;
    }
    public FlagAlliance GetFlag()
    {
        return flag;
    }

    #endregion

    #region Private

    private void UpdateMessagesScreen()
    {
        // Toggles are checked in the order battle log, private, search; with none on, no panel is
        // changed or initialised.
        if (defenseLogToggle.isOn)
        {
            privateController.gameObject.SetActive(false);
            logController.gameObject.SetActive(true);
            allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (false);
			
			
            logController.Init(this);
        }
		else if (privateToggle.isOn)
		{
			logController.gameObject.SetActive(false);
            privateController.gameObject.SetActive(true);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (false);
			
			
            privateController.Init(this);
        }
        else if (searchToggle.isOn) {
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(false);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (true);
			
			serachController.Init (this);
		}
    }

    private void GetPlayer()
    {
        // Passes an empty JSON object straight to GotPlayer, so the player data comes from
        // PlayerManager and ConnectionManager, not from a request.
        GotPlayer(new SimpleJSON.JSONClass());
    }

    private void GotPlayer(SimpleJSON.JSONClass json)
    {
        Debug.Log(json.ToString());

        
        AlliancePlayer player = new AlliancePlayer();
        player.alliance = PlayerManager.Instance.player.allianceId; // Fetch from PM
        player.id = ConnectionManager.userID;
        // The first call stores the new object; later calls keep the same object and only refresh
        // its alliance and id.
        if (this.player == null)
        {
            this.player = player;
        }
        else
        {
            this.player.alliance = PlayerManager.Instance.player.allianceId; // Fetch from PM
            this.player.id = ConnectionManager.userID;
        }

        // The check reads the new local object, which holds the same alliance id as the cached
        // one. An alliance id of 0 skips the request and takes the default-flag path.
        if (player.alliance == 0)
        {
            allianceButton.interactable = false;
            DidntGetAlliance(json.ToString());
        }
        else 
        {
            GetAllianceInfo(this.player.alliance);
        }
    }

    /// <summary>
    /// Logs the error, shows it on the blocker and closes the screen through ChatManager.
    /// </summary>
    private void DidntGetPlayer(string msg)
    {
        Debug.Log(msg);
        blocker.ShowMsg(msg, 0f);
        ClosePressed();
    }

    private void GetAllianceInfo(int alliance)
    {
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
        dict.Add("alliance", alliance.ToString());

        StartCoroutine(ConnectionManager.Instance.CallService("alliance/state", "GET", dict,
            GotAlliance,
            DidntGetAlliance, ConnectionManager.SERVICE.GAME));
    }

    public void GotAlliance(SimpleJSON.JSONClass json)
    {
        blocker.ShowMsg(json.ToString(), 0f);
        allianceButton.interactable = true;
        // The panel opens before flag and rank are set from this response.
        UpdateMessagesScreen();
        Debug.Log(json);
        SimpleJSON.JSONClass data = json["data"].AsObject;
		flag = new FlagAlliance(data["alliance"].AsObject["flag"].Value);
        UpdateRank(data);
    }

    private void UpdateRank(SimpleJSON.JSONClass allianceInfo)
    {
        Debug.Log(allianceInfo.ToString());
        // Rank lists are checked from rank_1 to rank_4, and the first list holding the player id
        // wins. For example, an id in both rank_2 and rank_3 gives rank 2, and an id in none gives
        // 0.
        if (allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(player.id))
        {
            player.rank = 1;
        }
        else if (allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(player.id))
        {
            player.rank = 2;
        }
        else if (allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(player.id))
        {
            player.rank = 3;
        }
        else if (allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(player.id))
        {
            player.rank = 4;
        }
        else
        {
            player.rank = 0;
        }
    }

    /// <summary>
    /// Used both when the player has no alliance and as the failure callback of alliance/state, so
    /// either case still opens a panel and leaves a flag set.
    /// </summary>
    public void DidntGetAlliance(string msg)
    {
        Debug.Log(msg);
        blocker.ShowMsg(msg, 0f);
        UpdateMessagesScreen();
        flag = new FlagAlliance();
        //defaults
        flag.backPatern = 4;
        flag.backPaternColor = 5;
        flag.color = 7;
        flag.frontSymbol = 7;
        flag.frontSymbolColor = 11;
    }

    #endregion

    public void ClosePressed()
    {
        ChatManager.Instance.CloseMessagesPressed();
    }

    public void FeedbackPressed()
    {
        var widget = PlayerManager.Instance;
        var subject = widget.GetFeedbackSubject();
        var body = widget.GetFeedbackBody();
        // Opens the device's email composer with a subject and body built by PlayerManager.
        NativeToolbox.MessagingKit.ShowEmailComposer("support@helpdesk.example", null, null, subject, body);
    }

	public void Feedback2Pressed(){
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
		// A fixed recipient with id -777, a localized name, icon 0 and alliance 0 is passed as the
		// player argument of ShowSendMessage.
		obj.Add ("id", new SimpleJSON.JSONData(-777));
		obj.Add("name", new  SimpleJSON.JSONData(LocalizationManager.Instance.GetText("tid_obmelor_name")));
		obj.Add("icon", new  SimpleJSON.JSONData(0));
		obj.Add("alliance", new  SimpleJSON.JSONData(0));
		PopupManager.Instance.ShowSendMessage(obj,null);

	}


    public void AlliancePressed()
    {
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass ();
		// The alliance recipient goes in the second argument of ShowSendMessage, leaving the
		// player argument null. GetMyAlliance also refreshes the cached alliance id here.
		obj.Add ("id", new SimpleJSON.JSONData (GetMyAlliance()));
		obj.Add ("name", new SimpleJSON.JSONData (PlayerManager.Instance.player.allianceName));
		obj.Add ("flag", new SimpleJSON.JSONData (PlayerManager.Instance.player.allianceFlag.ToString ()));
		
		PopupManager.Instance.ShowSendMessage(null, obj);
    }

    public void OnTogglePressed(Toggle tgl)
    {

        // Switches panels like UpdateMessagesScreen but keys on the pressed toggle, and any other
        // toggle hides all four panels. allianceMessageController is hidden in every branch.
        if (tgl == defenseLogToggle)
        {
            privateController.gameObject.SetActive(false);
            logController.gameObject.SetActive(true);
            allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (false);

            logController.Init(this);
        }
        else if (tgl == privateToggle)
        {
            logController.gameObject.SetActive(false);
            privateController.gameObject.SetActive(true);
            allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (false);

            privateController.Init(this);
        }
		else if (tgl == searchToggle) {
			logController.gameObject.SetActive(false);
			privateController.gameObject.SetActive(false);
			allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (true);

			serachController.Init (this);
		}
        else
        {
            logController.gameObject.SetActive(false);
            privateController.gameObject.SetActive(false);
            allianceMessageController.gameObject.SetActive(false);
			serachController.gameObject.SetActive (false);
        }
    }
}
