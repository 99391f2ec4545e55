/*
 * Invites a player to the alliance by name. SendPressed shows the blocker and calls InvitePlayer,
 * which looks the name up through the "player/name" service. NameUnique then sends a p2p "invite"
 * message to the id it finds, unless that id is the current user, in which case it shows the
 * not-found state like a failed lookup. The callbacks switch between two views: inActive1 with the
 * send button, and inActive2 with the Ok button. OkPressed returns to an empty send view.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupInvitePlayer : MonoBehaviour 
{
	public BlockerMessager blocker;
	public InputField nameField;
	public GameObject btnSendObj;
	public GameObject btnOkObj;
	public GameObject lblNotFoundObj;
	public GameObject inActive1;
	public GameObject inActive2;

	/// <summary>
	/// Name given to Init; when it is non-empty, the popup closes itself after a successful send.
	/// </summary>
	private string playerName;

	/// <summary>
	/// Puts the popup in its starting state: blocker hidden, send button shown, not-found label
	/// hidden, field set to the given name.
	/// </summary>
	public void Init(string aPlayerName="")
	{
		playerName = aPlayerName;
		blocker.gameObject.SetActive(false);
		btnSendObj.SetActive(true);
		btnOkObj.SetActive(false);
		this.lblNotFoundObj.SetActive(false);
		this.inActive1.SetActive(true);
		this.inActive2.SetActive(false);
		this.nameField.text = playerName;
	}
	
	public void Close()
	{
		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>());
	}

	public void OkPressed()
	{
		this.lblNotFoundObj.SetActive(false);
		this.inActive1.SetActive(true);
		this.inActive2.SetActive(false);
		this.btnOkObj.SetActive(false);
		this.btnSendObj.SetActive(true);
		this.nameField.text = string.Empty;
	}

	/**
	 * Ante la pregunta ¿Estas seguro de invitar a FULANO al pipe? presiono Ok
	 */
	public void SendPressed()
	{
		this.blocker.gameObject.SetActive(true);
		this.blocker.Init("tid_loading");

		InvitePlayer();
	}

	/**
	 * Manda al server un mensaje de chequeo si el nombre es unico, si no lo es, llama luego a mandarle el mensaje a ese player
	 */
	public void InvitePlayer()
	{
		// The blocker is set again here, so InvitePlayer also works when called without
		// SendPressed.
		this.blocker.gameObject.SetActive(true);
		this.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary();
		data.Add("name", this.nameField.text);

		// The lookup runs as a coroutine on this component and calls NameUnique or NameNotUniqe
		// when done.
		StartCoroutine(ConnectionManager.Instance.CallService("player/name", "GET", data, NameUnique, NameNotUniqe, ConnectionManager.SERVICE.GAME));

	}
	
	public void NameUnique(JSONClass json)
	{
		Debug.Log(json);
		
		// The found id is compared as a string with ConnectionManager.userID, so looking up your
		// own name leads to the not-found view.
		if(json["data"].AsObject["id"].Value != null && json["data"].AsObject["id"].Value != ConnectionManager.userID)
		{
			this.SendInviteMsg(json["data"].AsObject["id"].AsInt);
		}
		else
		{
			this.blocker.ShowMsg(json.ToString());
			this.lblNotFoundObj.SetActive(true);
			
			this.inActive1.SetActive(true);
			this.inActive2.SetActive(false);
			
			this.btnOkObj.SetActive(true);
			this.btnSendObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the same not-found view as NameUnique's else branch.
	/// </summary>
	public void NameNotUniqe(string msg)
	{
		Debug.Log(msg);
		this.blocker.ShowMsg(msg);
		this.lblNotFoundObj.SetActive(true);
		
		this.inActive1.SetActive(true);
		this.inActive2.SetActive(false);
		
		this.btnOkObj.SetActive(true);
		this.btnSendObj.SetActive(false);
		
		this.blocker.ShowMsg(msg);
	}

	/**
	 * Una vez que se tiene el id del player al cual se le va a mandar un mensaje se manda el mensaje a ese pibardo
	 */

	 public void SendInviteMsg(int id)
	{
		ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary();
		data.Add("head", "p2p");
		data.Add("to", id.ToString());
		data.Add("body", "invite");
		// The localized invite text is URL-escaped before it goes into the request data.
		data.Add("text", WWW.EscapeURL(LocalizationManager.Instance.GetText("tid_i_invite_u_to_my_alliance")));

		// The message goes through PVPCommunicationManager, not through the ConnectionManager
		// coroutine used for the lookup.
		PVPCommunicationManager.Instance.StartCallService("message", "POST", data, SuccessSendingMsg, CouldntSendMsg);
	}

	public void SuccessSendingMsg(JSONClass json)
	{
		Debug.Log(json);
		
		this.lblNotFoundObj.SetActive(false);
		
		this.inActive1.SetActive(false);
		this.inActive2.SetActive(true);
		
		this.btnOkObj.SetActive(true);
		this.btnSendObj.SetActive(false);
		
		this.blocker.ShowMsg(json.ToString());

		// A popup opened for a preset name closes itself; one opened without a name stays on the
		// Ok view.
		if (playerName != string.Empty)
			Close();

		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_sent_title"), LocalizationManager.Instance.GetText("tid_invite_sent_desc"), null, true, false);
	}

	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		
		// After an error sound, the send view is restored so the user can try again.
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		
		//Mostrar boton de enviar
		this.btnSendObj.SetActive(true);
		this.btnOkObj.SetActive(false);
		
		this.lblNotFoundObj.SetActive(false);
		
		this.inActive1.SetActive(true);
		this.inActive2.SetActive(false);

		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_invite_not_sent_title"), LocalizationManager.Instance.GetText("tid_invite_not_sent_desc"), null, true, false);
		this.blocker.ShowMsg(msg);
	}
}
