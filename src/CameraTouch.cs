/*
 * Swaps rendering from the main camera to this object's camera when the scene starts.
 */
using UnityEngine;

public class CameraTouch : MonoBehaviour {

	public CameraTouch(){
	}

	// Use this for initialization
	void Start () {
		// With no main camera, this object's camera is left as it is.
		if (Camera.main == null) {
			return;
		}
		Camera.main.enabled = false;
		GetComponent<Camera> ().enabled = true;
	}
}
