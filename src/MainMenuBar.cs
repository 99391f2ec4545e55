/*
 * Shows a main-menu progress bar for one building type and sends its button presses to the main
 * menu. Init must run first; it caches the hangar, the forge or the upgrade table, chosen by
 * barType. Update computes remaining time only for the forge. Other bar types keep zero, so they
 * show the green bar and the action label. Both press handlers share one static timestamp that
 * debounces clicks across every instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBar : MonoBehaviour {

	private const string TidBarForging								= "tid_bar_forging";
	private const string TidBarReady								= "tid_bar_ready";
	/// <summary>
	/// Seconds per swap between timer and label in Update, and the minimum gap between accepted
	/// presses.
	/// </summary>
	private const float TimeAlternate								= 2f;

	public Slider bar;
	public Slider greenBar;
	public Text lblTimer;
	public Text lblAction;

	public MainMenuBarType barType;

	public HangarBuilding assembler;
	public ForgeBuilding forge;
	public ObmelorDictionary<string, UpgradeInfo> upgradeInfo;

	/// <summary>
	/// Static, so an accepted press on one bar also blocks presses on every other bar.
	/// </summary>
	public static int lastPressed;

	/// <summary>
	/// Whole second of the last timer refresh, so the label and bar change at most once per second.
	/// </summary>
	private int _forgeTextLastUpdateTime;
	//===========================================================
	// Functions
	//===========================================================
	void OnDestroy () {
		bar		= null;
		greenBar		= null;
		lblTimer	= null;
		lblAction	= null;
		assembler	= null;
		forge		= null;
		upgradeInfo	= null;
	}
	
	public void Init () {

		if (barType == MainMenuBarType.ASSEMBLER) {
			assembler = (HangarBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.HANGAR);
		} else if (barType == MainMenuBarType.FORGE) {
			forge = PlayerManager.Instance.player.forge;
		} else {
			upgradeInfo = PlayerManager.Instance.player.upgradeInfo;
		}
	}
	
	void Update () {

		int secondsLeft = 0;

		if (barType == MainMenuBarType.FORGE) {

			var forgeCost = GameDataManager.Instance.forgeBoxes[1].forgeCost;

			// Example: startTs 1000, waitTime 600 and timestamp 1300 give 300; zero or less means
			// forging is done.
			secondsLeft = forge.startTs + forgeCost.waitTime - Utils.GetTimestamp();
		
			var now = (int)Time.time;
			if (secondsLeft > 0 && now > _forgeTextLastUpdateTime) {
				_forgeTextLastUpdateTime = now;
				lblTimer.text = Utils.SecondsToTimer(secondsLeft);
				// The floor of 0.15 keeps part of the fill visible when forging has just started.
				bar.value = Mathf.Max(0.15f, Utils.GetProgressBarValue(forge.startTs, forgeCost.waitTime, null));
			}
			lblAction.text = LocalizationManager.Instance.GetText(secondsLeft <= 0 ? TidBarReady : TidBarForging);
		}
		

		CheckActiveStateAndSetIfDifferent(greenBar.gameObject, secondsLeft <= 0);
		CheckActiveStateAndSetIfDifferent(bar.gameObject, secondsLeft > 0);
		// While time remains, the timer and action label swap about every two seconds: 300 left
		// gives 150, even, so the timer shows; 298 gives 149, odd, so the action shows.
		CheckActiveStateAndSetIfDifferent(lblTimer.gameObject, secondsLeft > 0 && Mathf.RoundToInt(secondsLeft / TimeAlternate) % 2 == 0);
		CheckActiveStateAndSetIfDifferent(lblAction.gameObject, secondsLeft <= 0 || Mathf.RoundToInt(secondsLeft / TimeAlternate) % 2 == 1);

	}

	public static void CheckActiveStateAndSetIfDifferent(GameObject go, bool state) {
		if (go.activeSelf != state) go.SetActive(state);	// Only updates if there's a change.
	}
	
	public void SpeedupPressed () {
		int now = Utils.GetTimestamp ();
		if (Mathf.Abs(now - lastPressed) < TimeAlternate)
			return;

		lastPressed = now;
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		if (barType == MainMenuBarType.ASSEMBLER) {
			MainMenuController.Instance.BuildingButtonClicked(BuildingType.HANGAR);
		} else if (barType == MainMenuBarType.FORGE) {
			MainMenuController.Instance.OpenForge();
		}
	}
	
	public void SpeedupPopupClosed (bool b) {
	}
	
	public void ClaimPressed () {
		int now = Utils.GetTimestamp ();
		if (Mathf.Abs(now - lastPressed) < TimeAlternate) 
			return;

		lastPressed = now;
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	
		if (barType == MainMenuBarType.FORGE) {
			MainMenuController.Instance.OpenForge();
		} 
	}
}
