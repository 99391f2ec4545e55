/*
 * Popup for writing a message to a player or to an alliance. It can attach t and u amounts, titan
 * pieces and artifacts when the target player is in the sender's own alliance. Init picks the
 * player or alliance view. The player view may first fetch the target's alliance id from the
 * server before OnAllianceIdGot decides whether to offer attachments. The resources module returns
 * the chosen items through the IResourcesModuleHooked methods, SendPressed routes to a message
 * request or to the attachment command, and Update runs the cooldown that starts after sending
 * attachments.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class PopupSendMessage : MonoBehaviour, IResourcesModuleHooked
{
	public BlockerMessager blocker;
	public InputField messageField;
	public GameObject playerObj;
	public GameObject allianceObj;
	public Image imgPlayerIcon;
	public Text lblPlayerName;
	public FlagConstructor allianceFlag;
	public Text lblAllianceName;
	public Text lblUranium, lblTitanium, lblPieces, lblArtifacts;
	public GameObject uraniumObj, titaniumObj, piecesObj, artifactsObj;
	public Button btnSendItem, btnAddItems;
	private int allianceBuildingLevel;
	private int lowestAllianceBuildingLevel;
	/// <summary>
	/// True only after the resources module returned a non-empty selection; SendPressed then sends
	/// through the command path instead of a plain message.
	/// </summary>
	private bool addItems;
	public Slider progressTimer;
	public Text timerText;
	
	private JSONClass player;
	private JSONClass alliance;
	private int allianceId;
	
	//RESOURCES
	private int t, u;
	/// <summary>
	/// t, u, artifacts and pieces hold the selection from the resources module; they are shown in
	/// the summary labels and deducted from the player after an attachment send.
	/// </summary>
	private List<Artifact> artifacts;
	private List<KeyValuePair<string, PlayerTitanPart>> pieces;

	/// <summary>
	/// Target player's alliance id, compared with the local player's id in OnAllianceIdGot and
	/// Update.
	/// </summary>
	private int allianceIdPlayer;

	public void Init(JSONClass player, JSONClass alliance)
	{
		this.player = player;
		this.alliance = alliance;

		blocker.gameObject.SetActive(false);

		this.messageField.text = string.Empty;
		
		uraniumObj.SetActive(false);
		titaniumObj.SetActive(false);
		piecesObj.SetActive(false);
		artifactsObj.SetActive(false);
		btnAddItems.gameObject.SetActive(false);
		progressTimer.gameObject.SetActive(false);

		// player takes precedence; alliance is used only when player is null.
		if(player != null)
			InitPlayer(player);
		else
			InitAlliance(alliance);
	}

	/// <summary>
	/// Local alliance building level, used as the key into sendResources for the cooldown length;
	/// it stays 1 until OnAllianceIdGot finds a built alliance building.
	/// </summary>
	private int myAllianceBuildingLevel = 1;

	#region IResourcesModuleHooked implementation

	/// <summary>
	/// Drops the whole selection and hides all four summary rows, so a later send goes out as a
	/// plain message.
	/// </summary>
	public void CancelResourcesPressed ()
	{
		this.addItems = false;
		this.uraniumObj.gameObject.SetActive(false);
		this.titaniumObj.gameObject.SetActive(false);
		this.piecesObj.gameObject.SetActive(false);
		this.artifactsObj.gameObject.SetActive(false);
		
		this.t = 0; this.u = 0;
		this.artifacts = new List<Artifact>();
		this.pieces = new List<KeyValuePair<string, PlayerTitanPart>>();
	}

	public void SendSelectedResources (int t, int u, List<Artifact> artifacts, List<KeyValuePair<string, PlayerTitanPart>> pieces)
	{
		this.t = t;
		this.u = u;
		this.artifacts = artifacts;
		this.pieces = pieces;
		
		// An all-empty selection is handled like a cancel, so addItems stays false.
		if(pieces.Count == 0 && artifacts.Count == 0 && t == 0 && u == 0)
		{
			this.addItems = false;
			this.uraniumObj.gameObject.SetActive(false);
			this.titaniumObj.gameObject.SetActive(false);
			this.piecesObj.gameObject.SetActive(false);
			this.artifactsObj.gameObject.SetActive(false);
		}
		else
		{
			this.uraniumObj.gameObject.SetActive(u > 0);
			this.titaniumObj.gameObject.SetActive(t > 0);
			this.piecesObj.gameObject.SetActive(pieces.Count > 0);
			this.artifactsObj.gameObject.SetActive(artifacts.Count > 0);
			
			this.lblUranium.text = u.ToString();
			this.lblTitanium.text = t.ToString();
			this.lblArtifacts.text = artifacts.Count.ToString();
			this.lblPieces.text = pieces.Count.ToString();
			
			this.addItems = true;
		}
	}

	#endregion

	private void InitPlayer(JSONClass initData)
	{
		this.playerObj.SetActive(true);
		this.allianceObj.SetActive(false);

		int id = initData["id"].AsInt;
		int icon = initData["icon"].AsInt;
		string name = WWW.UnEscapeURL(initData["name"].Value);
		this.allianceIdPlayer = initData["alliance"].AsInt;

		// The special id -777 gets a fixed icon and never offers attachments; SendPressed also
		// gives it its own request.
		if(id != -777)
		{
			this.imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);
			this.lblPlayerName.text = name;		
			// The 1.12 maximum matches the 0.12 offset that Update adds to the elapsed fraction,
			// so a finished cooldown fills the bar.
			this.progressTimer.maxValue = 1.12f;

			// We need to get the alliance id
			if(this.allianceIdPlayer <= 0)
			{
				this.blocker.gameObject.SetActive(true);
				this.blocker.Init("tid_loading");
				
				// OnAllianceIdGot runs only from GotPlayer; if the lookup fails it never runs, and
				// the add-items button stays hidden.
				GetPlayer(id);
			}
			else
				OnAllianceIdGot();
		}
		else
		{
			this.imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetObmelorPlayerIcon();
			this.lblPlayerName.text = name;
			
			this.btnAddItems.gameObject.SetActive(false);
			this.progressTimer.gameObject.SetActive(false);
		}
	}

	private void GetPlayer(int id)
	{
		// Asks player/state for the target's settings, with the target's id placed under the id
		// key.
		ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
		parameters.Add("data", "settings");
		parameters["id"] = id.ToString();
		
		StartCoroutine(ConnectionManager.Instance.CallService("player/state", "GET", parameters, GotPlayer, DidntGetPlayer, ConnectionManager.SERVICE.GAME));
	}

	private void GotPlayer(JSONClass json)
	{
		this.blocker.ShowMsg(json.ToString(), 0);

		Debug.Log(json.ToString());

		AlliancePlayer aplayer = new AlliancePlayer();
		// Stores the alliance id read from data.alliance; OnAllianceIdGot and Update read it.
		this.allianceIdPlayer = aplayer.alliance = json["data"].AsObject["alliance"].AsInt;
		aplayer.icon = json["data"].AsObject["icon"].AsInt;
		aplayer.id = ConnectionManager.userID;
		aplayer.mapHash = json["data"].AsObject["map"].Value;
		aplayer.dataHash = json["data"].AsObject["data"].Value;
		aplayer.playerName = json["data"].AsObject["name"].Value;

		this.OnAllianceIdGot();
	}

	private void DidntGetPlayer(string msg)
	{
		Debug.Log(msg);
		this.blocker.ShowMsg(msg, 0);
	}

	private void OnAllianceIdGot()
	{
		// Attachments need a shared, positive alliance id and a built alliance building. A
		// non-zero itemMessageTS means a cooldown is running, so the timer is shown instead of the
		// button.
		if(this.allianceIdPlayer == PlayerManager.Instance.player.allianceId && this.allianceIdPlayer > 0)
		{
			if(PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE) > 0)
			{
				this.myAllianceBuildingLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
				this.btnAddItems.gameObject.SetActive(true);

				if((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS == 0)
				{
					this.btnAddItems.gameObject.SetActive(true);
					this.progressTimer.gameObject.SetActive(false);
				}
				else
				{
					this.btnAddItems.gameObject.SetActive(false);
					this.progressTimer.gameObject.SetActive(true);
				}
			}
			else
			{
				this.btnAddItems.gameObject.SetActive(false);
				this.progressTimer.gameObject.SetActive(false);
			}
		}
		else
		{
			this.btnAddItems.gameObject.SetActive(false);
			this.progressTimer.gameObject.SetActive(false);
		}
	}

	private void InitAlliance(JSONClass initData)
	{
		this.playerObj.SetActive(false);
		this.allianceObj.SetActive(true);
		
		this.btnAddItems.gameObject.SetActive(false);
		this.progressTimer.gameObject.SetActive(false);

		int id = initData["id"].AsInt;
		string name = WWW.UnEscapeURL(initData["name"].Value);
		string flag = initData["flag"].Value;
		// The flag string is parsed into a FlagAlliance, which the flag constructor then draws.
		FlagAlliance fPlayer = new FlagAlliance(flag);

		this.allianceId = id;
		this.allianceFlag.Init(fPlayer);
		this.lblAllianceName.text = name;
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>(), true);
	}

	public void AddItemsPressed()
	{
		PopupManager.Instance.ShowResourcesModule(this);
	}

	public void SendPressed()
	{
		// playerObj is active only in the player view, so this chooses between a player message
		// and an alliance message.
		if(this.playerObj.activeSelf)
		{
			if(player["id"].AsInt == -777)
			{
				// On this path, trimmed text is written back to the field before the empty check.
				this.messageField.text = this.messageField.text.Trim();

				if(this.messageField.text == string.Empty)
				{
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_obmelor_required"), LocalizationManager.Instance.GetText("tid_message_obmelor_required_desc"), null, true);
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
				
				this.blocker.gameObject.SetActive(true);
				this.blocker.Init("tid_loading");

				ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
				parameters.Add("head", "p2w");
				parameters.Add("to", "0");
				parameters.Add("body", "text");
				parameters.Add("text", WWW.EscapeURL(this.messageField.text));

				// This request goes through ConnectionManager, while the p2p and p2a messages use
				// PVPCommunicationManager.
				StartCoroutine(ConnectionManager.Instance.CallService("message", "POST", parameters, SuccessSendingMsg, CouldntSendMsg, ConnectionManager.SERVICE.GAME));
			}
			else
			{
				if(this.messageField.text == string.Empty)
				{
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required"), LocalizationManager.Instance.GetText("tid_message_required_desc"), null, true);
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
				
				// Without attachments, a plain p2p message is posted and the reply callbacks
				// handle the result.
				if(!this.addItems)
				{
					this.blocker.gameObject.SetActive(true);
					this.blocker.Init("tid_loading");
					
					ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
					parameters.Add("head", "p2p");
					parameters.Add("to", player["id"].Value);
					parameters.Add("body", "text");
					parameters.Add("text", WWW.EscapeURL(this.messageField.text));
					
					PVPCommunicationManager.Instance.StartCallService("message", "POST", parameters, SuccessSendingMsg, CouldntSendMsg);
				}
				else
				{
					(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.sendResources[this.myAllianceBuildingLevel].time;

					// The cooldown stamp just set ends at now plus the sendResources time for the
					// building level; with a time of 3600 it ends one hour ahead, assuming
					// second-based timestamps, as Update's SecondsToDHMS call implies.
					this.btnAddItems.gameObject.SetActive(false);
					this.progressTimer.gameObject.SetActive(true);
					CommandManager.Instance.SendPlayerMessageAlliance(player["id"].Value, this.messageField.text, this.pieces, this.artifacts, this.t, this.u);
					// Items are deducted locally right after the command and the selection is
					// cleared; the sent alert appears at once, without waiting for a server reply.
					RemoveAddedItemsFromPlayer();
					
					this.addItems = false;
					this.uraniumObj.gameObject.SetActive(false);
					this.titaniumObj.gameObject.SetActive(false);
					this.piecesObj.gameObject.SetActive(false);
					this.artifactsObj.gameObject.SetActive(false);
					
					PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), LocalizationManager.Instance.GetText("tid_message_sent_desc"), null, true);
				}
			}
		}
		else
		{
			this.SendAlliance();
		}
	}

	public void SendAlliance()
	{
		if(this.messageField.text == string.Empty)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required_alliance"), LocalizationManager.Instance.GetText("tid_message_required_alliance_desc"), null, true);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		this.blocker.gameObject.SetActive(true);
		this.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary("-1");
		parameters.Add("head", "p2a");
		parameters.Add("to", allianceId.ToString());
		parameters.Add("body", "text");
		parameters.Add("text", WWW.EscapeURL(this.messageField.text));

		PVPCommunicationManager.Instance.StartCallService("message", "POST", parameters, SuccessSendingMsg, CouldntSendMsg);
	}

	public void SuccessSendingMsg(JSONClass json)
	{
		this.messageField.text = string.Empty;

		Debug.Log(json.ToString());
		this.blocker.ShowMsg(json.ToString(), 0);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"), LocalizationManager.Instance.GetText("tid_message_sent_desc"), null, true);

		// This runs only after an alliance message, and only while the messages panel is open with
		// its private toggle on.
		if(!this.playerObj.activeSelf && ChatManager.Instance.messagesController.gameObject.activeInHierarchy && ChatManager.Instance.messagesController.privateToggle.isOn)
			ChatManager.Instance.messagesController.OnTogglePressed(ChatManager.Instance.messagesController.privateToggle);
	}

	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		this.blocker.ShowMsg(msg, 0);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"), LocalizationManager.Instance.GetText("tid_message_not_sent_desc"), null, true);
	}

	private void RemoveAddedItemsFromPlayer()
	{
		// Pieces are removed by key. Each artifact lowers its name's count by one and the entry is
		// dropped at zero or below, so two copies with one name lower the count by two.
		foreach(KeyValuePair<string, PlayerTitanPart> item in this.pieces)
		{
			PlayerManager.Instance.player.RemoveTitanPart(item.Key);
		}
		
		foreach(Artifact item in this.artifacts)
		{
			if(PlayerManager.Instance.player.artifacts.ContainsKey(item.name))
			{
				PlayerManager.Instance.player.artifacts[item.name] -= 1;
				
				if(PlayerManager.Instance.player.artifacts[item.name] <= 0)
					PlayerManager.Instance.player.artifacts.Remove(item.name);
			}
		}

		// Deducts t and u, refreshes the top bar, then saves the player data so the removals
		// persist.
		PlayerManager.Instance.player.RemoveResources(this.t, this.u, 0, "message", "alliance", false);
		MegaManager.Instance.UpdateTopBar();
		
		PlayerManager.Instance.player.SaveData();
	}

	/// <summary>
	/// Polls the cooldown every frame. The guards skip it when references are missing, when the
	/// target is outside the local alliance, when the building is unbuilt, or when the alliance
	/// view is open.
	/// </summary>
	private void Update()
	{
		int ts = Utils.GetTimestamp();

		if(PlayerManager.Instance == null || PlayerManager.Instance.player == null || PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) == null) return;
		if(this.progressTimer == null || this.progressTimer.gameObject == null) return;
		if(this.btnAddItems == null) return;
		if(GameDataManager.Instance == null) return;
		if(this.allianceIdPlayer != PlayerManager.Instance.player.allianceId || this.allianceIdPlayer == 0 || PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE) == 0) return;
		if(this.allianceObj.activeSelf) return;

		// An expired stamp is reset to 0 and saved, and the add-items button comes back.
		if((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0 && (PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS <= ts)
		{
			this.progressTimer.gameObject.SetActive(false);
			(PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS = 0;
			
			PlayerManager.Instance.player.SaveData();
			
			this.btnAddItems.gameObject.SetActive(true);
		}
		else if((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS > 0)
		{
			// The value is 0.12 plus the elapsed fraction; with a 100-second cooldown and 25
			// seconds left, it is 0.12 + (1 - 0.25) = 0.87 of the 1.12 maximum.
			this.progressTimer.value = 0.12f + (1f - ((float)((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - ts) / (float)GameDataManager.Instance.allianceData.sendResources[this.myAllianceBuildingLevel].time));
			this.timerText.text = Utils.SecondsToDHMS((PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE) as AlliancesBuilding).itemMessageTS - ts);
			
			this.btnAddItems.gameObject.SetActive(false);
			this.progressTimer.gameObject.SetActive(true);
		}
	}
}
