using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class controlling the chest successful battle button.
/// </summary>
public class ChestButton : MonoBehaviour {

	/// <summary>
	/// The image we are changing when pressing the chest.
	/// </summary>
	public Image myImage;

	/// <summary>
	/// The image to set when the chest is empty.
	/// </summary>
	public Sprite open;

	/// <summary>
	/// The image to set when the chest is closed.
	/// </summary>
	public Sprite closed;


	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref myImage);
		open = null;
		closed = null;
	}

	/// <summary>
	/// Called when the chest is presses.
	/// It shows a chest popup 
	/// </summary>
	public void ChestPressed()
	{
		UIManager.instance.pvpChestPopupControl.gameObject.SetActive(!UIManager.instance.pvpChestPopupControl.gameObject.activeSelf);
		
		if(UIManager.instance.pvpChestPopupControl.gameObject.activeSelf)
		{
			myImage.sprite = open;
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			UIManager.instance.pvpChestPopupControl.Init(GlobalVariables.PvP.ENEMY_PLAYER.GetNumberOfRandomPieces(GlobalVariables.PvP.PIECES),
			                                             GlobalVariables.PvP.ENEMY_PLAYER.GetNumberOfRandomArtifacts(GlobalVariables.PvP.ARTIFACTS));
		}else
		{
			myImage.sprite = closed;
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
		}

	}


}
