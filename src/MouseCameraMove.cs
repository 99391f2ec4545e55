/*
 * Pans a camera with A/D and W/S along its right and up axes and moves it along its forward axis
 * with the scroll wheel. Q/E orbit this component's own object around the world origin.
 */
using UnityEngine;

public class MouseCameraMove : MonoBehaviour 
{
	public Camera cam;

	public float xSpeed = 1.0f;
	public float rSpeed = 1.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = Vector3.zero;
		if (Input.GetKey (KeyCode.A))
		{
			pos -= cam.transform.right * Time.deltaTime * xSpeed;
		}
		else if (Input.GetKey (KeyCode.D))
		{
			pos += cam.transform.right * Time.deltaTime * xSpeed;
		}

		if (Input.GetKey (KeyCode.W))
		{
			pos += cam.transform.up * Time.deltaTime * xSpeed;
		}
		else if (Input.GetKey (KeyCode.S))
		{
			pos -= cam.transform.up * Time.deltaTime * xSpeed;
		}
		
		if (Input.GetKey (KeyCode.Q))
		{
			// The angle is in degrees, so rSpeed is degrees per second.
			transform.RotateAround(Vector3.zero, cam.transform.up, Time.deltaTime * rSpeed);
		}
		else if (Input.GetKey (KeyCode.E))
		{
			transform.RotateAround(Vector3.zero, cam.transform.up, Time.deltaTime * -rSpeed);
		}

		if (Input.GetAxis ("Mouse ScrollWheel") > 0.0f)
		{
			// Not scaled by deltaTime, so each scrolled frame moves xSpeed units.
			pos += cam.transform.forward * xSpeed;
		}
		else if (Input.GetAxis ("Mouse ScrollWheel") < 0.0f)
		{
			pos += cam.transform.forward * -xSpeed;
		}

		cam.transform.position += pos;
	}
}
