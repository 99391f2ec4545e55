/*
 * Plays the back click and hides this popup when it is closed.
 */
using UnityEngine;

public class RadarUpgradeRequiredPopupControl : MonoBehaviour {
	public void ClosePressed () {
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		gameObject.SetActive(false);
	}
}
