/*
 * Forwards mouse-up on this collider to the root object's OnMouseUp.
 */
using UnityEngine;

public class OnMouseUpEventResender : MonoBehaviour {
	void OnMouseUp()
	{
		transform.root.SendMessage("OnMouseUp");
	}
}
