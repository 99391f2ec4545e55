/*
 * While animating, pulses the object's scale between 1 and 1.1 using the absolute cosine of time;
 * StopAnim puts the scale back to one.
 */
using UnityEngine;

public class BumbForever : MonoBehaviour {

	bool animating;
	public float blinkSpeed = 3.0f;

	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if (animating)
		{
			gameObject.transform.localScale = Vector3.one * (1.0f + Mathf.Abs(Mathf.Cos(Time.time * blinkSpeed)) * 0.1f);
		}
	}


	public void StartAnim() 
	{
        animating = true;
	}

	public void StopAnim() 
	{
		gameObject.transform.localScale = Vector3.one;
		animating = false;
	}

}
