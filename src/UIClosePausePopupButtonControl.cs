/*
 * Closes the pause popup and resumes the battle through startStopPause(false).
 */
using UnityEngine;

public class UIClosePausePopupButtonControl : MonoBehaviour {

	public void OnClick() {
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		
		UIManager.instance.hideShowPausePopup(false);
		UIBattlePauseButtonControl.instance.startStopPause(false);
	}

}
