/*
 * Shows the target while the mouse is held on this object's collider and hides it on release.
 */
using UnityEngine;

public class ShowHideOnPress : MonoBehaviour {
	public GameObject target;

	void OnMouseDown() {
		target.gameObject.SetActive(true);
	}
	
	void OnMouseUp() {
		target.gameObject.SetActive(false);
	}
}
