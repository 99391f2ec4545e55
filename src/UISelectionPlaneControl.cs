/*
 * Spins its object about the Y axis at 180 degrees per second of scaled time, one turn every 2
 * seconds. It stops while paused.
 */
using UnityEngine;

public class UISelectionPlaneControl : MonoBehaviour {
	
	private Transform _myTransform;

	void Awake() {
		_myTransform = transform;
	}

	void LateUpdate () {
		_myTransform.Rotate(0, 180f * Time.deltaTime, 0);
	}
}
