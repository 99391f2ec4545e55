/*
 * Drives the form for creating a new alliance or modifying an existing one: editing name, motto,
 * language, flag and join policy, then sending them to the "alliance/state" service. Init picks
 * the working AllianceCreateData, snapshots it as a clone, and shows the main sub-panel; the
 * button handlers switch between the main, flag, colour and language sub-panels and write straight
 * into the working data. CreatePressed validates the inputs and routes to a POST for a new
 * alliance or a PUT when the data's method is "PUT". Each request path checks the cost before
 * sending and again in the success callback before removing resources, saving the player and
 * reinitialising the alliance screen.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllianceCreatePanel : MonoBehaviour
{
	/// <summary>
	/// Working copy that every handler edits; it survives between Init calls, so reopening the
	/// panel without new screen data keeps unsent edits.
	/// </summary>
	public AllianceCreateData allianceCreateData;

	/// <summary>
	/// Clone of the working data taken at the end of Init; the modify path compares against it to
	/// send only changed fields and to decide whether the name changed.
	/// </summary>
	private AllianceCreateData allianceCreateDataPrevious;

	public PayResourcesButton createButton;

	public GameObject mainPanel;

	public GameObject flagPanel;

	public GameObject flagPanelMain;

	public GameObject flagPanelColor;

	public AllianceLanguageChooser languagePanelController;

	public AllianceFlagColorPicker colorPicker;

	public Image languageImage;

	public Image flagSymbol;

	public Image flagBackgroundSymbol;

	public Image flagColorButton;

	public Image flagSymbolButton;

	public Image flagBackgroundSymbolButton;

	public InputField nameInput;

	public InputField mottoInput;

	public FlagConstructor flagMain;

	public FlagConstructor flagFlag;

	public Toggle applyToJoinYes;

	public Toggle applyToJoinNo;

	public Text createButtonText;

	/// <summary>
	/// Graphics tinted white when the name may be changed and gray when it may not; see
	/// FillAllianceInfo.
	/// </summary>
	public Graphic[] disabledName;

	/// <summary>
	/// Screen passed to Init; its blocker is shown while requests run and given the result text
	/// afterwards.
	/// </summary>
	private AllianceCreateFindScreen controller;

	/// <summary>
	/// Drops references when the component is destroyed; the images and the graphic array go
	/// through CleanUpUtils.CleanUp, and the other fields are set to null.
	/// </summary>
	private void OnDestroy()
	{
		allianceCreateData = null;
		allianceCreateDataPrevious = null;
		createButton = null;
		mainPanel = null;
		flagPanel = null;
		flagPanelMain = null;
		flagPanelColor = null;
		languagePanelController = null;
		colorPicker = null;
		CleanUpUtils.CleanUp(ref languageImage);
		CleanUpUtils.CleanUp(ref flagSymbol);
		CleanUpUtils.CleanUp(ref flagBackgroundSymbol);
		CleanUpUtils.CleanUp(ref flagColorButton);
		CleanUpUtils.CleanUp(ref flagSymbolButton);
		CleanUpUtils.CleanUp(ref flagBackgroundSymbolButton);
		nameInput = null;
		mottoInput = null;
		flagMain = null;
		flagFlag = null;
		applyToJoinYes = null;
		applyToJoinNo = null;
		createButtonText = null;
		CleanUpUtils.CleanUp(ref disabledName);
		controller = null;
	}

	/// <summary>
	/// Chooses the data to edit: pending data on the screen (aC.currentAcd) always wins and turns
	/// the button into "modify"; otherwise existing working data is kept, or fresh data with a new
	/// flag is made on first use. currentAcd is cleared after being taken so a later Init does not
	/// reload it over the user's edits.
	/// </summary>
	public void Init(AllianceCreateFindScreen aC)
	{
		if (allianceCreateData == null)
		{
			if (aC.currentAcd != null)
			{
				createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_modify");
				allianceCreateData = aC.currentAcd;
				FillAllianceInfo(aC.currentAcd);
				aC.currentAcd = null;
			}
			else
			{
				createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_create");
				allianceCreateData = new AllianceCreateData();
				allianceCreateData.flag = new FlagAlliance();
			}
		}
		else if (aC.currentAcd != null)
		{
			createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_modify");
			allianceCreateData = aC.currentAcd;
			FillAllianceInfo(aC.currentAcd);
			aC.currentAcd = null;
		}
		else
		{
			createButtonText.GetComponent<UILocalization>().SetNewTid("tid_alliance_create");
		}
		// The snapshot must follow the choice of data above, since the modify request diffs
		// against it.
		allianceCreateDataPrevious = allianceCreateData.Clone();
		flagPanel.SetActive(false);
		languagePanelController.gameObject.SetActive(false);
		mainPanel.SetActive(true);
		flagMain.Init(allianceCreateData.flag);
		controller = aC;
		if (allianceCreateData.method == "PUT")
		{
			createButton.SetValues(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], true);
		}
		else
		{
			createButton.SetValues(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], true);
		}
	}

	/// <summary>
	/// Copies an existing alliance into the form. The name field is locked when changeName is
	/// false, and exactly one join toggle is turned on and selected.
	/// </summary>
	private void FillAllianceInfo(AllianceCreateData acd)
	{
		nameInput.text = acd.allianceName;
		mottoInput.text = acd.motto;
		nameInput.interactable = acd.changeName;
		// Language values are one-based against the sprite list: language 3 shows sprite index 2.
		languageImage.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite(acd.language - 1);
		if (acd.changeName)
		{
			Graphic[] array = disabledName;
			foreach (Graphic graphic in array)
			{
				graphic.color = Color.white;
			}
		}
		else
		{
			Graphic[] array2 = disabledName;
			foreach (Graphic graphic2 in array2)
			{
				graphic2.color = Color.gray;
			}
		}
		if (acd.applyToJoin)
		{
			applyToJoinYes.isOn = true;
			applyToJoinNo.isOn = false;
			applyToJoinYes.Select();
		}
		else
		{
			applyToJoinYes.isOn = false;
			applyToJoinNo.isOn = true;
			applyToJoinNo.Select();
		}
	}

	/// <summary>
	/// Opens the flag editor in its main view and syncs the preview and the three swatch buttons
	/// from the current flag; colour indices look up SharedImagesManagerEx.flagColors.
	/// </summary>
	public void ChangeFlagPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		flagPanel.SetActive(true);
		mainPanel.SetActive(false);
		flagPanelMain.SetActive(true);
		flagPanelColor.SetActive(false);
		flagFlag.Init(allianceCreateData.flag);
		flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
		flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
		flagColorButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.color];
		flagSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.frontSymbolColor];
		flagBackgroundSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.backPaternColor];
	}

	/// <summary>
	/// Randomizes the flag in place and refreshes both flag previews and every sprite and swatch,
	/// so the editor and the main panel show the same result.
	/// </summary>
	public void RandomPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		allianceCreateData.flag.Randomize();
		flagFlag.Init(allianceCreateData.flag);
		flagMain.Init(allianceCreateData.flag);
		flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(allianceCreateData.flag.frontSymbol);
		flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(allianceCreateData.flag.backPatern);
		flagColorButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.color];
		flagSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.frontSymbolColor];
		flagBackgroundSymbolButton.color = SharedImagesManagerEx.Instance.flagColors[allianceCreateData.flag.backPaternColor];
	}

	public void ChangeColorPressed(int id)
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		flagPanelMain.SetActive(false);
		flagPanelColor.SetActive(true);
		// Maps id to the swatch the picker receives: 1 is the background-pattern button, 2 the
		// flag colour button, any other value the front-symbol button.
		Image icon = ((id != 1) ? ((id != 2) ? flagSymbolButton : flagColorButton) : flagBackgroundSymbolButton);
		colorPicker.Init(allianceCreateData.flag, icon, id);
	}

	/// <summary>
	/// Steps the front symbol back and wraps: with 10 symbols, 0 becomes 9. Both flag previews are
	/// re-initialised so they match.
	/// </summary>
	public void FlagSymbolPreviousPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		allianceCreateData.flag.frontSymbol--;
		if (this.allianceCreateData.flag.frontSymbol < 0)
		{
			this.allianceCreateData.flag.frontSymbol = SharedImagesManagerEx.Instance.flagSymbols.Length - 1;
		}
		flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(this.allianceCreateData.flag.frontSymbol);
		flagFlag.Init(this.allianceCreateData.flag);
		flagMain.Init(this.allianceCreateData.flag);
	}

	/// <summary>
	/// Steps forward and wraps past the end: with 10 symbols, 9 becomes 0.
	/// </summary>
	public void FlagSymbolNextPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		allianceCreateData.flag.frontSymbol++;
		if (this.allianceCreateData.flag.frontSymbol >= SharedImagesManagerEx.Instance.flagSymbols.Length)
		{
			this.allianceCreateData.flag.frontSymbol = 0;
		}
		flagSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagSymbol(this.allianceCreateData.flag.frontSymbol);
		flagFlag.Init(this.allianceCreateData.flag);
		flagMain.Init(this.allianceCreateData.flag);
	}

	/// <summary>
	/// Same wrap-around stepping as the front symbol, over the background pattern list.
	/// </summary>
	public void FlagBackgroundSymbolPreviousPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		allianceCreateData.flag.backPatern--;
		if (this.allianceCreateData.flag.backPatern < 0)
		{
			this.allianceCreateData.flag.backPatern = SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length - 1;
		}
		flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(this.allianceCreateData.flag.backPatern);
		flagFlag.Init(this.allianceCreateData.flag);
		flagMain.Init(this.allianceCreateData.flag);
	}

	public void FlagBackgroundSymbolNextPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		allianceCreateData.flag.backPatern++;
		if (this.allianceCreateData.flag.backPatern >= SharedImagesManagerEx.Instance.flagBackgroundSymbols.Length)
		{
			this.allianceCreateData.flag.backPatern = 0;
		}
		flagBackgroundSymbol.sprite = SharedImagesManagerEx.Instance.GetFlagBackgroundSymbol(this.allianceCreateData.flag.backPatern);
		flagFlag.Init(this.allianceCreateData.flag);
		flagMain.Init(this.allianceCreateData.flag);
	}

	/// <summary>
	/// Hides both other sub-panels and opens the language chooser, passing it the current language
	/// and this panel.
	/// </summary>
	public void ChangeLanguagePressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		flagPanel.SetActive(false);
		mainPanel.SetActive(false);
		languagePanelController.gameObject.SetActive(true);
		languagePanelController.Init(allianceCreateData.language, this);
	}

	/// <summary>
	/// Leaves the flag editor for the main panel; flag edits are already in the working data, so
	/// confirming only refreshes the previews.
	/// </summary>
	public void SetFlagPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
		flagPanel.SetActive(false);
		mainPanel.SetActive(true);
		languagePanelController.gameObject.SetActive(false);
		flagFlag.Init(allianceCreateData.flag);
		flagMain.Init(allianceCreateData.flag);
	}

	/// <summary>
	/// Returns from the colour picker to the main flag view; this method itself does not change the
	/// flag data.
	/// </summary>
	public void SetFlagColorPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
		flagPanelMain.SetActive(true);
		flagPanelColor.SetActive(false);
		languagePanelController.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the chosen language and updates its icon with the same one-based offset as
	/// FillAllianceInfo.
	/// </summary>
	public void SetLanguagePressed(int lang)
	{
		SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
		flagPanel.SetActive(false);
		mainPanel.SetActive(true);
		languagePanelController.gameObject.SetActive(false);
		allianceCreateData.language = lang;
		languageImage.sprite = SharedImagesManagerEx.Instance.GetLanguageSprite(lang - 1);
	}

	/// <summary>
	/// Trims both fields and writes the trimmed text back to the inputs before checking them, so
	/// whitespace-only input counts as empty.
	/// </summary>
	public void CreatePressed()
	{
		nameInput.text = nameInput.text.Trim();
		mottoInput.text = mottoInput.text.Trim();
		if (string.IsNullOrEmpty(nameInput.text) || string.IsNullOrEmpty(mottoInput.text))
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_all_fields_required"), LocalizationManager.Instance.GetText("tid_all_fields_required_desc"), null, true);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		// A name that is "null" in any letter case is rejected with the name-taken message.
		if (nameInput.text.ToLower() == "null")
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		// Form values go into the working data only after validation passes.
		allianceCreateData.allianceName = nameInput.text;
		allianceCreateData.motto = mottoInput.text;
		allianceCreateData.applyToJoin = applyToJoinYes.isOn;
		// Modify path: when the name differs from the snapshot, the blocker is shown and
		// NameIsUniqueModify runs with an empty JSON object; an unchanged name goes straight to
		// building the request.
		if (allianceCreateData.method == "PUT")
		{
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			if (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName)
			{
				controller.blocker.gameObject.SetActive(true);
				controller.blocker.Init("tid_loading");
				NameIsUniqueModify(new JSONClass());
			}
			else
			{
				WhenNameIsUniqueForModify();
			}
		}
		else
		{
			// The create path always shows the blocker and proceeds through NameIsUnique, which
			// builds the POST.
			controller.blocker.gameObject.SetActive(true);
			controller.blocker.Init("tid_loading");
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			NameIsUnique(new JSONClass());
		}
	}

	/// <summary>
	/// Builds the PUT for an existing alliance. It first checks the edit cost and, if short, shows
	/// the no-resources popup with CreatePressed as the retry action. Only fields that differ from
	/// the snapshot are added beside the alliance id, so an untouched form sends just the id.
	/// </summary>
	private void WhenNameIsUniqueForModify()
	{
		int needed = 0;
		int playerAmount = 0;
		int coinsAmount = 0;
		if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out needed, out playerAmount, out coinsAmount))
		{
			PopupManager.Instance.ShowPopupNoResources(needed, playerAmount, CreatePressed);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		Debug.Log(allianceCreateData.allianceName + " | " + allianceCreateDataPrevious.allianceName + " | " + (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName));
		ObmelorDictionary<string, string> obmelorDictionary = Utils.CreateCommonDictionary("-1");
		obmelorDictionary.Add("alliance", allianceCreateData.id);
		if (allianceCreateData.allianceName != allianceCreateDataPrevious.allianceName)
		{
			obmelorDictionary.Add("name", allianceCreateData.allianceName);
		}
		if (allianceCreateData.motto != allianceCreateDataPrevious.motto)
		{
			obmelorDictionary.Add("motto", allianceCreateData.motto);
		}
		if (allianceCreateData.language != allianceCreateDataPrevious.language)
		{
			obmelorDictionary.Add("lang", allianceCreateData.language.ToString());
		}
		// Flags are compared with IsSame and sent in their string form.
		if (!allianceCreateData.flag.IsSame(allianceCreateDataPrevious.flag))
		{
			obmelorDictionary.Add("flag", allianceCreateData.flag.ToString());
		}
		if (allianceCreateData.applyToJoin != allianceCreateDataPrevious.applyToJoin)
		{
			// The server field is the inverse of applyToJoin: applyToJoin true sends "false",
			// false sends "true".
			obmelorDictionary.Add("open", (!allianceCreateData.applyToJoin).ToString().ToLower());
		}
		MegaManagerAlliance.Instance.StartCallService("alliance/state", "PUT", obmelorDictionary, SuccessModifyAlliance, CouldntModifyAlliance);
	}

	/// <summary>
	/// Logs the JSON and continues into building the PUT.
	/// </summary>
	public void NameIsUniqueModify(JSONClass json)
	{
		Debug.Log(json);
		WhenNameIsUniqueForModify();
	}

	/// <summary>
	/// Name-taken handling for the modify path: error sound, blocker message and alert; the form
	/// stays open for another try.
	/// </summary>
	public void NameIsntUniqueModify(string msg)
	{
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg, 0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true);
	}

	/// <summary>
	/// A reply whose data carries unique false counts as name taken even here. Otherwise the cost
	/// is checked again before RemoveResources with reason "alliance_mod"; the top bar is refreshed
	/// only when MegaManagerBattle.instance is null. The player is saved, an edit command sent and
	/// the alliance screen reinitialised.
	/// </summary>
	public void SuccessModifyAlliance(JSONClass json)
	{
		if (json["data"].AsObject.ContainsKey("unique") && !json["data"].AsObject["unique"].AsBool)
		{
			NameIsntUniqueModify(json.ToString());
		}
		else
		{
			int needed = 0;
			int playerAmount = 0;
			int coinsAmount = 0;
			if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out needed, out playerAmount, out coinsAmount))
			{
				PopupManager.Instance.ShowPopupNoResources(needed, playerAmount, CreatePressed);
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				controller.blocker.ShowMsg(json.ToString(), 0f);
				// When short on resources at this point, the alliance screen is still
				// reinitialised after the no-resources popup.
				MegaManagerAlliance.Instance.controller.Init(string.Empty);
				return;
			}
			int amount = GameDataManager.Instance.allianceData.editAllianceCost[0];
			int amount2 = GameDataManager.Instance.allianceData.editAllianceCost[1];
			PlayerManager.Instance.player.RemoveResources(amount, amount2, 0, "alliance_mod", "alliance");
			if (MegaManagerBattle.instance == null)
			{
				MegaManager.Instance.UpdateTopBarInfo();
			}
			PlayerManager.Instance.player.SaveData();
			Debug.Log(json);
			controller.blocker.ShowMsg(json.ToString(), 0f);
			CommandManager.Instance.SendAllianceEditCommand();
			MegaManagerAlliance.Instance.controller.Init(string.Empty);
		}
	}

	/// <summary>
	/// Non-empty failure text is parsed as JSON, and data.unique false routes to name-taken
	/// handling. Any other failure plays the error sound and returns to the alliance screen.
	/// </summary>
	public void CouldntModifyAlliance(string msg)
	{
		Debug.Log(msg);
		if (!string.IsNullOrEmpty(msg))
		{
			JSONClass asObject = JSON.Parse(msg).AsObject;
			if (asObject.ContainsKey("data") && asObject["data"].AsObject.ContainsKey("unique") && !asObject["data"].AsObject["unique"].AsBool)
			{
				NameIsntUniqueModify(asObject.ToString());
				return;
			}
		}
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg, 0f);
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}

	/// <summary>
	/// Create path after validation: checks the cost, then sends every field as a POST, with the
	/// same inverted "open" value as the modify request.
	/// </summary>
	public void NameIsUnique(JSONClass json)
	{
		int needed = 0;
		int playerAmount = 0;
		int coinsAmount = 0;
		if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out needed, out playerAmount, out coinsAmount))
		{
			PopupManager.Instance.ShowPopupNoResources(needed, playerAmount, CreatePressed);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			controller.blocker.ShowMsg(json.ToString(), 0f);
			return;
		}
		Debug.Log(json);
		ObmelorDictionary<string, string> obmelorDictionary = Utils.CreateCommonDictionary("-1");
		obmelorDictionary.Add("name", allianceCreateData.allianceName);
		obmelorDictionary.Add("motto", allianceCreateData.motto);
		obmelorDictionary.Add("lang", allianceCreateData.language.ToString());
		obmelorDictionary.Add("flag", allianceCreateData.flag.ToString());
		obmelorDictionary.Add("open", (!allianceCreateData.applyToJoin).ToString().ToLower());
		MegaManagerAlliance.Instance.StartCallService("alliance/state", "POST", obmelorDictionary, SuccessCreatingAlliance, CouldntCreateAlliance);
	}

	/// <summary>
	/// Name-taken handling for creation; unlike the modify version it plays no sound.
	/// </summary>
	public void NameIsntUnique(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg, 0f);
		PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alliance_name_owned"), LocalizationManager.Instance.GetText("tid_alliance_name_owned_desc"), null, true);
	}

	/// <summary>
	/// Mirrors SuccessModifyAlliance for creation: name-taken check, second cost check,
	/// RemoveResources with reason "alliance_add", save, then the created-alliance popup before the
	/// edit command and the screen reinit.
	/// </summary>
	public void SuccessCreatingAlliance(JSONClass json)
	{
		if (json["data"].AsObject.ContainsKey("unique") && !json["data"].AsObject["unique"].AsBool)
		{
			NameIsntUnique(json.ToString());
			return;
		}
		int needed = 0;
		int playerAmount = 0;
		int coinsAmount = 0;
		if (!PlayerManager.Instance.player.ResourcesAvailable(GameDataManager.Instance.allianceData.editAllianceCost[0], GameDataManager.Instance.allianceData.editAllianceCost[1], 0, out needed, out playerAmount, out coinsAmount))
		{
			PopupManager.Instance.ShowPopupNoResources(needed, playerAmount, CreatePressed);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			controller.blocker.ShowMsg(json.ToString(), 0f);
			return;
		}
		int amount = GameDataManager.Instance.allianceData.editAllianceCost[0];
		int amount2 = GameDataManager.Instance.allianceData.editAllianceCost[1];
		PlayerManager.Instance.player.RemoveResources(amount, amount2, 0, "alliance_add", "alliance");
		if (MegaManagerBattle.instance == null)
		{
			MegaManager.Instance.UpdateTopBarInfo();
		}
		PlayerManager.Instance.player.SaveData();
		Debug.Log(json);
		controller.blocker.ShowMsg(json.ToString(), 0f);
		PopupManager.Instance.ShowPopupAllianceCreated(allianceCreateData);
		CommandManager.Instance.SendAllianceEditCommand();
		MegaManagerAlliance.Instance.controller.Init(string.Empty);
	}

	/// <summary>
	/// Same JSON name-taken detection as CouldntModifyAlliance, but a plain failure leaves the form
	/// open instead of reinitialising the alliance screen.
	/// </summary>
	public void CouldntCreateAlliance(string msg)
	{
		if (!string.IsNullOrEmpty(msg))
		{
			JSONClass asObject = JSON.Parse(msg).AsObject;
			if (asObject.ContainsKey("data") && asObject["data"].AsObject.ContainsKey("unique") && !asObject["data"].AsObject["unique"].AsBool)
			{
				NameIsntUnique(asObject.ToString());
				return;
			}
		}
		Debug.Log(msg);
		SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		controller.blocker.ShowMsg(msg, 0f);
	}
}
