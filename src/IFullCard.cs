/*
 * Base for card components that can be pressed, animated and extended.
 */
using UnityEngine;

public abstract class IFullCard : MonoBehaviour
{
	public bool extended;
	
	public abstract void Pressed();
	public abstract void Animate();
}
