/*
 * Lets the player post a text message to their own alliance. Init must run first, because
 * SendPressed reaches the controller's blocker. The request goes through PVPCommunicationManager,
 * and the reply or error is shown in that blocker.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageCenterSendMessagePanel : MonoBehaviour
{
	public InputField inputMsg;
	
	private MessagesController controller;

	private void OnDestroy()
	{
		controller = null;
		inputMsg = null;
	}

	public void Init(MessagesController aController)
	{
		controller = aController;
		inputMsg.text = string.Empty;
	}

	public void SendPressed()
	{
		// Only an exactly empty field is rejected; text made only of spaces is sent.
		if(inputMsg.text == string.Empty)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required_alliance"), 
			                                     LocalizationManager.Instance.GetText("tid_message_required_alliance_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			
			return;
		}

		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> form = Utils.CreateCommonDictionary("-1");
		
		// The type fields: "p2a" as head, the player's alliance id as recipient, "text" as body.
		// MessageSlot reads back these same head and body values.
		form.Add("head", "p2a");
		form.Add("to", PlayerManager.Instance.player.allianceId.ToString());
		form.Add("body", "text");
		// The text is URL-escaped before sending, and MessageSlot unescapes it again for display.
		form.Add("text", WWW.EscapeURL(inputMsg.text));

        PVPCommunicationManager.Instance.StartCallService("message", "POST", form, SuccessSendingMsg, CouldntSendMsg);
    }

	public void SuccessSendingMsg(SimpleJSON.JSONClass json)
	{
		// The input is cleared only on success, so after a failure the typed text stays for a
		// retry.
		inputMsg.text = string.Empty;

		Debug.Log(json.ToString());
		
		controller.blocker.ShowMsg(json.ToString(), 0f);
	}
	
	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg, 0f);
	}
}
