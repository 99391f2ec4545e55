using UnityEngine;

// Sits on the tutorial blocker's see-through button; remembers the element the player has to use through it.
public class ButtonThroughControl : MonoBehaviour
{
	public GameObject target;
	public bool drag;

	public void Init(GameObject target, bool drag)
	{
		this.target = target;
		this.drag = drag;
	}
}
