/*
 * Lists all alliances by ranking and switches to one alliance's detail panel. Init clears old rows
 * and requests "alliance/ranking". The reply is sorted and cloned into rows from a hidden
 * template. Failures show a message and go back to the player's own alliance view.
 */
using UnityEngine;
using ObmelorCommon;
using System.Collections.Generic;

public class AllianceRankingsPanel : MonoBehaviour {

	[HideInInspector]
	public MyAlliancePanel controller;
	public GameObject panelList;
	public MyAllianceRankingScreen allianceInfoPanel;
	public AllianceRankingsGridBar barAlliancePrefab;
	private List<GameObject> bars;

	private SimpleJSON.JSONClass allianceInfo;

	private void OnDestroy()
	{
		panelList = null;
		allianceInfoPanel = null;
		barAlliancePrefab = null;
		controller = null;
		CleanUpUtils.CleanUp<GameObject>(ref bars);
		allianceInfo = null;
	}

	public void Init(MyAlliancePanel aC){
		if(null != bars)
		{
			foreach(GameObject b in bars)
			{
				GameObject.Destroy(b);
			}
		}
		panelList.SetActive(true);
		allianceInfoPanel.gameObject.SetActive(false);
		// The template row stays hidden; only its clones are shown.
		barAlliancePrefab.gameObject.SetActive(false);
		bars = new List<GameObject>();
		controller = aC;
		var dic = Utils.CreateCommonDictionary("-1");
		
		
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		MegaManagerAlliance.Instance.StartCallService("alliance/ranking","GET",dic,GotAllAliances,ErrorGettingAliances);
	}

	/// <summary>
	/// Sorts by wonders, then power, both descending; e.g. wonders 3 against 2 returns -1, so the
	/// first alliance comes first. List.Sort is not stable, so full ties can appear in any order.
	/// </summary>
	private int SortAlliances(SimpleJSON.JSONClass a,SimpleJSON.JSONClass b){
		if(a["wonders"].AsInt < b["wonders"].AsInt){
			return 1;
		} else if(a["wonders"].AsInt > b["wonders"].AsInt){
			return -1;
		}
		if(a["power"].AsInt < b["power"].AsInt){
			return 1;
		} else if(a["power"].AsInt > b["power"].AsInt){
			return -1;
		}
		return 0;
	}

	private void PopulateAllianceBars(SimpleJSON.JSONClass json){
		barAlliancePrefab.gameObject.SetActive(false);
		List<SimpleJSON.JSONClass> openChests = new List<SimpleJSON.JSONClass>();
		foreach(SimpleJSON.JSONNode j in json["data"].AsArray){
			openChests.Add(j.AsObject);
		}
		openChests.Sort(SortAlliances);
		int place = 1;
		foreach(SimpleJSON.JSONClass j in openChests){
			GameObject bar = barAlliancePrefab.gameObject;
			// Each clone takes the template's parent and local transform, so rows line up under
			// the same layout.
			bar = ObjectsInstantiator.LoadObject(barAlliancePrefab.gameObject);
			bar.transform.SetParent(barAlliancePrefab.transform.parent);
			bar.transform.localScale = barAlliancePrefab.transform.localScale;
			bar.transform.localRotation = barAlliancePrefab.transform.localRotation;
			bar.transform.localPosition = barAlliancePrefab.transform.localPosition;
			bar.SetActive(true);
			bars.Add(bar);
			bar.GetComponent<AllianceRankingsGridBar>().Init(j,this,place);
			// Place numbers follow the sorted order and start at 1.
			place++;
		}
	}

	public void GotAllAliances(SimpleJSON.JSONClass json){
		Debug.Log("GOT ALLIANCES FOR RANKING: " + json.ToString());
		PopulateAllianceBars(json);
		controller.blocker.ShowMsg(json.ToString(),0f);
	}

	public void ErrorGettingAliances(string msg){
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg,0f);
		// A failed load leaves this list for the player's own alliance view.
		controller.MyAliancePressed();
	}

	public void AlliancePressed(int alliance){
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		panelList.SetActive(false);
		allianceInfoPanel.gameObject.SetActive(true);
		// The blocker is shown here; the detail panel's load result is expected to clear it.
		allianceInfoPanel.Init(alliance,this,null);
	}

	public void GotAlliance(SimpleJSON.JSONClass json){
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString(),0f);
		allianceInfo = json["data"].AsObject;
	}

	public void DidntGetAlliance(string msg){
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg,0f);
		// Calling Init again reloads the whole ranking list.
		Init(controller);
	}

	public void BackPressed(){
		panelList.SetActive(true);
		allianceInfoPanel.gameObject.SetActive(false);
	}

}
