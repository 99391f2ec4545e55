/*
 * A button that stores its mode number globally, plays a click, and reloads the current scene with
 * that mode set.
 */
using UnityEngine;

public class UIBattleModeButtonControl : MonoBehaviour {
	public int modeID = 1;
	
	public void OnClick() {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		GlobalVariables.CURRENT_BATTLE_MODE = modeID;
		Application.LoadLevel(Application.loadedLevel);
	}
}
