/*
 * Forwards a completed click on this object's collider to its visualizer.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class HangarTitanPressed : MonoBehaviour {

	public HangarTitanVisualizer visualizer;

	void OnMouseUpAsButton() {
		visualizer.Clicked();
	}
}
