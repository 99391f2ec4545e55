/*
 * Shows the local player's alliance: its name, level, relics, flag, the summed power of its
 * members and one slot per member grouped by rank, followed by an invite slot. Init resets the
 * panels and calls GetAllianceInfo, which passes control straight to GotAlliance. GotAlliance
 * reads the alliance JSON shared by MegaManagerAlliance's controller, copies the alliance name,
 * flag and id onto the player and calls UpdateScreen. UpdateScreen builds playersRanks and the
 * four rank arrays from that JSON, spawns the slots, and reapplies edit mode and permissions.
 * RefreshPlayersSlots applies one member's rank change or removal to playersRanks and rebuilds the
 * slots without rereading the JSON, so it must only run after UpdateScreen has created
 * playersRanks and slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using SimpleJSON;

public class MyAllianceScreen : MonoBehaviour {

	public Text lblAllianceName;
	public Text lblLevel;
	public Text lblFlags;
	public Text lblRelics;
	public Button btnEditAlliance;
	public Button btnLeaveAlliance;
	public Button btnWriteMessage;
	public Button btnEdit;
	public UILocalization btnEditUILocalization;
	public FlagConstructor3D flag3D;
	public GameObject playersGrid;
	public AllianceSendMessagePanel allianceMessage;
	public GameObject myPanelHeader;
	public AlliancePlayerSendMessagePanel alliancePlayerMessage;
	public GameObject memberSlot;

	public AllianceTooltipHangarDefense tooltipHangarDefense;

	/// <summary>
	/// The local user's entry; MakePlayersList overwrites its rank from the JSON, and that rank
	/// selects the permission row used by UpdatePermissions and EditAlliancePressed.
	/// </summary>
	private AlliancePlayer player;
	[HideInInspector]public MyAlliancePanel controller;
	private JSONClass allianceInfo;
	private FlagAlliance flagObject;
	/// <summary>
	/// Pairs of player id and rank, kept sorted ascending by rank; slot order and the lastSection
	/// flags follow this order.
	/// </summary>
	private List<KeyValuePair<string, int>> playersRanks;
	private List<AllianceMemberSlot> slots;
	/// <summary>
	/// Player ids per rank 1 to 4; first taken from the JSON, later rebuilt from playersRanks by
	/// RebuildRankArrays.
	/// </summary>
	private JSONArray arr1,arr2,arr3,arr4;
	/// <summary>
	/// Kept across slot rebuilds, so UpdateScreen and RefreshPlayersSlots call StartEditMode or
	/// EndEditMode again on the new slots.
	/// </summary>
	private bool inEditMode = false;

	/// <summary>
	/// CleanSlots runs first so slots from an earlier Init are destroyed; GetAllianceInfo completes
	/// synchronously, so the screen is filled before the panel toggles below run.
	/// </summary>
	public void Init(AlliancePlayer aPlayer, MyAlliancePanel aController)
	{
		btnEditAlliance.gameObject.SetActive(false);
		CleanSlots();
		controller = aController;
		player = aPlayer;
		flag3D.gameObject.SetActive(false);
		GetAllianceInfo(player.alliance);
		playersGrid.SetActive(true);
		allianceMessage.gameObject.SetActive(false);
		myPanelHeader.SetActive(true);
		alliancePlayerMessage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Drops every reference; buttons, the ranks list and the slot list go through CleanUpUtils,
	/// the rest are set to null.
	/// </summary>
	void OnDestroy()
	{
		lblAllianceName = null;
		lblLevel = null;
		lblFlags = null;
		lblRelics = null;
		btnEditUILocalization = null;
		flag3D = null;
		CleanUpUtils.CleanUp(ref btnEditAlliance);        
		CleanUpUtils.CleanUp(ref btnLeaveAlliance);
        CleanUpUtils.CleanUp(ref btnWriteMessage);
        CleanUpUtils.CleanUp(ref btnEdit);
		playersGrid = null;
		allianceMessage = null;
		myPanelHeader = null;
		alliancePlayerMessage = null;
		memberSlot = null;
		tooltipHangarDefense = null;
		player = null;
		controller = null;
		allianceInfo = null;
		flagObject = null;
		CleanUpUtils.CleanUpSimple<KeyValuePair<string, int>>(ref playersRanks);
		CleanUpUtils.CleanUp<AllianceMemberSlot>(ref slots);
		arr1 = null;
		arr2 = null;
		arr3 = null;
		arr4 = null;
	}

	public int GetCurrentAlliance()
	{
		return player.alliance;
	}

	/// <summary>
	/// Counts come from arr1 to arr4, which RebuildRankArrays keeps in step with playersRanks; any
	/// rank other than 1 to 4 returns 0.
	/// </summary>
	public int GetPlayersNumberInRank(int rank)
	{
		switch(rank)
		{
			case 1:
				return arr1.Count;
			case 2:
				return arr2.Count;
			case 3:
				return arr3.Count;
			case 4:
				return arr4.Count;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Destroys the slot GameObjects but leaves the list in place; PopulateMembers later replaces
	/// it. Does nothing before the first PopulateMembers.
	/// </summary>
	public void CleanSlots()
	{
		if(slots == null)
			return;
		
		foreach(AllianceMemberSlot a in slots)
		{
			Destroy(a.gameObject);
		}
	}

	/// <summary>
	/// Orders ascending by rank number, so rank 1 comes first; List.Sort is not stable, so members
	/// of equal rank may change order between sorts.
	/// </summary>
	int CompareRanks(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		if (a.Value > b.Value)
			return 1;
		else if (a.Value < b.Value)
			return -1;
		else
			return 0;
	}

	/// <summary>
	/// With remove, the first entry with aPlayer's id is dropped. Otherwise the entry changes only
	/// if its stored rank equals oldRank. Example: member "x" stored as rank 3, called with oldRank
	/// 3 and aPlayer.rank 2, becomes ("x", 2); sorting moves it into the rank 2 block and arr2
	/// gains "x".
	/// </summary>
	public void RefreshPlayersSlots(AlliancePlayer aPlayer, int oldRank, bool remove = false)
	{
		if(remove)
		{
			for (int i = 0; i < playersRanks.Count; i ++)
			{
				if(playersRanks[i].Key == aPlayer.id)
				{
					playersRanks.RemoveAt(i);
					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < playersRanks.Count; i ++)
			{
				if(playersRanks[i].Key == aPlayer.id)
				{
					if(playersRanks[i].Value == oldRank)
					{
						playersRanks[i] = new KeyValuePair<string, int>(aPlayer.id, aPlayer.rank);
						break;
					}
				}
			}
		}		
	
		// Re-sorting keeps each rank in one contiguous block, which the lastSection test in
		// PopulateMembers relies on.
		playersRanks.Sort(CompareRanks);
		RebuildRankArrays();

		// Destroys every old slot, the invite slot included, before PopulateMembers creates a new
		// list.
		foreach(AllianceMemberSlot s in slots)
		{
			Destroy(s.gameObject);
		}
		PopulateMembers();
		if(inEditMode)
			StartEditMode();
		else
			EndEditMode();
		UpdatePermissions();
		UpdatePower();
	}

	/// <summary>
	/// Entries whose rank is outside 1 to 4 stay in playersRanks but land in none of the arrays.
	/// </summary>
	private void RebuildRankArrays()
	{
		arr1 = new JSONArray();
		arr2 = new JSONArray();
		arr3 = new JSONArray();
		arr4 = new JSONArray();
		foreach(KeyValuePair<string, int> pair in playersRanks)
		{
			switch(pair.Value)
			{
				case 1: arr1.Add(pair.Key); break;
				case 2: arr2.Add(pair.Key); break;
				case 3: arr3.Add(pair.Key); break;
				case 4: arr4.Add(pair.Key); break;
			}
		}
	}

	/// <summary>
	/// Reads the rights of the local player's rank. With the name or alliance right, btnEdit is
	/// shown and btnEditAlliance only while editing; without either, btnEditAlliance is hidden and
	/// btnEdit is hidden too unless the ranks right is set, in which case its state is left
	/// unchanged.
	/// </summary>
	private void UpdatePermissions()
	{
		AllianceRanksData allianceRank = GameDataManager.Instance.allianceData.ranks[player.rank];
		if(allianceRank.name || allianceRank.alliance)
		{
			if(inEditMode)
				btnEditAlliance.gameObject.SetActive(true);
			else
				btnEditAlliance.gameObject.SetActive(false);
			btnEdit.gameObject.SetActive(true);
		}
		else
		{
			btnEditAlliance.gameObject.SetActive(false);
			if(!allianceRank.ranks)
				btnEdit.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// MakePlayersList must run first because PopulateMembers needs playersRanks and
	/// UpdatePermissions needs the player's rank; UpdatePower comes last because it sums over the
	/// new slots.
	/// </summary>
	public void UpdateScreen()
	{
		MakePlayersList();
		PopulateMembers();
		if(inEditMode)
			StartEditMode();
		else
			EndEditMode();
		UpdatePermissions();
		lblAllianceName.text = allianceInfo["alliance"].AsObject["name"].Value;
		lblLevel.text = allianceInfo["alliance"].AsObject["level"].Value;
		lblRelics.text = allianceInfo["alliance"].AsObject["wonders"].Value;
		flagObject = new FlagAlliance(allianceInfo["alliance"].AsObject["flag"].Value);
		flag3D.gameObject.SetActive(true);
		flag3D.Init(flagObject);
		UpdatePower();
	}

	/// <summary>
	/// Sums GetPower over every slot, the invite slot included, and shows the total in lblFlags.
	/// </summary>
	private void UpdatePower()
	{
		int power = 0;
		foreach(AllianceMemberSlot a in slots)
		{
			power += a.GetPower();
		}
		lblFlags.text = power.ToString();
	}

	/// <summary>
	/// Adds pairs rank by rank from 1 to 4, then sets the local player's rank from the first rank
	/// array holding ConnectionManager.userID, and finally sorts the list.
	/// </summary>
	private void MakePlayersList()
	{
		playersRanks = new List<KeyValuePair<string, int>>();
		arr1 = allianceInfo["alliance"].AsObject["rank_1"].AsArray;
		arr2 = allianceInfo["alliance"].AsObject["rank_2"].AsArray;
		arr3 = allianceInfo["alliance"].AsObject["rank_3"].AsArray;
		arr4 = allianceInfo["alliance"].AsObject["rank_4"].AsArray;
		foreach(JSONNode j in arr1)
		{
			playersRanks.Add(new KeyValuePair<string, int>(j.Value, 1));
		}
		foreach(JSONNode j in arr2)
		{
			playersRanks.Add(new KeyValuePair<string, int>(j.Value, 2));
		}
		foreach(JSONNode j in arr3)
		{
			playersRanks.Add(new KeyValuePair<string, int>(j.Value, 3));
		}
		foreach(JSONNode j in arr4)
		{
			playersRanks.Add(new KeyValuePair<string, int>(j.Value, 4));
		}
		// rank_1 is checked first, so an id listed under several ranks gets the lowest rank
		// number.
		if(allianceInfo["alliance"].AsObject["rank_1"].AsArray.Contains(ConnectionManager.userID))
		{
			player.rank = 1;
		}
		else
		if(allianceInfo["alliance"].AsObject["rank_2"].AsArray.Contains(ConnectionManager.userID))
		{
			player.rank = 2;
		}
		else
		if(allianceInfo["alliance"].AsObject["rank_3"].AsArray.Contains(ConnectionManager.userID))
		{
			player.rank = 3;
		}
		else
		if(allianceInfo["alliance"].AsObject["rank_4"].AsArray.Contains(ConnectionManager.userID))
		{
			player.rank = 4;
		}
		else
		{
			// No rank array holds the user, so the alliance manager is reinitialised; the player
			// list is still sorted and used afterwards.
			UserPlayerNoLongerInThisAlliance();
		}
		playersRanks.Sort(CompareRanks);
	}

	/// <summary>
	/// Shows the loading blocker and restarts MegaManagerAlliance through its Init.
	/// </summary>
	void UserPlayerNoLongerInThisAlliance()
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		MegaManagerAlliance.Instance.Init();
	}

	/// <summary>
	/// Clones the memberSlot template once per pair, copying its parent and local transform, and
	/// fills an AlliancePlayer from allianceInfo["players"][id] with the rank taken from the pair.
	/// </summary>
	private void PopulateMembers()
	{
		slots = new List<AllianceMemberSlot>();
        int i = 0;
		foreach(KeyValuePair<string, int> pair in playersRanks)
		{
            GameObject aSlot = ObjectsInstantiator.LoadObject(memberSlot);
			aSlot.transform.SetParent(memberSlot.transform.parent);
			aSlot.transform.localScale = memberSlot.transform.localScale;
			aSlot.transform.localRotation = memberSlot.transform.localRotation;
			aSlot.transform.localPosition = memberSlot.transform.localPosition;
			aSlot.SetActive(true);
			AlliancePlayer newP = new AlliancePlayer();
			newP.alliance = allianceInfo["players"].AsObject[pair.Key].AsObject["alliance"].AsInt;
			newP.id = pair.Key;
			newP.mapHash = allianceInfo["players"].AsObject[pair.Key].AsObject["map"].Value;
			newP.dataHash = allianceInfo["players"].AsObject[pair.Key].AsObject["data"].Value;
			newP.icon = allianceInfo["players"].AsObject[pair.Key].AsObject["icon"].AsInt;
			newP.playerName = allianceInfo["players"].AsObject[pair.Key].AsObject["name"].Value;
			newP.power = allianceInfo["players"].AsObject[pair.Key].AsObject["power"].AsInt;
			newP.rank = pair.Value;
            // True for the last member or when the next entry has a higher rank number. Example:
            // ranks [1, 2, 2, 3] give true, false, true, true.
            bool lastSection = i >= playersRanks.Count - 1 || (i < playersRanks.Count - 1 && playersRanks[i+1].Value > pair.Value);
			AllianceMemberSlot slot = aSlot.GetComponent<AllianceMemberSlot>();
			slot.Init(newP, player, lastSection, this);
			slots.Add(slot);
            i++;
		}
        // The invite slot is added after all members, so it is always the last entry in slots.
        CreateInviteSlot();
	}

    void CreateInviteSlot()
    {
        GameObject aSlot = ObjectsInstantiator.LoadObject(memberSlot);
        aSlot.transform.SetParent(memberSlot.transform.parent);
        aSlot.transform.localScale = memberSlot.transform.localScale;
        aSlot.transform.localRotation = memberSlot.transform.localRotation;
        aSlot.transform.localPosition = memberSlot.transform.localPosition;
        aSlot.SetActive(true);
        AllianceMemberSlot slot = aSlot.GetComponent<AllianceMemberSlot>();
        // Passes no players and a final true flag; being in slots, it also receives the edit calls
        // and the power sum.
        slot.Init(null, null, false, this, true);
        slots.Add(slot);
    }

	/// <summary>
	/// Ignores the alliance argument and makes no request; GotAlliance ignores the empty JSON
	/// passed to it.
	/// </summary>
	private void GetAllianceInfo(int alliance)
	{
        GotAlliance(new JSONClass());
	}

	/// <summary>
	/// Takes its data from the controller's shared alliance info rather than from json, and stores
	/// it on PlayerManager's player before the screen is drawn.
	/// </summary>
	public void GotAlliance(JSONClass json)
	{
		allianceInfo = MegaManagerAlliance.Instance.controller.allianceInfoShared;
		PlayerManager.Instance.player.allianceName = allianceInfo["alliance"].AsObject["name"].Value;
		PlayerManager.Instance.player.allianceFlag = new FlagAlliance(allianceInfo["alliance"].AsObject["flag"].Value);
		PlayerManager.Instance.player.allianceId = allianceInfo["alliance"].AsObject["alliance"].AsInt;
		PlayerManager.Instance.player.allianceInfo = allianceInfo;
		UpdateScreen();
	}

	public void DidntGetAlliance(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg);
	}

	/// <summary>
	/// Switches between the alliance message panel and the player grid; the message panel is
	/// initialised only when it opens.
	/// </summary>
	public void WriteAllianceMessagePressed()
	{
		if(allianceMessage.gameObject.activeSelf)
		{
			allianceMessage.gameObject.SetActive(false);
			playersGrid.SetActive(true);
		}
		else
		{
			allianceMessage.gameObject.SetActive(true);
			playersGrid.SetActive(false);
			allianceMessage.Init(this);
		}
	}

	/// <summary>
	/// Prefills AllianceCreateData from the current info for a PUT edit. applyToJoin is the inverse
	/// of "open", which Boolean.Parse reads as true or false and throws FormatException for any
	/// other text; changeName is the name right of the player's rank.
	/// </summary>
	public void EditAlliancePressed()
	{
		AllianceCreateData allianceCreateData = new AllianceCreateData();
        allianceCreateData.id = allianceInfo["alliance"].AsObject["alliance"].Value;
		allianceCreateData.allianceName = allianceInfo["alliance"].AsObject["name"].Value;
		allianceCreateData.motto = allianceInfo["alliance"].AsObject["motto"].Value;
		allianceCreateData.flag = new FlagAlliance(allianceInfo["alliance"].AsObject["flag"].Value);
		allianceCreateData.method = "PUT";
        allianceCreateData.applyToJoin = !Boolean.Parse(allianceInfo["alliance"].AsObject["open"].Value);
		allianceCreateData.changeName = GameDataManager.Instance.allianceData.ranks[player.rank].name;
		allianceCreateData.language = allianceInfo["alliance"].AsObject["lang"].AsInt;
		MegaManagerAlliance.Instance.controller.GoToCreateFindFromMyAlliance(allianceCreateData);
	}

	public void LeavePressed()
	{
		// The answer goes to ConfirmedLeaveAlliance.
		PopupManager.Instance.ShowYesNoPopup(LocalizationManager.Instance.GetText("tid_sure_to_leave_alliance"), LocalizationManager.Instance.GetText("tid_sure_to_leave_alliance_desc"), ConfirmedLeaveAlliance);
	}

	/// <summary>
	/// On yes, shows the blocker and sends alliance/leave as PUT with the alliance id; LeavedDone
	/// or DidntLeaved receives the result.
	/// </summary>
	public void ConfirmedLeaveAlliance(bool yes)
	{
		if(yes)
		{
			controller.blocker.gameObject.SetActive(true);
			controller.blocker.Init("tid_loading");
			ObmelorDictionary<string,string> parameters = Utils.CreateCommonDictionary("-1");
			parameters.Add("alliance", player.alliance.ToString());
			MegaManagerAlliance.Instance.StartCallService("alliance/leave", "PUT", parameters, LeavedDone, DidntLeaved);
		}
	}

	/// <summary>
	/// Clears the player's alliance name, flag and id, reinitialises chat, then switches to the
	/// create or find screen.
	/// </summary>
	public void LeavedDone(JSONClass json)
	{
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString());
		PlayerManager.Instance.player.allianceName = null;
		PlayerManager.Instance.player.allianceFlag = null;
		PlayerManager.Instance.player.allianceId = 0;
		ChatManager.Instance.Init();
		MegaManagerAlliance.Instance.controller.GoToCreateFind();
	}

	public void DidntLeaved(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg);
	}

	/// <summary>
	/// Hides the grid, header and alliance message panel and opens the per-player message panel;
	/// CancelSendPressed reverses this.
	/// </summary>
	public void SendPressed(AlliancePlayer aPlayer)
	{
		playersGrid.gameObject.SetActive(false);
		allianceMessage.gameObject.SetActive(false);
		myPanelHeader.SetActive(false);
		alliancePlayerMessage.gameObject.SetActive(true);
		alliancePlayerMessage.Init(aPlayer, this);
	}

	public void CancelSendPressed()
	{
		playersGrid.gameObject.SetActive(true);
		allianceMessage.gameObject.SetActive(false);
		myPanelHeader.SetActive(true);
		alliancePlayerMessage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Flips inEditMode and applies the new state to the button and slots.
	/// </summary>
	public void EditPressed()
	{
		inEditMode = !inEditMode;
		if(!inEditMode)
		{
			EndEditMode();
		}
		else
		{
			StartEditMode();
		}
	}

	/// <summary>
	/// Shows btnEditAlliance first, then UpdatePermissions hides it again if the rank lacks the
	/// name and alliance rights; only slots whose canEdit is set enter editing.
	/// </summary>
	private void StartEditMode()
	{
		btnEditAlliance.gameObject.SetActive(true);
		foreach(AllianceMemberSlot a in slots)
		{
			if(a.canEdit)
			{
				a.EditStart();
			}
		}
		btnEditUILocalization.SetNewTid("tid_finish_editing");
		UpdatePermissions();
	}

	/// <summary>
	/// EditEnd is called on every slot, whether or not it could edit.
	/// </summary>
	private void EndEditMode()
	{
		btnEditAlliance.gameObject.SetActive(false);
		foreach(AllianceMemberSlot a in slots)
		{
			a.EditEnd();
		}
		btnEditUILocalization.SetNewTid("tid_start_editing");
	}
}
