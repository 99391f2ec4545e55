/*
 * Plain holder pairing an Image and a Toggle with an integer id.
 */
using UnityEngine.UI;

public class ColorToggle
{
	public Image img;

	public Toggle tgl;

	public int id;
}
