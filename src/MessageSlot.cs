/*
 * A single message row in the message centre. Init reads the message JSON, picks a layout by the
 * "head" and "body" fields, then sets the sender, text, badges and buttons. A flagged variant is
 * used by the alliance news list. CheckForItems sets which action button shows for each body type.
 * The button handlers then act on the stored JSON: joining or accepting into an alliance through
 * the game service, opening the item popup, replying, or showing the sender's tooltip. Claimed
 * rewards are recognised by their "hash" against a JSON array stored in PlayerPrefs under
 * "MessagesClaimed".
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class MessageSlot : MonoBehaviour
{
	public Button btnAccept;
	public Button btnSeeItems;
	public Button btnReply;
	public Image playerIcon;

	public Text lblPlayerName;
	public Text lblMessage;
	public Text lblTime;
	
	public FlagConstructor flag;
	public Image msgTypeImg;
	public Image infoImg;
	
	public Sprite allianceMessageImage;
	public Sprite rewardOrGiftMessageImage;

	public JSONClass data;
	
	public GameObject badgesObj;
	/// <summary>
	/// Reward badges are picked by index, so this array needs at least three entries whenever
	/// badgesObj is set.
	/// </summary>
	public Image[] badges;
	
	private MessagesController controller;
	/// <summary>
	/// Parsed from the "from" field; a missing or non-numeric value reads as 0, which disables the
	/// icon tooltip.
	/// </summary>
	private int playerId;
	private int ts;

	private bool _isRewardMessage = false;

	private void OnDestroy()
	{
		lblPlayerName = null;
		lblMessage = null;
		lblTime = null;
		flag = null;
		data = null;
		controller = null;

		CleanUpUtils.CleanUp(ref btnAccept);
		CleanUpUtils.CleanUp(ref btnSeeItems);
		CleanUpUtils.CleanUp(ref playerIcon);
	}

	public void Awake()
	{
		// Sets the reward sprite only if the flag is already true when Awake runs; Init does not
		// assign that sprite in its reward branch.
		if (_isRewardMessage)
		{
			msgTypeImg.sprite = rewardOrGiftMessageImage;
		}
	}

	public void Init(JSONClass json, MessagesController aController, FlagAlliance flagData = null)
	{
		_isRewardMessage = false;
		controller = aController;
		data = json;
		playerId = json["from"].AsInt;

		Debug.Log(json.ToString());

		// Three layouts: a normal message that has text, a message without text, and an alliance
		// news entry (flagData given), which only sets the flag and text.
		if(flagData == null && data.ContainsKey("text"))
		{
			if(data["head"].Value == "w2p")
			{
				if (data["body"].Value == "reward")
				{
					// Marks this message "claimed" in its own JSON when its hash is in the stored
					// list, so SeeItemsPressed can pass the claimed state on to the items popup.
					if (PlayerPrefs.HasKey("MessagesClaimed"))
					{
						JSONArray claimed = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
						foreach(JSONNode claim in claimed)
						{
							if(claim.Value == data["hash"].Value)
							{
								data["claimed"] = new JSONData(true);
								break;
							}
						}
					}

					// Badge index by reward type: "pvp" shows 0, "alliance" shows 1, any other
					// type shows 2, with only one visible at a time.
					switch (data["type"].Value)
					{
						case "pvp":
							if(badgesObj != null)
							{
								badgesObj.SetActive(true);
								badges[0].gameObject.SetActive(true);
								badges[1].gameObject.SetActive(false);
								badges[2].gameObject.SetActive(false);
							}
						break;
						
						case "alliance":
							if(badgesObj != null)
							{
								badgesObj.SetActive(true);
								badges[0].gameObject.SetActive(false);
								badges[1].gameObject.SetActive(true);
								badges[2].gameObject.SetActive(false);
							}
						break;
						
						default:
							if(badgesObj != null)
							{
								badgesObj.SetActive(true);
								badges[0].gameObject.SetActive(false);
								badges[1].gameObject.SetActive(false);
								badges[2].gameObject.SetActive(true);
							}
						break;
					}

					lblPlayerName.text = LocalizationManager.Instance.GetText("tid_obmelor_name");
					playerIcon.enabled = false;
					infoImg.gameObject.SetActive(false);
					msgTypeImg.gameObject.SetActive(true);
					_isRewardMessage = true;
					
					btnSeeItems.gameObject.SetActive(true);
					btnReply.gameObject.SetActive(false);
					btnAccept.gameObject.SetActive(false);
				}
				else
				{
					lblPlayerName.text = LocalizationManager.Instance.GetText("tid_obmelor_name");
					playerIcon.sprite = SharedImagesManagerEx.Instance.GetObmelorPlayerIcon();
					infoImg.gameObject.SetActive(false);
					msgTypeImg.gameObject.SetActive(false);
				}
			}
			else
			{
				// Player names arrive URL-escaped, in the same way message text is sent.
				lblPlayerName.text = WWW.UnEscapeURL(data.AsObject["name"].Value);
				playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data.AsObject["icon"].AsInt);
				if(data["head"].Value == "p2a")
				{
					infoImg.gameObject.SetActive(true);
					msgTypeImg.gameObject.SetActive(true);
					msgTypeImg.sprite = allianceMessageImage;
				}
				else
				{
					infoImg.gameObject.SetActive(false);
					msgTypeImg.gameObject.SetActive(true);
				}
			}
			
			lblMessage.text = WWW.UnEscapeURL(data.AsObject["text"].Value);
			
			// Reward messages already set their buttons above, so only other bodies go through
			// CheckForItems.
			if(data["body"].Value != "reward")
			{
				CheckForItems();
			}
		}
		else if(flagData == null && !data.ContainsKey("text"))
		{
			lblPlayerName.text = WWW.UnEscapeURL(data.AsObject["name"].Value);
			playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data.AsObject["icon"].AsInt);
			
			CheckForItems();
		}
		else if(flagData != null)
		{
			flag.Init(flagData);
			lblMessage.text = WWW.UnEscapeURL(data.AsObject["text"].Value);
		}
		
		// Runs for every layout, including one whose slot CheckForItems has just marked for
		// destruction, because Unity's Destroy takes effect only at the end of the frame.
		ts = data.AsObject["ts"].AsInt;
		lblTime.text = CustomTime.GetFormatedTimestamp(ts);
	}
	
	public void CheckForItems()
	{
		if(PlayerPrefs.HasKey("MessagesClaimed"))
		{
			JSONArray claimed = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
			foreach(JSONNode claim in claimed)
			{
				if(claim.Value == data["hash"].Value)
				{
					data["claimed"] = new JSONData(true);
					break;
				}
			}
		}
		
		// The layout is chosen by "body": invite and apply show Accept, item shows See Items, text
		// shows Reply, and any other body hides all three buttons.
		if(data["body"].Value == "invite")
		{
			infoImg.gameObject.SetActive(true);
			msgTypeImg.gameObject.SetActive(true);
			msgTypeImg.sprite = allianceMessageImage;
			
			btnAccept.gameObject.SetActive(true);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
			
			lblMessage.text = LocalizationManager.Instance.GetText("tid_i_invite_u");
		}
		else if(data["body"].Value == "apply")
		{
			//Check if the user has permision to see or pprove ggalliance join
			if(GameDataManager.Instance.allianceData.ranks[controller.GetMyRank()].accept)
			{
				infoImg.gameObject.SetActive(true);
				msgTypeImg.gameObject.SetActive(true);
				msgTypeImg.sprite = allianceMessageImage;
				
				btnAccept.gameObject.SetActive(true);
				btnSeeItems.gameObject.SetActive(false);
				btnReply.gameObject.SetActive(false);
				
				lblMessage.text = LocalizationManager.Instance.GetText("tid_i_want_to_join");
			}
			else
			{
				// An application is shown only to members whose rank may accept, and for anyone
				// else the row removes itself.
				Destroy(gameObject);
			}
		}
		else if(data["body"].Value == "item")
		{
			if(data["claimed"].AsBool)
			{
				btnSeeItems.gameObject.SetActive(true);
			}
			else
			{
				btnSeeItems.gameObject.SetActive(true);
			}
			
			infoImg.gameObject.SetActive(true);
			msgTypeImg.gameObject.SetActive(true);
			msgTypeImg.sprite = rewardOrGiftMessageImage;

			btnAccept.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
		}
		else if(data["body"].Value == "text")
		{
			btnAccept.gameObject.SetActive(false);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(true);
			// Reply is disabled on the player's own messages, by comparing the sender id as a
			// string with the logged-in user id.
			btnReply.interactable = playerId.ToString() != ConnectionManager.userID;
			
			// Messages with head "w2p" hide the info image, and only head "p2a" shows the type
			// image.
			infoImg.gameObject.SetActive(data["head"].Value != "w2p");
			msgTypeImg.gameObject.SetActive(data["head"].Value == "p2a");
		}
		else
		{
			btnAccept.gameObject.SetActive(false);
			btnSeeItems.gameObject.SetActive(false);
			btnReply.gameObject.SetActive(false);
		}
	}
	
	public void AcceptPressed()
	{
		if(data["body"].Value == "invite")
		{
			// An alliance id of 0 or less means the player is in no alliance and joins straight
			// away. Otherwise a yes/no popup asks first and calls ProceedAcceptInvite with the
			// answer.
			if(controller.GetMyAlliance() <= 0)
			{
				ProceedAcceptInvite(true);
			}
			else
			{
				PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_title_you_will_change_allaince"), LocalizationManager.Instance.GetText("tid_desc_you_will_change_allaince"), ProceedAcceptInvite);
			}
		}
		else if(data["body"].Value == "apply")
		{
			ProceedApplyAccept();
		}
	}

	/// <summary>
	/// A "no" answer does nothing, and the loading blocker is not shown.
	/// </summary>
	private void ProceedAcceptInvite(bool yes)
	{
		if(yes)
		{
			controller.blocker.gameObject.SetActive(true);
			controller.blocker.Init("tid_loading");

			ObmelorDictionary<string, string> form = Utils.CreateCommonDictionary("-1");
			
			// Joins the alliance id carried in the invite, not the player's own.
			form.Add("alliance", data["alliance"].Value);
			
			StartCoroutine(ConnectionManager.Instance.CallService("alliance/join", "PUT", form, JoinedAfterAccpet, NotJoined, ConnectionManager.SERVICE.GAME));
		}
	}
	
	private void ProceedApplyAccept()
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> form = Utils.CreateCommonDictionary("-1");
		
		// Admits the applicant, who is this message's sender.
		form.Add("member", data["from"].Value);
		
		StartCoroutine(ConnectionManager.Instance.CallService("alliance/accept", "PUT", form, Joined, NotJoined, ConnectionManager.SERVICE.GAME));
	}
	
	#region Accept callbacks
	public void JoinedAfterAccpet(JSONClass json)
	{
		if(MegaManagerAlliance.Instance != null)
		{
			// Reopens the alliance UI on its default screen so it shows the new membership, if
			// that manager is in the scene.
			MegaManagerAlliance.Instance.controller.Init(string.Empty);
		}

		controller.blocker.ShowMsg(json.ToString(), 0f);
		
		Debug.Log(json);

		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_you_joined_alliance_title"), 
		                                     LocalizationManager.Instance.GetText("tid_you_joined_alliance_desc"));
	}

	public void Joined(JSONClass json)
	{
		controller.blocker.ShowMsg(json.ToString(), 0f);
		
		Debug.Log(json);

		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_accepted_title"), 
		                                     string.Format(LocalizationManager.Instance.GetText("tid_player_NAME_accepted_desc"), lblPlayerName.text));
	}
	
	public void NotJoined(string msg)
	{
		Debug.Log(msg);
		
		controller.blocker.ShowMsg(msg, 0f);

		// Picks the popup text by the message type, so one error handler serves both join paths.
		if(data["body"].Value == "invite")
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_you_not_joined_alliance_title"), 
			                                     LocalizationManager.Instance.GetText("tid_you_not_joined_alliance_desc"));
		}
		else if(data["body"].Value == "apply")
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_not_accepted_title"), 
			                                     LocalizationManager.Instance.GetText("tid_player_not_accepted_desc"));
		}
	}
	#endregion
	
	public void SeeItemsPressed()
	{
		Debug.Log(data.ToString());
		
		// System rewards ("reward" body) are labelled GameResource, and player-sent item gifts are
		// labelled Resource.
		RewardType type = data["body"].Value == "reward" ? RewardType.GameResource : RewardType.Resource;
		
		List<PlayerTitanPart> titanParts = new List<PlayerTitanPart>();
		List<Artifact> artifacts = new List<Artifact>();
		List<KeyValuePair<string, int>> itemsDic = new List<KeyValuePair<string, int>>();
		
		if(data["pieces"].AsArray.Count > 0)
		{
			foreach(JSONNode n in data["pieces"].AsArray)
			{	
				PlayerTitanPart _playerTitanPart = new PlayerTitanPart(n.AsObject);
				titanParts.Add(_playerTitanPart);
			}
		}
		
		if(data["artifacts"].AsObject.Count > 0)
		{
			foreach(KeyValuePair<string, JSONNode> ba in data["artifacts"].AsObject)
			{
				int _amount = ba.Value.AsInt;
				// The text before the first '_' in each key is upper-cased and parsed as an
				// ArtifactRarity, so a key "abc_1" with value 2 parses "ABC" and adds two entries.
				// Both entries are the same Artifact instance, and Enum.Parse throws if the prefix
				// names no member.
				string[] _artifact = ba.Key.Split('_');
				
				Artifact _new = new Artifact((ArtifactRarity)System.Enum.Parse(typeof(ArtifactRarity), _artifact[0].ToUpper()));
				
				for(int i = 0; i < _amount; i++)
				{
					artifacts.Add(_new);
				}
			}
		}

		if(data["pilots"].AsObject.Count > 0)
		{
			foreach(KeyValuePair<string, JSONNode> pil in data["pilots"].AsObject)
			{
				itemsDic.Add(new KeyValuePair<string, int>(pil.Key, pil.Value.AsInt));
			}
		}
		
		// Resource amounts are passed in the fixed order u, t, c; a missing field counts as 0.
		int[] resources = { data["resources"].AsObject["u"].AsInt, data["resources"].AsObject["t"].AsInt, data["resources"].AsObject["c"].AsInt };
		
		PopupManager.Instance.ShowItemsShow(null, type, titanParts, artifacts, itemsDic, resources, data["hash"].Value, data["claimed"].AsBool);
	}
	
	public void ReplyPressed()
	{
		// Replies to system ("w2p") messages go to a fixed sender record with id -777 and the
		// localised system name. Other replies go to the original sender, including the id of that
		// sender's alliance.
		if(data["head"].Value == "w2p")
		{
			JSONClass senderData = new JSONClass();
			senderData.Add("id", new JSONData(-777));
			senderData.Add("name", new JSONData(LocalizationManager.Instance.GetText("tid_obmelor_name")));
			senderData.Add("icon", new JSONData(0));
			senderData.Add("alliance", new JSONData(0));

			PopupManager.Instance.ShowSendMessage(senderData);
		}
		else
		{
			JSONClass senderData = new JSONClass();
			senderData.Add("id", new JSONData(playerId));
			senderData.Add("name", new JSONData(data.AsObject["name"].Value));
			senderData.Add("icon", new JSONData(data.AsObject["icon"].AsInt));
			senderData.Add("alliance", new JSONData(data["alliance"].AsObject["id"].AsInt));

			PopupManager.Instance.ShowSendMessage(senderData);
		}
	}
	
	public void PlayerIconPressed()
	{
		// An id of 0 means no numeric sender, so no tooltip is opened.
		if(playerId != 0)
		{
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			PopupManager.Instance.ShowOffTooltip(playerId, data.AsObject["icon"].AsInt);
		}
	}
}
