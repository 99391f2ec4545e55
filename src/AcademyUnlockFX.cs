/*
 * Exposes inspector references to lock, glow, effect and badge objects only.
 */
using UnityEngine;

public class AcademyUnlockFX : MonoBehaviour {

	public GameObject rightLock;
	public GameObject leftLock;
	public GameObject glowLock;
	public GameObject fxLock;
	public GameObject badge;
	
}
