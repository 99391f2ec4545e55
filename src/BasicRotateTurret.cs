using UnityEngine;

// Turns a defense model slowly around its vertical axis, for the defense info panel.
public class BasicRotateTurret : MonoBehaviour
{
	public float speed = 20f;

	void Update()
	{
		transform.Rotate(Vector3.up, speed * Time.deltaTime);
	}
}
