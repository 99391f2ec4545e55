/*
 * Lists alliances from the "alliances" service and handles the join and apply actions from each
 * row. Init clears old rows and requests the list; the reply clones the row prefab once per
 * alliance, and rows call back into JoinPressed or ApplyPressed, which send requests and report
 * through the owning screen's blocker. A failed list load falls back to the create screen, and a
 * failed join reloads the list.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class AllianceFindPanel : MonoBehaviour
{
	public AllianceFindGridBar barAlliancePrefab;

	private AllianceCreateFindScreen controller;

	/// <summary>
	/// Rows cloned in PopulateAllianceBars; Init destroys them before rebuilding.
	/// </summary>
	private List<GameObject> bars;

	/// <summary>
	/// Id, name and flag of the alliance being joined, stored by JoinPressed so Joined can update
	/// the player without reading them from the reply.
	/// </summary>
	private int allianceIdToJoin;

	private string allianceNameToJoin;

	private string allianceFlagtoJoin;

	private void OnDestroy()
	{
		barAlliancePrefab = null;
		controller = null;
		CleanUpUtils.CleanUp(ref bars);
	}

	public void Init(AllianceCreateFindScreen aC)
	{
		if (bars != null)
		{
			foreach (GameObject bar in bars)
			{
				UnityEngine.Object.Destroy(bar);
			}
		}
		// The prefab stays hidden until the list arrives.
		barAlliancePrefab.gameObject.SetActive(false);
		bars = new List<GameObject>();
		controller = aC;
		ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		MegaManagerAlliance.Instance.StartCallService("alliances", "GET", dict, GotAllAliances, ErrorGettingAliances);
	}

	private void PopulateAllianceBars(JSONClass json)
	{
		// The prefab itself becomes the "tid_alliances" header row; each entry is a clone of it,
		// parented beside it, given its local scale, rotation and position, then filled in, which
		// switches the clone from header to entry.
		barAlliancePrefab.gameObject.SetActive(true);
		barAlliancePrefab.Init(null, this, "tid_alliances");
		foreach (JSONNode item in json["data"].AsArray)
		{
			GameObject gameObject = barAlliancePrefab.gameObject;
			gameObject = ObjectsInstantiator.LoadObject(barAlliancePrefab.gameObject);
			gameObject.transform.SetParent(barAlliancePrefab.transform.parent);
			gameObject.transform.localScale = barAlliancePrefab.transform.localScale;
			gameObject.transform.localRotation = barAlliancePrefab.transform.localRotation;
			gameObject.transform.localPosition = barAlliancePrefab.transform.localPosition;
			gameObject.SetActive(true);
			bars.Add(gameObject);
			gameObject.GetComponent<AllianceFindGridBar>().Init(item.AsObject, this);
		}
	}

	public void GotAllAliances(JSONClass json)
	{
		Debug.Log(json);
		PopulateAllianceBars(json);
		controller.blocker.ShowMsg(json.ToString(), 0f);
		// Starts the alliance tutorial when the player's context tutorials lack the lowercase
		// ALLIANCES name.
		if (!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.ALLIANCES.ToString().ToLower()))
		{
			TutorialManager.instance.StartAllianceTut();
		}
	}

	public void ErrorGettingAliances(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0f);
		// Without a list, the screen switches to creating an alliance.
		controller.CreatePressed();
	}

	public void JoinPressed(JSONClass json)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		allianceIdToJoin = json["alliance"].AsInt;
		allianceNameToJoin = json["name"].Value;
		allianceFlagtoJoin = json["flag"].Value;
		ObmelorDictionary<string, string> wD = Utils.CreateCommonDictionary("-1");
		wD.Add("alliance", json["alliance"].Value);
		MegaManagerAlliance.Instance.StartCallService("alliance/join", "PUT", wD, Joined, NotJoined);
	}

	public void ApplyPressed(JSONClass json)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		ObmelorDictionary<string, string> wD = Utils.CreateCommonDictionary("-1");
		// Applying is a message to the alliance rather than a join call: head "p2a", addressed to
		// the alliance id, body "apply".
		wD.Add("head", "p2a");
		wD.Add("to", json["alliance"].Value);
		wD.Add("body", "apply");
		MegaManagerAlliance.Instance.StartCallService("message", "POST", wD, SuccessSendingMsg, CouldntSendMsg);
	}

	public void SuccessSendingMsg(JSONClass json)
	{
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString(), 0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_apply_sent_title"), LocalizationManager.Instance.GetText("tid_message_apply_sent_desc"), null, true);
	}

	public void CouldntSendMsg(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_message_apply_not_sent_title"), LocalizationManager.Instance.GetText("tid_message_apply_not_sent_desc"), null, true);
	}

	/// <summary>
	/// Writes the stored name, flag and id onto the player, then reinitialises the alliance screen.
	/// </summary>
	public void Joined(JSONClass json)
	{
		Debug.Log(json);
		PlayerManager.Instance.player.allianceName = allianceNameToJoin;
		PlayerManager.Instance.player.allianceFlag = new FlagAlliance(allianceFlagtoJoin);
		PlayerManager.Instance.player.allianceId = allianceIdToJoin;
		controller.blocker.ShowMsg(json.ToString(), 0f);
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}

	public void NotJoined(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0f);
		// A failed join reloads the list from scratch.
		Init(controller);
	}
}
