/*
 * Applies one colour to every image in images, at Start with the serialized color and on each
 * SetColor call, which also stores it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlowSprite : MonoBehaviour
{
	public Image[] images;

	public Color color;

	private void Start()
	{
		SetColor(color);
	}

	private void Update()
	{
	}

	public void SetColor(Color aColor)
	{
		color = aColor;
		if (images != null)
		{
			Image[] array = images;
			foreach (Image image in array)
			{
				image.color = color;
			}
		}
	}
}
