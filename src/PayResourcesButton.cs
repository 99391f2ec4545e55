/*
 * Shows a titanium and uranium price on a button, hiding any amount that is zero and always hiding
 * the black coin row. When checking is on and the button is missing or interactable, Refresh
 * colors each amount by whether the player's current resources cover it. Otherwise it copies the
 * button's disabled or normal tint onto all three labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayResourcesButton : MonoBehaviour
{
    public Text lblTitanium;
    public Text lblUranium;
    public Text lblBlackCoins;

	public Color availableColor;
	public Color notEnoughtColor;
    public Color normalColor;

	private int titanium;
	private int uranium;
	private bool checkAvailable;

	public GameObject rootTitanium;
	public GameObject rootUranium;
	public GameObject rootBlackcoins;
	public Button button;

	private void OnDestroy()
	{
        lblTitanium = null;
        lblUranium = null;
        lblBlackCoins = null;
        rootTitanium = null;
        rootUranium = null;
        rootBlackcoins = null;
        CleanUpUtils.CleanUp(ref button);
	}
	
	public void SetValues(int aTitanium, int aUranium, bool aCheckAvailable = true)
	{
		titanium = aTitanium;
		uranium = aUranium;
		checkAvailable = aCheckAvailable;
		if(rootTitanium != null)
			rootTitanium.SetActive(titanium != 0);
		if(rootUranium != null)
			rootUranium.SetActive(uranium != 0);
		if(rootBlackcoins != null)
			rootBlackcoins.SetActive(false);
		Refresh();
	}
	
	public void UpdateColors(int t, int u)
	{
        if (lblTitanium != null)
		    lblTitanium.color = t < titanium ? notEnoughtColor : availableColor;
        if (lblUranium != null)
		    lblUranium.color = u < uranium ? notEnoughtColor : availableColor;
	}
	
	public void Refresh()
	{
		if (lblTitanium != null)
		    lblTitanium.text = Tools.GetFormatedNumberString(titanium);
        if (lblUranium != null)
		    lblUranium.text = Tools.GetFormatedNumberString(uranium);

		// A missing button counts as usable, so affordability colors still apply to a price shown
		// without a button.
		if (button == null || button.interactable)
		{
			if (checkAvailable)
			{
				int currTitanium = PlayerManager.Instance.player.GetTitanium();
				int currUranium = PlayerManager.Instance.player.GetUranium();
				UpdateColors (currTitanium, currUranium);
				AnimatedSprite[]sprites = GetComponentsInChildren<AnimatedSprite>();
				foreach(AnimatedSprite s in sprites)
					s.StartAnim();
				return;
			}
		}
		// Without a button there is no tint to copy, so an unchecked price keeps the colors it
		// already had.
		if(button == null)
			return;
		if(!button.interactable)
		{
			// These tint writes need all three labels assigned, including lblBlackCoins, whose row
			// SetValues hides.
			lblTitanium.color = button.colors.disabledColor;
			lblUranium.color = button.colors.disabledColor;
			lblBlackCoins.color = button.colors.disabledColor;
		}
		else
		{
			lblTitanium.color = button.colors.normalColor;
			lblUranium.color = button.colors.normalColor;
			lblBlackCoins.color = button.colors.normalColor;
		}
	}
}
