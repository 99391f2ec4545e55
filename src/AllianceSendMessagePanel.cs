/*
 * Writes one text message to the whole current alliance. SendPressed checks for empty text, shows
 * the blocker and posts a "p2a" message to the current alliance id. It then returns through the
 * controller at once, and the callbacks later show the result popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ObmelorConstants;
using ObmelorCommon;

public class AllianceSendMessagePanel : MonoBehaviour {

	private MyAllianceScreen controller;
	public InputField inputMsg;

	private void OnDestroy()
	{
		controller = null;
		inputMsg = null;
	}

	public void Init(MyAllianceScreen aController){
		controller = aController;
		inputMsg.text = string.Empty;
	}

	public void CancelPressed(){
		// Both cancel and send go back through WriteAllianceMessagePressed on the controller.
		controller.WriteAllianceMessagePressed();
	}

	public void SendPressed(){
		if(inputMsg.text == string.Empty){
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_required_alliance"),LocalizationManager.Instance.GetText("tid_message_required_alliance_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		
		controller.controller.blocker.gameObject.SetActive(true);
		controller.controller.blocker.Init("tid_loading");
		ObmelorDictionary<string,string> dic = Utils.CreateCommonDictionary("-1");
		dic.Add("head","p2a");
		// The recipient is the controller's current alliance, turned into a string.
		dic.Add("to",controller.GetCurrentAlliance().ToString());
		dic.Add("body","text");
		dic.Add("text",WWW.EscapeURL(inputMsg.text));
		MegaManagerAlliance.Instance.StartCallService("message","POST",dic,SuccessSendingMsg,CouldntSendMsg);
		// Runs right after the request starts and does not wait for the reply.
		controller.WriteAllianceMessagePressed();
	}

	public void SuccessSendingMsg(SimpleJSON.JSONClass json){
		Debug.Log(json.ToString());
		controller.controller.blocker.ShowMsg(json.ToString(),0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_sent_title"),LocalizationManager.Instance.GetText("tid_message_sent_desc"));
	}

	public void CouldntSendMsg(string msg){
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		// On failure the reply is shown and the error popup appears, but the typed text is not
		// restored here.
		controller.controller.blocker.ShowMsg(msg,0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_not_sent_title"),LocalizationManager.Instance.GetText("tid_message_not_sent_desc"));
	}

}
