/*
 * A row in the alliance ranking list, filled from one JSON entry of the ranking reply. It shows
 * name, level, members, flag, power, wonders and a place marker, and it reports presses to the
 * rankings panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ObmelorConstants;

public class AllianceRankingsGridBar : MonoBehaviour {

	public GameObject all;
	public Text lblName;
	public Text lblLevel;
	public Text lblMembers;
	public Text lblFlags;
	public Text lblWonders;
	public Button btDefenses;
	public FlagConstructor flag;
	private AllianceRankingsPanel controller;
	private SimpleJSON.JSONClass data;
	
	public GameObject[] places;
	public Text lblPlace;
	
	private void OnDestroy()
	{
		all = null;
		lblName = null;
		lblLevel = null;
		lblMembers = null;
		lblFlags = null;
		lblWonders = null;
		CleanUpUtils.CleanUp(ref btDefenses);
		flag = null;
		CleanUpUtils.CleanUp<GameObject>(ref places);
		lblPlace = null;
		controller = null;
		data = null;
	}

	/// <summary>
	/// Keeps the JSON so Pressed can read the "alliance" id later.
	/// </summary>
	public void Init(SimpleJSON.JSONClass json,AllianceRankingsPanel aController,int place){
		data = json;
		controller = aController;
		all.SetActive(true);
		Debug.Log(json.ToString());
		lblName.text = json["name"].Value;
		lblLevel.text = json["level"].Value;
		lblMembers.text = json["members"].Value;
		flag.Init(new FlagAlliance(json["flag"].Value));
		lblFlags.text = json["power"].Value;
		lblWonders.text = json["wonders"].Value;
		SetPlace(place);
	}

	private void SetPlace(int place){
		// Hides every marker first, so reusing a row never leaves two shown.
		foreach(GameObject pl in places){
			pl.SetActive(false);
		}
		switch(place){
		case 1:
			places[0].SetActive(true);
			break;	
		case 2:
			places[1].SetActive(true);
			break;
		case 3:
			places[2].SetActive(true);
			break;	
		// Places 1 to 3 each get their own marker; any other place uses places[3] plus a number
		// label, so the array needs at least four entries.
		default:
			places[3].SetActive(true);
			lblPlace.text = place.ToString();
			break;
		}
	}

	public void Pressed(){
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// The id comes from the "alliance" field of the stored entry, read as an int.
		controller.AlliancePressed(data["alliance"].AsInt);
	}
	
	public void DefensesPressed(){
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}

}
