/*
 * Plays a click and reloads the currently loaded scene by its index.
 */
using UnityEngine;

public class UIPlayAgainButtonControl : MonoBehaviour {

	public void OnClick () {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		Application.LoadLevel(Application.loadedLevel);
	}
}
