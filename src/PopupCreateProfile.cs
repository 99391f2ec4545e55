/*
 * Popup for creating or renaming the player's alliance profile, with a name and an icon chosen
 * from pictureToggles. CreatePressed trims and checks the name, shows the blocker and calls
 * CreateAlliancePlayer. That sends player/settings as POST until the ProfileCreated pref exists
 * and as PUT afterwards, or goes straight to NameUnique when the name is unchanged.
 * SuccessCreating saves the name and icon, closes the popup, sets the pref and reports true to the
 * callback; failures and Close report false. The field i carries the chosen icon index into
 * NameUnique and SuccessCreating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupCreateProfile : MonoBehaviour {

    public BlockerMessager blocker;
	public Toggle[] pictureToggles;
	public InputField nameField;

    private Action<bool> callback;
    /// <summary>
    /// Index of the selected icon toggle; CreateAlliancePlayer sets it and the later callbacks read
    /// it.
    /// </summary>
    private int i;
	
	public void Init(Action<bool> aCallback)
	{
        blocker.gameObject.SetActive(false);
        callback = aCallback;

		// This local shadows the field i and only numbers the toggles, so toggle k shows player
		// icon k.
		int i = 0;

		foreach(Toggle toggle in pictureToggles)
		{
			toggle.transform.Find("Background").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(i);
			i++;
		}
	}

    public void Close() {
        if (callback != null) {
            callback(false);
        }
        PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
    }

    public void CreatePressed() {
        // check name first
        nameField.text = nameField.text.Trim();
        if (String.IsNullOrEmpty(nameField.text)) {
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_no_name"), LocalizationManager.Instance.GetText("tid_no_name_desc"), null);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        } else
		if(nameField.text.ToLower() == "null")
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null);
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
		}
		 else {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            blocker.gameObject.SetActive(true);
            blocker.Init("tid_loading");
            CreateAlliancePlayer();
        }
    }

    public void CreateAlliancePlayer() {
        // If no toggle is on, i ends equal to pictureToggles.Length.
        i = 0;

        foreach(Toggle toggle in pictureToggles)
        {
            if (toggle.isOn) {
                break;
            }
            i++;
        }

		PlayerManager.Instance.player.playerAllianceName = PlayerManager.Instance.player.playerAllianceName.Trim();

		// ProfileCreated is set only in SuccessCreating, so POST is used until a create succeeds
		// on this device.
		if(!PlayerPrefs.HasKey("ProfileCreated"))
		{
			string m = "POST";
			ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
			dictionary.Add("name", nameField.text);  
			dictionary.Add("icon", i.ToString());
			StartCoroutine(
				ConnectionManager.Instance.CallService("player/settings", m, dictionary, SuccessCreating, CouldntCreate)
			);
		}
		else
		{
			// With an unchanged name no check is made; a local reply with unique false and the
			// user's own id leads NameUnique to its PUT branch, which sends only the icon.
			if(nameField.text == PlayerManager.Instance.player.playerAllianceName)
            {
                JSONClass json = new JSONClass();
                json["data"].AsObject["unique"] = new JSONData(false);
                json["data"].AsObject["id"] = new JSONData(ConnectionManager.userID);
                NameUnique(json);
            }
			else
            {
                string m = "PUT";
                ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
                dictionary.Add("name", nameField.text);
                dictionary.Add("icon", i.ToString());
                StartCoroutine(
                    ConnectionManager.Instance.CallService("player/settings", m, dictionary, SuccessCreating, CouldntCreate)
                );
            }
			
		}

    }
    
	/// <summary>
	/// Refuses only when the name is not unique and belongs to another id. Otherwise it POSTs the
	/// name when the id is another player's, or PUTs only the icon when the id is the user's own.
	/// </summary>
	public void NameUnique(JSONClass json)
	{
        if (!json["data"].AsObject["unique"].AsBool && json["data"].AsObject["id"].Value != ConnectionManager.userID)
		{
	        NameNotUniqe(json.ToString());
	        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null);
            return;
		}
        Debug.Log(json.ToString());
		string m = "POST";
		ObmelorDictionary<string, string> dictionary = Utils.CreateCommonDictionary("-1");
        if (json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            dictionary.Add("name", nameField.text);
        }
        else
        {
            m = "PUT";
        }
		dictionary.Add("icon", i.ToString());
		StartCoroutine(
			ConnectionManager.Instance.CallService("player/settings", m, dictionary, SuccessCreating, CouldntCreate)
		);
	}
	
	public void NameNotUniqe(string msg)
	{
		Debug.Log(msg);
		blocker.ShowMsg(msg);
        if (callback != null)
        {
            callback(false);
        }
	}

    /// <summary>
    /// The server reply gets the same uniqueness check before the name and icon are saved.
    /// </summary>
    public void SuccessCreating(JSONClass json) {
        if (!json["data"].AsObject["unique"].AsBool && json["data"].AsObject["id"].Value != ConnectionManager.userID)
        {
            NameNotUniqe(json.ToString());
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_player_name_owned"), LocalizationManager.Instance.GetText("tid_player_name_owned_desc"), null);
            return;
        }
        Debug.Log(json.ToString());
        blocker.ShowMsg(json.ToString());
        PlayerManager.Instance.player.playerAllianceName = nameField.text;
        PlayerManager.Instance.player.playerAllianceIcon = i;
        PlayerManager.Instance.player.SaveData();
        PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
        MegaManager.Instance.UpdateTopBarInfo();
        ChatManager.Instance.Init();
		// Saved after success so later CreateAlliancePlayer calls take the PUT path.
		PlayerPrefs.SetString("ProfileCreated", "1");
		PlayerPrefs.Save();
        if (callback != null)
        {
            callback(true);
        }
    }

    public void CouldntCreate(string msg) {
        Debug.Log(msg);
        blocker.ShowMsg(msg);
        if (callback != null)
        {
            callback(false);
        }
    }
}
