/*
 * A row for one alliance member in the ranking view. It shows name, power, a localized rank label
 * with rank colors and the member icon, and it passes its send and info buttons back to the
 * ranking screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceRankingMemberSlot : MonoBehaviour {

	private AlliancePlayer player;
	private MyAllianceRankingScreen controller;
	
	public GameObject all;
	public LayoutElement layout;
	public Image imgPower;
	public Text lblFlags;
	public Text lblRank;
	public Text lblName;
	public Image imgIcon;
	public Button btnSend;
	private bool invite;

	private void OnDestroy()
	{
		all = null;
		layout = null;
		CleanUpUtils.CleanUp(ref imgPower);
		lblFlags = null;
		lblRank = null;
		lblName = null;
		CleanUpUtils.CleanUp(ref imgIcon);
		CleanUpUtils.CleanUp(ref btnSend);
		player = null;
		controller = null;
	}

	/// <summary>
	/// Only the row marked last gets the 35-unit preferred height; MakeBig sets 335.
	/// </summary>
	public void Init(AlliancePlayer aPlayer, bool last, MyAllianceRankingScreen aController){
		player = aPlayer;
		controller = aController;
		all.SetActive(true);
		lblName.text = player.playerName;
		lblFlags.text = player.power.ToString();
		UpdateRank();
		imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);
		
		if(last){
			layout.preferredHeight = 35;
		}
	}

	public void MakeBig(){
		layout.preferredHeight = 335;
	}

	public int GetPower(){
		// Returns 0 while invite is set, otherwise the member's power.
		if(invite){
			return 0;
		} else {
			return player.power;
		}	
	}

	private void UpdateRank(){
		// The localization key is the PlayerTidRanks name in lower case; only ranks 1 to 4 change
		// the gradient, so other ranks keep their current colors.
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());
		switch(player.rank){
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

	public void SendPressed(){
		controller.SendPressed(player);
	}

	public void InfoPressed(){
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// player.id must be a decimal integer string, or int.Parse throws.
		PopupManager.Instance.ShowOffTooltip(int.Parse(player.id),player.icon);
	}

}
