/*
 * Builds a row of language flags under rootFlags, one for each key in the AVAILABLE_LANGUAGES
 * global, and tracks which flag is highlighted. Flags call SetSelected when they are pressed.
 * SetPressed passes the chosen language to the OptionsController given to Init, and Close tells it
 * the chooser closed, so Init must run before either is called.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class OptionsLanguageChooser : MonoBehaviour
{
    public Text lblLanguage;
	public GameObject rootFlags;
	public GameObject flagPrefab;
	private OptionsController controller;

	private OptionsLanguageFlag selected;
	private string currentLang = "en";

	void OnDestroy()
	{
		lblLanguage = null;
		controller = null;
		rootFlags = null;
		flagPrefab = null;
	}

	public void Init (string language, OptionsController aController)
	{
		controller = aController;
		// Existing children are destroyed first so that calling Init again does not add a second
		// set of flags.
		foreach (Transform child in rootFlags.transform)
		{
			Object.Destroy (child.gameObject);
		}
		Debug.Log (GameDataManager.Instance.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES));
		foreach(KeyValuePair<string, JSONNode> pair in GameDataManager.Instance.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES).AsObject)
		{
			GameObject obj = Instantiate(flagPrefab) as GameObject;
			obj.transform.SetParent(rootFlags.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.GetComponent<OptionsLanguageFlag>().Init(pair.Key, this);
			// The flag for the current language is pressed right away, which goes through
			// SetSelected and highlights it.
			if (language == pair.Key)
			{
				obj.GetComponent<OptionsLanguageFlag>().Pressed();
			}
		}
	}
	
	public void SetPressed()
	{
		// A flag must have been selected first, because selected stays null until the first
		// SetSelected call.
		controller.SetLanguagePressed(selected.lang);
	}
	
	public void SetSelected(OptionsLanguageFlag aSelected)
	{
		// Only one flag stays highlighted, because the previous one is turned off before the new
		// one is stored.
		if (selected != null)
		{
			selected.Deselected();
		}
		selected = aSelected;
		selected.Selected();
	}
	
	public void Close()
	{
		controller.LanguageClosed();
	}
}
