/*
 * Tells the user a player was kicked. Init formats the name into localized text and picks the icon
 * sprite by number, and Ok closes the popup through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPlayerKicked : MonoBehaviour 
{
	public Text lblPlayerAndName;
	public Text lblInfo;
	public Image playerIcon;
	
	/**
	 * Propaga los datos de name e icon en las labels y sprites
	 */
	public void Init(string name, int icon)
	{
		lblPlayerAndName.text =  string.Format(LocalizationManager.Instance.GetText("tid_player_NAME"), name);
		lblInfo.text = LocalizationManager.Instance.GetText("tid_was_kicked");
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>());
	}
	
	public void OkPressed()
	{
		Close();
	}
}
