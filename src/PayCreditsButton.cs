/*
 * Shows a credit price on a button and colors it by whether the player can afford it. SetValues
 * stores the price and whether to check funds, then Refresh writes the label and picks a color. It
 * uses the affordability color while the button is active, interactable and checking; the button's
 * disabled color when it is not interactable; and normalColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayCreditsButton : MonoBehaviour
{
    public Text lblCredits;
	public Color availableColor = Color.white;
	public Color notEnoughtColor = Color.red;
    public Color normalColor = Color.white;
	public Button button;
	
	private int credits;
	private bool checkAvailable;

	private void OnDestroy()
	{
        lblCredits = null;
		CleanUpUtils.CleanUp(ref button);
	}

    void Start()
    {
        
    }

	public void UpdateColors(int c)
	{
		if(lblCredits != null)
			lblCredits.color = c < credits ? notEnoughtColor : availableColor;
	}
	
	public void SetValues(int aCredits, bool aCheckAvailable = true)
	{
		credits = aCredits;
		checkAvailable = aCheckAvailable;
		Refresh();
	}
	
	public void Refresh()
	{
        if (lblCredits != null)
		    lblCredits.text = Tools.GetFormatedNumberString(credits);

		if (button.gameObject.activeSelf && button.interactable && checkAvailable)
		{
			int currCredits = PlayerManager.Instance.player.GetCredits();
			if(lblCredits != null)
				lblCredits.color = currCredits < credits ? notEnoughtColor : availableColor;
			// Child AnimatedSprites start animating only in the checked, usable state.
			AnimatedSprite[]sprites = GetComponentsInChildren<AnimatedSprite>();
			foreach(AnimatedSprite s in sprites)
				s.StartAnim();
		}
		else if(!button.interactable)
		{
            if (lblCredits != null)
				lblCredits.color = button.colors.disabledColor;
		}
        else if (lblCredits != null)
        {
            lblCredits.color = normalColor;
        }
	}
}
