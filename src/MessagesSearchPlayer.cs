/*
 * Lets the player find another player by name and open a message to them. SearchPressed trims the
 * input and, if it is not empty, GetPlayer asks "player/name" for that name. NameUnique then asks
 * "player/info" for the returned id through PVPCommunicationManager, and GotShowOf opens the
 * send-message popup with the found player's id, name, icon and alliance id. A missing id, the
 * player's own id or a failed request shows the not-found alert with an error sound.
 */
using UnityEngine;

using UnityEngine.UI;

public class MessagesSearchPlayer : MonoBehaviour {

	public InputField inputField;

	private int playerId;
	private MessagesController controller;

	SimpleJSON.JSONClass data;

	public void Init (MessagesController controller){
		this.controller = controller;
	}

	public void SearchPressed(){
		// The trimmed text is written back to the field, and input of only spaces counts as empty.
		inputField.text = inputField.text.Trim ();
		if(inputField.text == string.Empty) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_name_required"), LocalizationManager.Instance.GetText("tid_name_required_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}

		GetPlayer ();




	}

	public void GetPlayer() 
	{
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
		dict.Add("name", inputField.text);
		
		StartCoroutine(ConnectionManager.Instance.CallService("player/name", "GET", dict,
		                                                      NameUnique,
		                                                      NameNotUniqe, ConnectionManager.SERVICE.GAME));
	}

	public void NameUnique(SimpleJSON.JSONClass json)
	{
		Debug.Log(json.ToString());
		// Searching for one's own name gets the same not-found alert as a name with no match.
		if (!string.IsNullOrEmpty(json ["data"].AsObject ["id"].Value) && json ["data"].AsObject ["id"].Value != ConnectionManager.userID) {
			GetInfo(json ["data"].AsObject ["id"].AsInt);
		}
		else {
			controller.blocker.ShowMsg(json.ToString(),0f);
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_not_found"), LocalizationManager.Instance.GetText("tid_player_not_found_desc"));
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
	}
	public void GetInfo(int aPlayerId)
	{
		// The id is kept for GotShowOf, which puts it into the recipient object.
		playerId = aPlayerId;
		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
		dict.Add("info", aPlayerId.ToString());
		
		// Unlike GetPlayer, this request is started through PVPCommunicationManager rather than as
		// a coroutine on this component.
		PVPCommunicationManager.Instance.StartCallService("player/info", "GET",
		                                                  dict,
		                                                  GotShowOf,
		                                                  DidntGetShowOf);
	}

	private void GotShowOf(SimpleJSON.JSONClass json)
	{
		Debug.Log(json);

		data = json["data"].AsObject;

		controller.blocker.ShowMsg(string.Empty, 0f);


		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
		obj.Add ("id", new SimpleJSON.JSONData(playerId));
		obj.Add("name", new  SimpleJSON.JSONData(data["name"].Value));
		obj.Add("icon", new  SimpleJSON.JSONData(data.AsObject["icon"].AsInt));
		// The alliance id is read from the nested alliance object of the info data.
		obj.Add("alliance", new  SimpleJSON.JSONData(data ["alliance"].AsObject ["id"].AsInt));
		PopupManager.Instance.ShowSendMessage(obj,null);

	}
	
	private void DidntGetShowOf(string msg)
	{
		// A failed info request is reported the same way as a failed name lookup.
		NameNotUniqe (msg);
	}

	public void NameNotUniqe(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_not_found"), LocalizationManager.Instance.GetText("tid_player_not_found_desc"));
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
	}
}
