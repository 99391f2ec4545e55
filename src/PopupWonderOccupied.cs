/*
 * Shows the alliance holding the wonder from JSON. Update asks the controller given to Init to
 * hide the popup when a one-finger touch ends, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupWonderOccupied : MonoBehaviour 
{
	public FlagConstructor flag;
	public Text lblName;
	public Text lblLevel;
	public Text lblFlags;

	private AllianceWarMapManager controller;

	void OnDestroy()
	{
		this.flag = null;
		this.lblName = null;
		this.lblLevel = null;
		this.lblFlags = null;
		this.controller = null;
	}
	
	public void Init(JSONClass data, AllianceWarMapManager aController)
	{
		this.controller = aController;
		this.lblName.text = data["name"].Value;
		this.lblLevel.text = data["level"].Value; 
		this.flag.Init(new FlagAlliance(data["flag"].Value));
		this.lblFlags.text = data["flags"].AsInt.ToString();
	}

	void Update()
	{
		// Only exactly one touch counts; multi-touch input is ignored.
		if(Input.touchCount == 1) //user pressed
		{
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				this.controller.HideWonderOccupiedPopup();
			}
		}
	}
}
