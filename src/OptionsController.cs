using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// The options screen of the main menu. The choices live in the "options" preference that the login (lang) and SoundManager (music, sfx) read.
public class OptionsController : MonoBehaviour
{
	public Text lblLanguage;
	public OptionsLanguageChooser languageChooser;
	private JSONClass _options;

	void OnDestroy()
	{
		lblLanguage = null;
		languageChooser = null;
	}

	public void Init()
	{
		if (PlayerPrefs.HasKey("options"))
		{
			_options = JSON.Parse(PlayerPrefs.GetString("options")).AsObject;
		}
		else
		{
			_options = new JSONClass();
			_options["lang"] = "en";
			_options["music"] = "1";
			_options["sfx"] = "1";
		}
		lblLanguage.text = LocalizationManager.Instance.GetText("tid_language_" + _options["lang"].Value);
		languageChooser.Init(_options["lang"].Value, this);
		languageChooser.gameObject.SetActive(false);
	}

	public void SetLanguagePressed(string lang)
	{
		LanguageClosed();
		if (lang == _options["lang"].Value)
			return;
		_options["lang"] = lang;
		PlayerPrefs.SetString("options", _options.ToString());
		PlayerPrefs.Save();
		// The texts come with the login, in the language it sends: log in again.
		ConnectionManager.Instance.BackToMenu();
	}

	public void LanguageClosed()
	{
		languageChooser.gameObject.SetActive(false);
	}
}
