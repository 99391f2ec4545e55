/*
 * Its click only plays the normal button sound.
 */
using UnityEngine;

public class UIShowHideDamageNumberButtonControl : MonoBehaviour {

	public void OnClick () {
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}
}
