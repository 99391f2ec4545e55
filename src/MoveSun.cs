using UnityEngine;

public class MoveSun : MonoBehaviour 
{
	public bool isPlanet;
	public bool isSun;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isSun)
			transform.Translate(new Vector3(5,0,0) * Time.deltaTime);

		if(isPlanet)
			transform.Rotate(new Vector3(4,0,0) * Time.deltaTime);
	}
}
