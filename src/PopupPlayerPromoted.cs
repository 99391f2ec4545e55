/*
 * Tells the user a player was promoted. Init shows the name, the icon, and the localized rank name
 * tinted with that rank's gradient colors. Ok closes the popup through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPlayerPromoted : MonoBehaviour 
{
	public Text lblPlayerAndName;
	public Image playerIcon;
	public Text lblRank;
	
	public void Init(string name, int icon, int rank)
	{
		lblPlayerAndName.text = string.Format(LocalizationManager.Instance.GetText("tid_player_NAME_is_now"), name);
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(icon);
		// The rank number is cast to PlayerTidRanks, and the lowercased enum name is used as the
		// localization key.
		lblRank.text =  LocalizationManager.Instance.GetText(((PlayerTidRanks)rank).ToString().ToLower());
		// Each rank from 1 to 4 sets the Gradient top and bottom from element 0 and element 1 of
		// its color array. Any other rank keeps the gradient's current colors.
		switch(rank)
		{
			case 1:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
				break;
			case 2:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
				break;
			case 3:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
				break;
			case 4:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
				break;
		}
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
