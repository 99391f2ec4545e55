/*
 * Lists the news log of the player's alliance. Init removes the rows from the last load, hides the
 * template row and requests the log through the game service. Each entry in the reply's "data"
 * array becomes a copy of the template under the same parent, set up with the alliance flag so
 * that MessageSlot uses its news layout.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class MessagesAllianceNewsPanel : MonoBehaviour
{
	public MessageSlot slot;

	private List<GameObject> slots;
	private MessagesController controller;
	
	private void OnDestroy()
	{
		slot = null;
		controller = null;

		CleanUpUtils.CleanUp(ref slots);
	}
	
	public void Init(MessagesController aController)
	{
		// Rows from the previous load are destroyed before the list is replaced, so calling Init
		// again refreshes the list instead of adding duplicate rows.
		DestroySlots();
		
		slots = new List<GameObject>();
		
		slot.gameObject.SetActive(false);
		controller = aController;
		
		GetMessages();
	}
	
	private void DestroySlots()
	{
		if(slots == null)
			return;
		
		foreach(GameObject _obj in slots)
		{
			Destroy(_obj);
		}
	}
	
	public void GetMessages()
	{
		// A player with no alliance (id 0 or less) gets no request, and the list stays empty.
		if(controller.GetMyAlliance() <= 0)
			return;
		
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");

		ObmelorDictionary<string, string> form = Utils.CreateCommonDictionary("-1");
		
		form.Add("alliance", controller.GetMyAlliance().ToString());
		// "log" set to "true" requests the alliance log, as opposed to ordinary messages.
		form.Add("log", "true");
		
		StartCoroutine(ConnectionManager.Instance.CallService("messages", "GET", form, SuccessGettingMsg, CouldntGetMsg, ConnectionManager.SERVICE.GAME));
	}
	
	public void SuccessGettingMsg(JSONClass json)
	{
		Debug.Log(json.ToString());
		
		controller.blocker.ShowMsg(json.ToString(), 0f);
		
		PopulatMessages(json);
	}
	
	private void PopulatMessages(JSONClass json)
	{
		JSONArray msgs = json["data"].AsArray;
		
		foreach(JSONNode n in msgs)
		{
			GameObject obj = slot.gameObject;
			obj = ObjectsInstantiator.LoadObject(slot.gameObject);

			// Each copy takes the template's parent and local transform, so its position and scale
			// match the hidden template.
			obj.transform.SetParent(slot.transform.parent);
			obj.transform.localScale = slot.transform.localScale;
			obj.transform.localRotation = slot.transform.localRotation;
			obj.transform.localPosition = slot.transform.localPosition;

			obj.SetActive(true);
			
			// Passing the controller's flag sends every row down MessageSlot's flagged branch,
			// which sets only the flag, text and time.
			obj.GetComponent<MessageSlot>().Init(n.AsObject, controller, controller.GetFlag());
			
			slots.Add(obj);
		}
	}
	
	public void CouldntGetMsg(string msg)
	{
		Debug.Log(msg);
		
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg, 0f);
	}
}
