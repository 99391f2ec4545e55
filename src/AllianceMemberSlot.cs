/*
 * Shows one alliance member row, or an invite row, in MyAllianceScreen's list and runs the member
 * actions on it. Init fills name, power, rank label and icon, sets which rank buttons work, and
 * sets edit rights from the viewing user's rank. EditStart and EditEnd switch the row between its
 * normal and edit button sets. Kick and rank changes block the screen, send a PUT to the alliance
 * service with the member id, and on reply update the local rank, refresh the controller's slots
 * and show a popup. Failures show their message on the same blocker.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AllianceMemberSlot : MonoBehaviour
{
	public GameObject all;

	public LayoutElement layout;
	public Image imgPower;
	public Text lblFlags;
	public Text lblRank;
	public Text lblName;
	public Image imgIcon;

	public GameObject btnsLevel0;
	public GameObject btnsLevel1;
	public GameObject btnsLevel2;
	public Button btnInfo;
	public Button btnSend;
	public Button btnUp;
	public Button btnDown;
	public Button btnKick;

	/// <summary>
	/// True only when the viewer's rank grants rank editing and the row is not the viewer's own.
	/// </summary>
	[HideInInspector]
	public bool canEdit;

	private AlliancePlayer player;

	private MyAllianceScreen controller;

	private AlliancePlayer userPlayer;

	private Graphic[] allUIElements;

	private bool invite;

	public void Init(AlliancePlayer aPlayer, AlliancePlayer aUserPlayer, bool last, MyAllianceScreen aController, bool inviteSlot = false)
	{
		if (inviteSlot)
		{
			// Invite rows leave player, controller and allUIElements unset; GetPower, EditStart
			// and EditEnd check invite first, while the other member handlers read player and need
			// a member row.
			invite = inviteSlot;
			all.SetActive(false);
			btnsLevel0.SetActive(true);
			btnsLevel1.SetActive(false);
			btnsLevel2.SetActive(false);
			layout.preferredHeight = 300;
		}
		else
		{
			// Cached once for BlackOut.
			allUIElements = this.gameObject.GetComponentsInChildren<Graphic>();
			userPlayer = aUserPlayer;
			player = aPlayer;
			controller = aController;
			all.SetActive(true);
			btnsLevel1.SetActive(true);
			lblName.text = player.playerName;
			lblFlags.text = player.power.ToString();
			UpdateRank();
			imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);
			ManageButtons();
			// Member rows keep their layout height unless last in the list, which gets 35; invite
			// rows get 300.
			if (last)
				layout.preferredHeight = 35;
			UpdatePermissions();
		}
	}

	public int GetPower()
	{
		if (invite)
			return 0;
		else
			return player.power;
	}

	private void UpdatePermissions()
	{
		// The ranks table is indexed by the viewer's rank number.
		canEdit = GameDataManager.Instance.allianceData.ranks[userPlayer.rank].ranks && userPlayer.id != player.id;
		btnSend.gameObject.SetActive(userPlayer.id != player.id);
	}

	private void UpdateRank()
	{
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());
		switch ((PlayerTidRanks)player.rank)
		{
			case PlayerTidRanks.CAPTAIN:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
				break;
			case PlayerTidRanks.TREASURER:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
				break;
			case PlayerTidRanks.COMMITTEE:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
				break;
			case PlayerTidRanks.MEMBER:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
				break;
		}
	}

	private void ManageButtons()
	{
		// Lower rank numbers are higher ranks: CAPTAIN cannot move up, MEMBER cannot move down,
		// ranks in between can move both ways.
		if (player.rank == (int)PlayerTidRanks.CAPTAIN)
		{
			btnUp.interactable = false;
			btnDown.interactable = true;
		}
		else if (player.rank == (int)PlayerTidRanks.MEMBER)
		{
			btnUp.interactable = true;
			btnDown.interactable = false;
		}
		else
		{
			btnUp.interactable = true;
			btnDown.interactable = true;
		}
	}

	public void BlackOut(bool isOn)
	{
		foreach (Graphic element in allUIElements)
		{
			Color color;
			// Only alpha changes: 0.5 dims, 1 restores, and RGB is kept.
			color = new Color(element.color.r, element.color.g, element.color.b, isOn ? 0.5f : 1);
			element.color = color;
		}
	}

	public void InvitePressed()
	{
		PopupManager.Instance.ShowPopupInvitePlayer(string.Empty);
	}

	public void InfoPressed()
	{
		// Call info popup
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		// The string id is parsed as an int, so a non-numeric id throws FormatException.
		PopupManager.Instance.ShowOffTooltip(int.Parse(player.id), player.icon);
	}

	public void SendPressed()
	{
		controller.SendPressed(player);
	}

	public void EditStart()
	{
		if (invite)
			return;
		imgPower.gameObject.SetActive(false);
		btnsLevel1.SetActive(false);
		btnsLevel2.SetActive(true);
	}

	public void EditEnd()
	{
		if (invite)
			return;
		imgPower.gameObject.SetActive(true);
		btnsLevel1.SetActive(true);
		btnsLevel2.SetActive(false);
	}

	public void KickPressed()
	{
		PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_sure_to_kick"), LocalizationManager.Instance.GetText("tid_sure_to_kick_desc"), ConfirmedKick);
	}

	public void ConfirmedKick(bool yes)
	{
		if (yes)
		{
			// The blocker stays up until the reply; KickDone or NotDone then shows the reply text
			// on it.
			controller.controller.blocker.gameObject.SetActive(true);
			ObmelorDictionary<string, string> dic = Utils.CreateCommonDictionary("-1");
			dic.Add("member", player.id);
			MegaManagerAlliance.Instance.StartCallService("alliance/kick", "PUT", dic, KickDone, NotDone);
		}
	}

	public void KickDone(SimpleJSON.JSONClass json)
	{
		Debug.Log(json);
		// True marks a removal; rank changes pass false with the member's previous rank.
		controller.RefreshPlayersSlots(player, player.rank, true);
		controller.controller.blocker.ShowMsg(json.ToString(), 0);
		PopupManager.Instance.ShowPopupPlayerKicked(player.playerName, player.icon);
	}

	public void UpPressed()
	{
		// Checks the capacity of the target rank before sending; e.g. target maxPlayers 2 with 2
		// already there shows the limit alert and sends nothing.
		if (GameDataManager.Instance.allianceData.ranks[player.rank - 1].maxPlayers <= controller.GetPlayersNumberInRank(player.rank - 1))
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_max_players_title"), LocalizationManager.Instance.GetText("tid_max_players_desc"), null);
			return;
		}
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> dic = Utils.CreateCommonDictionary("-1");
		dic.Add("member", player.id);
		// The request carries the target rank number, not a step.
		dic.Add("rank", (player.rank - 1).ToString());
		MegaManagerAlliance.Instance.StartCallService("alliance/rank", "PUT", dic, RankUpDone, NotDone);
	}

	public void DownPressed()
	{
		if (GameDataManager.Instance.allianceData.ranks[player.rank + 1].maxPlayers <= controller.GetPlayersNumberInRank(player.rank + 1))
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_max_players_title"), LocalizationManager.Instance.GetText("tid_max_players_desc"), null);
			return;
		}
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> dic = Utils.CreateCommonDictionary("-1");
		dic.Add("member", player.id);
		dic.Add("rank", (player.rank + 1).ToString());
		MegaManagerAlliance.Instance.StartCallService("alliance/rank", "PUT", dic, RankDownDone, NotDone);
	}

	public void RankUpDone(SimpleJSON.JSONClass json)
	{
		Debug.Log(json);
		// The local rank changes only after the server confirms. The buttons and label are then
		// redrawn, and rank + 1 tells the controller which rank the member left.
		player.rank -= 1;
		ManageButtons();
		UpdateRank();
		controller.RefreshPlayersSlots(player, player.rank + 1, false);
		controller.controller.blocker.ShowMsg(json.ToString(), 0);
		PopupManager.Instance.ShowPopupPlayerPromoted(player.playerName, player.icon, player.rank);
	}

	public void RankDownDone(SimpleJSON.JSONClass json)
	{
		Debug.Log(json);
		// Mirrors RankUpDone; rank - 1 is the rank the member left.
		player.rank += 1;
		ManageButtons();
		UpdateRank();
		controller.RefreshPlayersSlots(player, player.rank - 1, false);
		controller.controller.blocker.ShowMsg(json.ToString(), 0);
		PopupManager.Instance.ShowPopupPlayerPromoted(player.playerName, player.icon, player.rank);
	}

	/// <summary>
	/// Shared failure handler for kick and both rank changes.
	/// </summary>
	public void NotDone(string msg)
	{
		Debug.Log(msg);
		controller.controller.blocker.ShowMsg(msg, 0);
	}
}
