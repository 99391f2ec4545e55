/*
 * Wires the battle menu's campaign, PvP and alliance buttons to actions supplied by the caller,
 * and offers a shortcut to the rankings screen. Each mode has two buttons bound to the same
 * callback, and none does anything until Init runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattlePanelController : MonoBehaviour {
	public Button campaignButton;
	public Button campaignButtonTodo;

	public Button pvpButton;
	public Button pvpButtonTodo;

	public Button allianceButton;
	public Button allianceButtonTodo;

	public Button btnCheckRankings;

	private void OnDestroy () {
		CleanUpUtils.CleanUp (ref campaignButton);
		CleanUpUtils.CleanUp (ref pvpButton);
		CleanUpUtils.CleanUp (ref allianceButton);
	}

	public void Init (UnityEngine.Events.UnityAction campaignCallback, UnityEngine.Events.UnityAction pvpCallback, UnityEngine.Events.UnityAction allianceCallback) {
		// The rankings button appears only once the player's defense building is above level 0.
		btnCheckRankings.gameObject.SetActive (PlayerManager.Instance.player.GetBuildingLevelByBuildingType (BuildingType.DEFENSE) > 0);
		campaignButton.onClick.AddListener (campaignCallback);
		campaignButtonTodo.onClick.AddListener (campaignCallback);
		pvpButton.onClick.AddListener (pvpCallback);
		pvpButtonTodo.onClick.AddListener (pvpCallback);
		allianceButton.onClick.AddListener (allianceCallback);
		allianceButtonTodo.onClick.AddListener (allianceCallback);
	}

	public void CheckRankingsPressed () {
		// Particles are suppressed and the top bar backs out of the current screen before the
		// rankings open.
		MainMenuController.Instance.dontShowParticles = true;
		MegaManager.Instance.topBar.BackPressed ();
		MainMenuController.Instance.GoToRankings ();
	}
}
