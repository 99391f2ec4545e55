/*
 * Close handler for a no-access popup. In repair-titans mode it messages the home button and hides
 * the parent object; otherwise it hides only itself.
 */
using UnityEngine;

public class RadarRuinNoAccessPopupControl : MonoBehaviour {
	public bool popupRepairTitans;
	public GameObject homeButton;

	public void ClosePressed () {
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		if(popupRepairTitans){
			homeButton.SendMessage("TurnOnTitans");
			transform.parent.gameObject.SetActive(false);
		}
		else{
			gameObject.SetActive(false);
		}
	}
}
