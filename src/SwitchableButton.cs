/*
 * A toggle that shows one of two images and tints its graphics with the active or inactive colour.
 * Pressing it turns it on and notifies its controller, which turns the others off.
 */
using UnityEngine;
using UnityEngine.UI;


public class SwitchableButton : MonoBehaviour
{
	public bool active;
	public Image activeImage;
	public Image inactiveImage;
	public Color activeColor = Color.white;
	public Color inactiveColor = Color.black;
	private SwitachableButtonsController controller;
	public Graphic[] elements;
	
	void Start()
	{
		RefreshImage();
	}

	public void Pressed()
	{
		// Pressing a button that is already active does nothing, so pressing cannot turn it off.
		if (!active)
		{
			active = !active;
			RefreshImage();
			if (controller != null)
			{
				controller.SetCurrent(this);
			}
		}
	}

	public void RefreshImage()
	{
		activeImage.gameObject.SetActive(active);
		inactiveImage.gameObject.SetActive(!active);

		// Every element gets the same colour, chosen by the active flag.
		foreach (Graphic g in elements)
		{
			g.color = !active ? inactiveColor : activeColor;
		}
	}

	public void SetInactive()
	{
		active = false;
		RefreshImage();
	}

	public void SetController(SwitachableButtonsController aController)
	{
		controller = aController;
	}
	
	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref activeImage);
		CleanUpUtils.CleanUp(ref inactiveImage);
		controller = null;
	}
}
