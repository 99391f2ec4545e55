/*
 * Builds a row of color toggles from the shared flag color list and writes the chosen color into
 * one part of an alliance flag. Init creates the toggles, records each one's index in that list,
 * and switches on the toggle matching the current color. A toggle change maps the clicked image
 * back to its index, stores it in the FlagAlliance field picked by id (0 front symbol, 1 back
 * pattern, 2 flag color), and tints the preview flag and the calling button. Init must run before
 * any toggle callback, since both use togglesColor, flag and btnImg.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllianceFlagColorPicker : MonoBehaviour
{
	public FlagConstructor flagToShow;

	public GameObject colorPrefab;

	private List<ColorToggle> togglesColor;

	private FlagAlliance flag;

	private Image btnImg;
	
	private int id;

	void OnDestroy()
	{
		flagToShow = null;
		colorPrefab = null;
		flag = null;

		if (togglesColor != null)
		{
			for (int i = 0, imax = togglesColor.Count; i < imax; i++)
			{
				ColorToggle toggleData = togglesColor[i];
				CleanUpUtils.CleanUp(ref toggleData.img);
				toggleData.tgl = null;
				togglesColor[i] = null;
			}

			togglesColor.Clear();
			togglesColor = null;
		}

		CleanUpUtils.CleanUp(ref btnImg);
	}

	public void Init(FlagAlliance fa, Image buttonColor, int aId)
	{
		id = aId;
		btnImg = buttonColor;
		flag = fa;

		// Toggles are built only on the first Init; later calls reuse them and change only the
		// target part and the selection.
		if (togglesColor == null)
		{
			togglesColor = new List<ColorToggle>();
			int i = 0;
			foreach (Color color in SharedImagesManagerEx.Instance.flagColors)
			{
				GameObject colorInstance = colorPrefab;

				// The first color reuses the template itself, so n colors give the template plus
				// n-1 clones, all copying its parent and local transform.
				if (i > 0)
				{
					colorInstance = ObjectsInstantiator.LoadObject(colorPrefab);
					colorInstance.transform.SetParent(colorPrefab.transform.parent);
					colorInstance.transform.localScale = colorPrefab.transform.localScale;
					colorInstance.transform.localRotation = colorPrefab.transform.localRotation;
					colorInstance.transform.localPosition = colorPrefab.transform.localPosition;
				}

				ColorToggle toggleData = new ColorToggle();
				Image img = colorInstance.GetComponent<Image>();
				Toggle tgl = colorInstance.GetComponent<Toggle>();
				img.color = color;
				toggleData.img = img;
				toggleData.tgl = tgl;
				toggleData.id = i;
				togglesColor.Add(toggleData);

				i++;
            }
		}

		// For id 2 the selection comes from the stored flag color index; for the symbol parts it
		// comes from the button's current tint.
		SetCurrentColor(id != 2 ? buttonColor.color : SharedImagesManagerEx.Instance.flagColors[flag.color]);
	}

	private void SetCurrentColor(Color color)
	{
		foreach(ColorToggle colorPair in togglesColor)
		{
			if (color == colorPair.img.color)
			{
				colorPair.tgl.isOn = true;
				break;
			}
		}
	}

	private int GetCurrentColor(Image img)
	{
		foreach (ColorToggle colorPair in togglesColor)
		{
			if (img == colorPair.img)
			{
				return colorPair.id;
			}
		}
		// An image not found in the list falls back to index 0, the first shared color.
		return 0;
	}

	public void OnValueChangeColorToggle(Image img)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		switch (id)                                                                 
		{
			case 0:
				flag.frontSymbolColor = GetCurrentColor(img);
				flagToShow.frontSymbol.color = img.color;
				break;
			case 1:
				flag.backPaternColor = GetCurrentColor(img);
				flagToShow.backSymbol.color = img.color;
				break;
			case 2:
				flag.color = GetCurrentColor(img);
				flagToShow.color.color = img.color;
				break;
		}
		btnImg.color = img.color;
	}
}
