/*
 * Drives a horizontal scroll strip of seven languages and reports the chosen one, 1-based as in
 * AllianceLanguages, to AllianceCreatePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AllianceLanguageChooser : MonoBehaviour
{
	public ScrollRect scroll;

	public Text lblLanguage;

	private AllianceCreatePanel controller;

	private int currentLang = 1;

	private bool canSnap = true;

	void OnDestroy()
	{
		scroll = null;
		lblLanguage = null;
		controller = null;
	}

	public void Init(int language, AllianceCreatePanel aController)
	{
		controller = aController;
		scroll.horizontalNormalizedPosition = (language - 1) / 6f - 0.02f;
		lblLanguage.text = ((AllianceLanguages)language).ToString().ToUpper();
	}

	public void SetPressed()
	{
		controller.SetLanguagePressed(currentLang + 1);
	}

	public void OnScrollChanged(Vector2 pos)
	{
		// Position 0..1 maps to a 0-based index 0..6; e.g. 0.5 gives 3, which is shown and
		// reported as language 4.
		currentLang = Mathf.RoundToInt(scroll.horizontalNormalizedPosition * 6f);
		if (currentLang < 0)
			currentLang = 0;
		else if (currentLang > 6)
			currentLang = 6;

		lblLanguage.text = ((AllianceLanguages)(currentLang + 1)).ToString().ToUpper();
	}

	void Update()
	{
		// Snaps once after each drag ends, and once on the first frame because canSnap starts
		// true.
		if (!canSnap)
			return;

		canSnap = false;
		scroll.horizontalNormalizedPosition = currentLang / 6f - 0.02f;
	}

	public void OnBeingDrag()
	{
		canSnap = false;
	}

	public void OnEndDrag()
	{
		canSnap = true;
	}
}
