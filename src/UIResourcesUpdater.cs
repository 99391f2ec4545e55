/*
 * Writes the player's formatted titanium, uranium and credit totals into whichever labels are
 * assigned, every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResourcesUpdater : MonoBehaviour {
	
	public Text titanium;
	public Text uranium;
	public Text credits;
	
	public Text thisBlackMierda;
	
	
	// Update is called once per frame
	void Update () {
        // The bool cast of a Unity object is false for an unassigned or destroyed label, so
        // missing labels are skipped.
        if((bool)titanium) {
            titanium.text = Tools.GetFormatedNumberString(PlayerManager.Instance.player.GetTitanium());

        }
        if((bool)uranium) {
            uranium.text = Tools.GetFormatedNumberString(PlayerManager.Instance.player.GetUranium());

        }
        if((bool)credits) {
            credits.text = Tools.GetFormatedNumberString(PlayerManager.Instance.player.GetCredits());
        }
	}
}
