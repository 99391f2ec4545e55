using UnityEngine;

// The alliance (factions) building of the main menu; its flag shows with the menu's particles.
public class FactionsBuildingButton : BuildingButton
{
	public GameObject flag;

	public void ShowFlag()
	{
		flag.SetActive(true);
	}

	public void HideFlag()
	{
		flag.SetActive(false);
	}
}
