/*
 * Each frame lerps _alpha toward 1 by speed and applies it to the Image, and to a child Text when
 * withText is set, with color as the gray level.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaTo1 : MonoBehaviour {

	Image image;
	Text text;

	float _alpha;

	public float speed = 0.02f;
	public float color = 1f;

	public bool withText = true;

	void Awake()
	{
		image = GetComponent<Image>();

		if (withText)
			text = transform.GetChild(0).Find("Text").GetComponent<Text>();
	}
	
	void Update () {
	
		_alpha = Mathf.Lerp(_alpha, 1f, speed);

		image.color = new Color(color, color, color, _alpha);

		if (withText)
			text.color = image.color;
	}
}
