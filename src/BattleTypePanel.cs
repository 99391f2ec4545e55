/*
 * Sets up the PvP and alliance-wars entry buttons and points the top bar's back button at
 * OnBackPressed, which hides the top bar info and returns home.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTypePanel : MonoBehaviour {
	public ButtonGoToPvP goToPvp;
	public ButtonGoToAllianceWars goToAlliance;

	public void Init()
	{
		goToPvp.Init ();
		goToAlliance.Init ();

		MegaManager.Instance.topBar.primeryBackButtonAction = OnBackPressed;
	}

	public void OnBackPressed()
	{
		MegaManager.Instance.topBar.HideSimpleInfo ();
		MainMenuController.Instance.HomePressed();
	}

}
