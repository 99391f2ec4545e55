/*
 * Shows a chat participant's icon: a player value of zero keeps the loading object on and the
 * button disabled, otherwise the sprite is fetched by icon id; a press forwards to the chat line's
 * tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerIconChat : MonoBehaviour
{
	public GameObject loadingObj;
	public Image imgPlayerIcon;

	private int player;
	private int iconId;

	public ChatLine chatLine;
    public Button btn;
	
	private void OnDestroy()
	{
		loadingObj = null;
		CleanUpUtils.CleanUp (ref imgPlayerIcon);
		chatLine = null;
	}
	
	public void Init(ChatLine  aChatLine, int aplayer, int aiconId)
	{
		player = aplayer;
		iconId = aiconId;

        chatLine = aChatLine;

	
		// Zero leaves the icon sprite unchanged.
		if (player == 0) {
			loadingObj.SetActive (true);
            btn.interactable = false;
        } else {
			imgPlayerIcon.sprite =  SharedImagesManagerEx.Instance.GetPlayerIcon (iconId);
			loadingObj.SetActive (false);
            btn.interactable = true;
        }
	}

   
    public void Pressed()
    {
        Debug.Log("pressed");
        chatLine.ShowTooltip();
    }
  
}
