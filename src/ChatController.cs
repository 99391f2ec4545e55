/*
 * Keeps unread message counts per room while the window is closed, and shows their sum on a badge.
 * Opening the window clears the counts. Init fills both rooms, sets the alliance tab and the
 * badge. Refresh fills again only the room whose name matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The chat window of the main menu: a global and an alliance room, and the unread count while it is closed.
public class ChatController : MonoBehaviour
{
	public bool opened;
	public GameObject chatWindow;
	public RoomChatPanel globalRoom;
	public RoomChatPanel allianceRoom;
	public Toggle allianceToggle;
	public GameObject unreadObj;
	public Text lblUnread;
	public ShowOfTooltip playerTooltip;
	private Dictionary<string, int> _unread = new Dictionary<string, int>();

	void OnDestroy()
	{
		chatWindow = null;
		globalRoom = null;
		allianceRoom = null;
		allianceToggle = null;
		unreadObj = null;
		lblUnread = null;
		playerTooltip = null;
	}

	public void Init()
	{
		globalRoom.Init(ChatManager.globalRoomName);
		allianceRoom.Init("alliance");
		if (PlayerManager.Instance.player != null)
			SetFactionData();
		chatWindow.SetActive(opened);
		RefreshUnread();
	}

	public void Refresh(string room)
	{
		if (room == globalRoom.roomName)
			globalRoom.Init(room);
		else if (room == allianceRoom.roomName)
			allianceRoom.Init(room);
	}

	public void AddMessage(string room)
	{
		// Messages that arrive while the window is open are not counted.
		if (opened)
			return;
		int count;
		// TryGetValue leaves count at 0 for a room not yet seen, so the first message gives 1.
		_unread.TryGetValue(room, out count);
		_unread[room] = count + 1;
		RefreshUnread();
	}

	public void ResetUnreadMessages(string room)
	{
		_unread[room] = 0;
		RefreshUnread();
	}

	public void SetFactionData()
	{
		// A null or empty alliance name turns the alliance tab off.
		allianceToggle.interactable = !string.IsNullOrEmpty(PlayerManager.Instance.player.allianceName);
	}

	public void MainPressed()
	{
		opened = !opened;
		chatWindow.SetActive(opened);
		if (opened)
		{
			_unread.Clear();
			RefreshUnread();
		}
	}

	private void RefreshUnread()
	{
		int total = 0;
		// The badge shows the sum: for example, 2 global and 3 alliance messages show 5, and a
		// total of 0 hides the badge.
		foreach (int count in _unread.Values)
			total += count;
		unreadObj.SetActive(total > 0);
		lblUnread.text = total.ToString();
	}
}
