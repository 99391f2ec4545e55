using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


public class AllianceWarAttackPopup : MonoBehaviour 
{
	public ScoutsPanel scoutPointsPanel;
	public BlockerMessager blocker;
	public GameObject memberSlot;
	
	private List<KeyValuePair<string, int>> playersRanks;
	private List<AllianceWarMemberSlot> slots;
	private JSONArray arr1, arr2, arr3, arr4;
	private JSONClass data;
	private JSONClass allianceInfo;
	[HideInInspector]public AllianceWarMapManager controller;

	void OnDestroy()
	{
		this.scoutPointsPanel = null;
		this.blocker = null;
		this.memberSlot = null;
		this.arr1 = null;
		this.arr2 = null;
		this.arr3 = null;
		this.arr4 = null;
		this.data = null;
		this.allianceInfo = null;
		this.controller = null;
		CleanUpUtils.CleanUpSimple<KeyValuePair<string, int>>(ref this.playersRanks);
		CleanUpUtils.CleanUp<AllianceWarMemberSlot>(ref this.slots); 
	}

	public void Init(JSONClass aData, AllianceWarMapManager aController)
	{
		this.CleanSlots(); //esto lo habia agregado para cuando atacabas despues re atacabas los slots se duplicaban porque no se destruian
		this.controller = aController;
		
		//aData no tiene la info completa sobre los players de la alliance atacada, entonces primero se hace el pedido
		GetAllianceInfo(aData["alliance"].AsInt);
	}
	
	/**
	 * Se hace el pedido de alliance/state
	 * @param alliance El id de la alliance atacada, lo necesita el server para hacer el pedido
	 */
	private void GetAllianceInfo(int alliance)
	{
		this.blocker.gameObject.SetActive(true);
		this.blocker.Init("tid_loading");
		
		ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary();
		data.Add("alliance", alliance.ToString());
		
		MegaManagerAlliance.Instance.StartCallService("alliance/state", "GET", data, GotAlliance, DidntGetAlliance);
	}
	
	/**
	 * Cuando se obtiene el vector de la alliance se prepara la alliance para ser atacada
	 */
	public void GotAlliance(JSONClass json)
	{
		Debug.Log(json);
		
		this.blocker.ShowMsg(json.ToString());
		
		this.allianceInfo = json["data"].AsObject;
		MegaManagerAlliance.Instance.controller.allianceInfoShared = allianceInfo;
		
		this.MakePlayersList();
		this.PopulateMembers();
	}
	
	public void DidntGetAlliance(string msg)
	{
		Debug.Log(msg);
		
		this.blocker.ShowMsg(msg);
		Close();
	}

	private void CleanSlots()
	{
		if(slots == null)
			return;

		foreach(AllianceWarMemberSlot slot in slots)
		{
			GameObject.Destroy(slot.gameObject);
		}
		slots.Clear();
	}
	
	/*Ordena los players segun su rango*/
	private int CompareRanks(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
	{
		if(a.Value > b.Value)
			return  1;
		else if (a.Value < b.Value)
			return -1;
		else
			return 0;
	}
	
	/**
	 * Crea un vector con los players y su respectivo rank, luego ordena los ranks para poder prender los puntitos en caso de no ser el ultimo de su rank
	 */
	private void MakePlayersList()
	{
		this.playersRanks = new List<KeyValuePair<string, int>>();
		this.arr1 = this.allianceInfo["alliance"].AsObject["rank_1"].AsArray;
		this.arr2 = this.allianceInfo["alliance"].AsObject["rank_2"].AsArray;
		this.arr3 = this.allianceInfo["alliance"].AsObject["rank_3"].AsArray;
		this.arr4 = this.allianceInfo["alliance"].AsObject["rank_4"].AsArray;
		
		foreach (JSONNode id in arr1.AsArray) 
		{
			this.playersRanks.Add(new KeyValuePair<string, int>(id.Value, 1));
		}
		
		foreach (JSONNode id in arr2.AsArray)
		{
			this.playersRanks.Add(new KeyValuePair<string, int>(id.Value, 2));
		}
		
		foreach (JSONNode id in arr3.AsArray)
		{
			this.playersRanks.Add(new KeyValuePair<string, int>(id.Value, 3));
		}
		
		foreach (JSONNode id in arr4.AsArray)
		{
			this.playersRanks.Add(new KeyValuePair<string, int>(id.Value, 4));
		}
		
		playersRanks.Sort(CompareRanks);
	}
	
	private void PopulateMembers()
	{
		this.slots = new List<AllianceWarMemberSlot>();
		int i=0;
		foreach (KeyValuePair<string, int> playerRank in this.playersRanks)
		{
			GameObject go = memberSlot;
			go = ObjectsInstantiator.LoadObject(memberSlot);
			go.transform.SetParent(memberSlot.transform.parent);
			go.transform.localScale = memberSlot.transform.localScale;
			go.transform.localRotation = memberSlot.transform.localRotation;
			go.transform.localPosition = memberSlot.transform.localPosition;
			go.SetActive(true);
			
			AlliancePlayer playerInfo = new AlliancePlayer();
			playerInfo.alliance = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["alliance"].AsInt;
			playerInfo.id = playerRank.Key;
			playerInfo.mapHash = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["map"].Value;
			playerInfo.dataHash = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["data"].Value;
			playerInfo.icon = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["icon"].AsInt;
			playerInfo.playerName = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["name"].Value;
			playerInfo.power = this.allianceInfo["players"].AsObject[playerRank.Key].AsObject["power"].AsInt;
			playerInfo.rank = playerRank.Value;
			
			bool hirierarchyFinished = ((i>=(this.playersRanks.Count-1))?true:((i<(this.playersRanks.Count-1))?(!(this.playersRanks[i+1].Value > playerRank.Value)?false:true):true));

			AllianceWarMemberSlot temp = go.GetComponent<AllianceWarMemberSlot>();
			temp.Init(playerInfo, 5, hirierarchyFinished, this);

			slots.Add(temp);
			i++;
		}
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
}
