/*
 * Forwards a UI button press to the linked BuildingButton's OnButtonPressed handler.
 */
using UnityEngine;

public class BuildingUIData : MonoBehaviour {

	public BuildingButton buildingButton;

	public void ButtonPressed ()
	{
		buildingButton.OnButtonPressed();
	}

}
