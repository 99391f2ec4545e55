/*
 * Shows a credit amount in a label and can tint it red or green by whether the player's credits
 * cover it, or restore the label's starting color.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyElement : MonoBehaviour
{
    public Text lbl;
	
	public Color initialColor;
	
    // Use this for initialization
    void Start()
    {
		initialColor = lbl.color;
    }

    public void SetValues(int credits, bool checkAvailable)
    {
        lbl.text = Tools.GetFormatedNumberString(credits);
		
		if(checkAvailable)
		{
		  int playerCredits = PlayerManager.Instance.player.GetCredits();
	    
		  lbl.color = playerCredits < credits ? Color.red : Color.green;
		}
		else
		{
		  lbl.color = initialColor;
		}
    }
}
