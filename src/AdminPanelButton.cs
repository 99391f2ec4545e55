/*
 * Invokes the callback assigned by AdminPanel.AddButton whenever this button is pressed.
 */
using UnityEngine;

public class AdminPanelButton : MonoBehaviour {

	public System.Action callback;

	public void OnPressed () {
		callback();
	}

}
