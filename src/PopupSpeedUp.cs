/*
 * A confirm popup for paying credits to speed something up. Init sets texts, the callback and the
 * price. Both buttons end in Close, which reports result to the callback before the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSpeedUp : MonoBehaviour
{

	public Text lblTitle;
	public Text lblDesc;
	public PayCreditsButton creditsButton;

	private int credits;
	private System.Action<bool> callback;
	
	[HideInInspector]
	public bool result;

	// Use this for initialization
	void Start ()
	{
	
	}

	void Awake()
    {
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Init(string title, 
	                 string desc,
	                 System.Action<bool> aCallback,
	                 int aCredits)
	{
		lblTitle.text = title;
		lblDesc.text = desc;
		callback = aCallback;
		credits = aCredits;

        creditsButton.SetValues(credits, true);
	}

    public void ClosePressed()
    {
		SoundManager.instance.PlayClick (ButtonClicks.BACK);
        result = false;
        Close();
    }

	/// <summary>
	/// This only checks that the credits are available. When they are short, the no-credits popup
	/// opens and this popup stays open without calling the callback.
	/// </summary>
	public void CreditsButtonPressed()
	{
		int gold, steel, hardCurrency;
		if (!PlayerManager.Instance.player.ResourcesAvailable(0, 0, credits, out gold, out steel, out hardCurrency))
		{
			PopupManager.Instance.ShowPopupNoCredits(hardCurrency, null);
			SoundManager.instance.PlayClick (ButtonClicks.ERROR);
			result = false;
			return;
		}
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		result = true;
		Close ();
	}

	/// <summary>
	/// The callback runs before the popup closes. Init must have set it, since it is invoked
	/// without a null check.
	/// </summary>
	private void Close()
	{
		callback (result);
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, true);
	}
}
