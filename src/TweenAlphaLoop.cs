/*
 * Pulses the alpha of this object's Image between initial and end, sweeping forward and back over
 * duration seconds with the cycle shifted by delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenAlphaLoop : MonoBehaviour
{
	public float initial	= 0.7f;
	public float end		= 1f;
	public float	delay	= 0.4f;
	public float	duration	= 2f;

	Image	img = null;
	bool	tweening = false;

	// Use this for initialization
	void Start ()
	{
		img = GetComponent<Image>();

		Color col = img.color;
		col.a = initial;

		tweening = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( tweening )
		{
			Color col = img.color;

			float	pingPong	=	Mathf.PingPong(Time.time + delay, duration);
			col.a	= Mathf.Lerp(initial, end, pingPong / duration);

			img.color = col;
		}
	}
}
