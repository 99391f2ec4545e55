/*
 * Panel for writing a direct message to one alliance player, optionally with an attached bundle of
 * items, and for running the cooldown that follows an item send. Init fills the header and, when
 * opened from the alliance screen, fetches the target's data and sets the button from the stored
 * cooldown timestamp. SendSelectedResources and CancelResourcesPressed set the `addItems` flag and
 * the selection that SendPressed reads. Without items, the message goes to the server and the
 * callbacks report the result. With items, SendPressed stores a cooldown timestamp, sends a
 * command, removes the items from the local player and closes the panel, and Update counts the
 * cooldown down each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ObmelorCommon;
using ObmelorConstants;

public class AlliancePlayerSendMessagePanel : MonoBehaviour, IResourcesModuleHooked {

	/// <summary>
	/// Alliance screen that opened the panel; used for the loading blocker and for closing when
	/// there is no ranking controller.
	/// </summary>
	private MyAllianceScreen controller;

	/// <summary>
	/// Non-null only when opened from the ranking screen; CancelPressed and the send callbacks
	/// check it first.
	/// </summary>
	private MyAllianceRankingScreen rankingController;

	public GameObject messageObj;
	public UnityEngine.UI.Image playerIcon;
	public Text playerName;
	public InputField message;
	public Slider progressTimer;
	public Text timerText;
	public Button btnAdd;
	public ShowAddedItems addedItems;

	private AlliancePlayer player;
	private int allianceBuildingLevel;
	private int lowestAllianceBuildingLevel;
	/// <summary>
	/// Index into sendResources for the cooldown length; Init raises a level of 0 to 1.
	/// </summary>
	private int myAllianceBuildingLevel = 1;
	/// <summary>
	/// True only while SendSelectedResources holds a non-empty selection; picks which branch
	/// SendPressed takes.
	/// </summary>
	private bool addItems;

	/// <summary>
	/// Set by SendSelectedResources, zeroed by CancelResourcesPressed, passed with the send command
	/// and to RemoveResources.
	/// </summary>
	private int t;
	private int u;
	private List<Artifact> artifacts;
	private List<KeyValuePair<string,PlayerTitanPart>> pieces;

	private void OnDestroy()
	{
		messageObj = null;
		CleanUpUtils.CleanUp(ref playerIcon);
		playerName = null;
		message = null;
		progressTimer = null;
		timerText = null;
		CleanUpUtils.CleanUp(ref btnAdd);
		addedItems = null;
		controller = null;
		rankingController = null;
		player = null;
	}

	/// <summary>
	/// The server fetch and the cooldown button state run only on the alliance-screen path; the
	/// ranking path leaves the button and timer as they were.
	/// </summary>
	public void Init(AlliancePlayer aPlayer, MyAllianceScreen aController, MyAllianceRankingScreen aRankingController = null){
		if(messageObj != null){
			messageObj.SetActive(true);
		}
		message.text = string.Empty;
		player = aPlayer;
		controller = aController;
		rankingController = aRankingController;
		if(null == rankingController)
		{
			addedItems.gameObject.SetActive(false);
			controller.controller.blocker.gameObject.SetActive(true);
			controller.controller.blocker.Init("tid_loading");
			MegaManagerAlliance.Instance.StartGetPlayerInfo(player.id,player.dataHash,CallWhenSuccess,CallWhenFail);
			
			
			// The bar runs from 0.12 to 1.12 because Update adds 0.12 to a 0..1 fraction.
			progressTimer.maxValue = 1.12f;
			// A timestamp of 0 means no cooldown is running.
			int timestamp = ((AlliancesBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE)).itemMessageTS;
			if(timestamp == 0){
				btnAdd.interactable = true;
				progressTimer.gameObject.SetActive(false);
			} else {
				btnAdd.interactable = false;
				progressTimer.gameObject.SetActive(true);
			}

		}
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(aPlayer.icon);
		playerName.text = aPlayer.playerName;
		myAllianceBuildingLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		if(myAllianceBuildingLevel == 0){
			myAllianceBuildingLevel = 1;
		}
	}

	private void UpdateLowestBuilding(){
		// allianceBuildingLevel is set by CallWhenSuccess, so before that reply this reads 0 and
		// becomes 1.
		lowestAllianceBuildingLevel = allianceBuildingLevel;
		if(lowestAllianceBuildingLevel == 0){
			lowestAllianceBuildingLevel = 1;
		}
	}

	private void Update()
	{
		// Runs every frame; the guards return early while managers or UI references are missing.
		int timestamp = Utils.GetTimestamp();
		if(null == PlayerManager.Instance || null == PlayerManager.Instance.player || null == PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE))
		{
			return;
		}
		if(progressTimer == null || progressTimer.gameObject == null){
			return;
		}
		if(btnAdd == null){
			return;
		}
		if(GameDataManager.Instance == null){
			return;
		}
		var myBuilding = (AlliancesBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE);
		// When the cooldown expires, clear it and save so the button stays usable after a reload.
		if(myBuilding.itemMessageTS > 0 && myBuilding.itemMessageTS <= timestamp){
			progressTimer.gameObject.SetActive(false);
			myBuilding.itemMessageTS = 0;
			PlayerManager.Instance.player.SaveData();
			btnAdd.interactable = true;
		}else if(myBuilding.itemMessageTS > 0){
			
			// Example: time 3600, 900 seconds left gives 0.12 + (1 - 0.25) = 0.87 of the 1.12
			// maximum.
			progressTimer.value = 0.12f + ( 1 - ((float)(myBuilding.itemMessageTS - timestamp)/(float)(GameDataManager.Instance.allianceData.sendResources[myAllianceBuildingLevel].time)));
			timerText.text = Utils.SecondsToDHMS(myBuilding.itemMessageTS - timestamp);
			btnAdd.interactable = false;							
		}
	}

	#region MyAlliance delegate functions

	public void CallWhenSuccess(string datas)
	{
		// Builds an EnemyPlayer from the reply only to read the target's alliance building level.
		var jsonInfo = SimpleJSON.JSON.Parse(datas).AsObject;
		var tempPlayer = new EnemyPlayer(jsonInfo);
		tempPlayer.UID = this.player.dataHash;
		this.allianceBuildingLevel = tempPlayer.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		this.controller.controller.blocker.ShowMsg(datas,0f);
	}

	public void CallWhenFail(string data)
	{
		Debug.Log("Fail: " + data);
		controller.controller.blocker.ShowMsg(data,0f);
		// On failure the panel closes.
		CancelPressed();
	}

	#endregion

	public void CancelPressed(){
		if(rankingController != null){
			rankingController.CancelSendPressed();
		} else {
			controller.CancelSendPressed();
		}
	}

	/// <summary>
	/// Empty text stops both branches with an alert and an error sound.
	/// </summary>
	public void SendPressed(){
		if(message.text == string.Empty){
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required"),LocalizationManager.Instance.GetText("tid_message_required_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		if(!addItems){
			if(rankingController != null){
				// The blocker chosen here is the same one the send callbacks use to show the
				// reply.
				if(null != rankingController.rankingPanel)
				{
					rankingController.rankingPanel.blocker.gameObject.SetActive(true);
					rankingController.rankingPanel.blocker.Init("tid_loading");
				}
				else
				{
					rankingController.controller.controller.blocker.gameObject.SetActive(true);
					rankingController.controller.controller.blocker.Init("tid_loading");
				}
			} else {
				controller.controller.blocker.gameObject.SetActive(true);
				controller.controller.blocker.Init("tid_loading");
			}
			var dic = Utils.CreateCommonDictionary("-1");
			dic.Add("head","p2p");
			dic.Add("to",player.id);
			dic.Add("body","text");
			// The text is URL-escaped before it goes into the request dictionary.
			dic.Add("text",WWW.EscapeURL(message.text));
			PVPCommunicationManager.Instance.StartCallService("message","POST",dic,SuccessSendingMsg,CouldntSendMsg);
		}else{
			var myBuilding = (AlliancesBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ALLIANCE);
			// Cooldown end = now + sendResources[level].time; Update disables the button until
			// then.
			myBuilding.itemMessageTS = Utils.GetTimestamp() + GameDataManager.Instance.allianceData.sendResources[myAllianceBuildingLevel].time;
			btnAdd.interactable = false;
			progressTimer.gameObject.SetActive(true);	
			CommandManager.Instance.SendPlayerMessageAlliance(player.id,message.text,pieces,artifacts,t,u);
			RemoveAddedItemsFromPlayer();
			addItems = false;
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"),LocalizationManager.Instance.GetText("tid_message_sent_desc"));
			// The item branch shows no blocker, waits for no reply, and closes at once.
			CancelPressed();
		}
	}

	public void SuccessSendingMsg(SimpleJSON.JSONClass json){
		Debug.Log(json.ToString());
		
		if(null != rankingController)
		{
			if(null != rankingController.rankingPanel)
			{
				rankingController.rankingPanel.blocker.ShowMsg(json.ToString(),0f);
			}
			else
			{
				rankingController.controller.controller.blocker.ShowMsg(json.ToString(),0f);
			}
		}
		else
		{
			controller.controller.blocker.ShowMsg(json.ToString(),0f);
		}
		// Success closes the panel, while CouldntSendMsg leaves it open so the text can be sent
		// again.
		CancelPressed();
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"),LocalizationManager.Instance.GetText("tid_message_sent_desc"));
	}

	public void CouldntSendMsg(string msg){
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		
		if(null != rankingController)
		{
			if(null != rankingController.rankingPanel)
			{
				rankingController.rankingPanel.blocker.ShowMsg(msg,0f);
			}
			else
			{
				rankingController.controller.controller.blocker.ShowMsg(msg,0f);
			}
		}
		else
		{
			controller.controller.blocker.ShowMsg(msg,0f);
		}
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"),LocalizationManager.Instance.GetText("tid_message_not_sent_desc"));
	}

	private void RemoveAddedItemsFromPlayer(){
		// Each selected part is removed by its key.
		foreach(KeyValuePair<string,PlayerTitanPart> p in pieces){
			PlayerManager.Instance.player.RemoveTitanPart(p.Key);
		}
		foreach(Artifact a in artifacts){
			// Each artifact lowers its owned count by one, so a name listed twice lowers it by
			// two; the entry is deleted at 0 or below, and names the player lacks are skipped.
			if(PlayerManager.Instance.player.artifacts.ContainsKey(a.name)){
				PlayerManager.Instance.player.artifacts[a.name] = PlayerManager.Instance.player.artifacts[a.name] - 1;
				if(PlayerManager.Instance.player.artifacts[a.name] <= 0){
					PlayerManager.Instance.player.artifacts.Remove(a.name);
				}
			}
		}
		PlayerManager.Instance.player.RemoveResources(t,u,0, "message", "alliance", false);
		MegaManager.Instance.UpdateTopBar();
		// Saves after the top bar refresh so the stored data matches the shown totals.
		PlayerManager.Instance.player.SaveData();
	}

	public void AddItemsPressed(){
		// This panel is the hook that gets SendSelectedResources or CancelResourcesPressed back
		// from the module.
		PopupManager.Instance.ShowResourcesModule(this);
		UpdateLowestBuilding();
	}

	public void CancelResourcesPressed(){
		addItems = false;
		if(messageObj != null){
			messageObj.SetActive(true);
		}
		addedItems.gameObject.SetActive(false);
		t = 0;
		u = 0;
		// New empty lists, so a later RemoveAddedItemsFromPlayer loops over nothing.
		artifacts = new List<Artifact>();
		pieces = new List<KeyValuePair<string,PlayerTitanPart>>();
	}

	public void SendSelectedResources(int t,int u,List<Artifact> artifacts,List<KeyValuePair<string,PlayerTitanPart>> pieces){
		this.t = t;
		this.u = u;
		this.artifacts = artifacts;
		this.pieces = pieces;
		if(messageObj != null){
			messageObj.SetActive(true);
		}
		// An all-empty selection counts as no attachment and keeps the plain-message branch.
		if(pieces.Count == 0 && artifacts.Count == 0 && t == 0 && u == 0){
			addItems = false;
			addedItems.gameObject.SetActive(false);
		} else {
			addedItems.gameObject.SetActive(true);
			addedItems.Init(pieces,artifacts,t,u);
			addItems = true;
		}
	}

}
