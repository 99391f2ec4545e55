using UnityEngine;

// The collider along a laser wall's beam; holds the beam's damage per second.
public class LaserWallColliderControl : MonoBehaviour
{
	public float valueForBeam;
}
