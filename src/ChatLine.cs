using UnityEngine;
using UnityEngine.UI;

// One message of a chat room: sender, text, age and the sender's icon.
public class ChatLine : MonoBehaviour
{
	public Text lblName;
	public Text lblMessage;
	public Text lblTime;
	public PlayerIconChat playerIcon;
	private ChatMessage _message;

	void OnDestroy()
	{
		lblName = null;
		lblMessage = null;
		lblTime = null;
		playerIcon = null;
		_message = null;
	}

	public void Init(ChatMessage msg)
	{
		_message = msg;
		lblName.text = msg.sender;
		lblMessage.text = msg.message;
		playerIcon.Init(this, msg.playerId, msg.playerIconId);
		RefreshTime();
	}

	public void RefreshTime()
	{
		lblTime.text = Utils.SecondsToTimerChat(Utils.GetTimestamp() - _message.ts);
	}

	// Opens the sender's profile tooltip, the one that leads to his hangar or defense.
	public void ShowTooltip()
	{
		ShowOfTooltip tooltip = ChatManager.Instance.chatController.playerTooltip;
		PopupManager.Instance.canvas.gameObject.SetActive(true);
		tooltip.gameObject.SetActive(true);
		tooltip.Init(_message.playerId, _message.playerIconId);
	}
}
