/*
 * One language entry in the chooser. Init stores the language key and the owning chooser, fills in
 * the localized name and the flag sprite, and starts with the name and the frame hidden. Pressing
 * the flag hands it to the chooser, which then calls Selected on it and Deselected on the previous
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsLanguageFlag : MonoBehaviour
{
    public Image imgFlag;
    public GameObject frameSelected;
    public Text lblName;
	public string lang;

	private OptionsLanguageChooser controller;

	private void OnDestroy()
	{
        CleanUpUtils.CleanUp(ref imgFlag);
        frameSelected = null;
        lblName = null;
	}

	public void Init(string aLang, OptionsLanguageChooser aChooser)
	{
		lang = aLang;
		controller = aChooser;
        lblName.text = LocalizationManager.Instance.GetText("tid_language_" + lang);
        // The sprite index is the integer stored under this language's key in the
        // AVAILABLE_LANGUAGES global.
        imgFlag.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite(GameDataManager.Instance.GetGlobal(GLOBAL.AVAILABLE_LANGUAGES).AsObject[lang].AsInt);
        lblName.gameObject.SetActive(false);
        frameSelected.gameObject.SetActive(false);
	}
	
	public void Selected()
	{
		frameSelected.gameObject.SetActive(true);
		lblName.gameObject.SetActive(true);
	}
	
	public void Deselected()
	{
		frameSelected.gameObject.SetActive(false);
		lblName.gameObject.SetActive(false);
	}
	
	public void Pressed()
	{
		controller.SetSelected(this);
	}
}
