/*
 * Shows a yes/no popup with literal title and description text, hands the chosen result to an
 * optional callback, and closes itself through the popup manager. A nonzero timeout counts down
 * each frame and answers no when it runs out.
 */
using System;  // for Action
using UnityEngine;
using UnityEngine.UI;
using QualitySettingsUtils;


public class PopupYesNo : MonoBehaviour
{
	public UnityEngine.UI.Text lblTitle;
	public UnityEngine.UI.Text lblDesc;
	private Action<bool> callback;
	[HideInInspector]
	public bool result;
	
    private bool withTimeOut;
    private float countTime;

    // Update is called once per frame
    void Update()
    {
        if (!withTimeOut)
            return;

        // Time.deltaTime follows the time scale, so the countdown stalls while the game is paused.
        countTime -= Time.deltaTime;

        if (countTime <= 0f)
            NoPressed();
    }


    public void Init(string title, string desc, System.Action<bool> aCallback, float timeOut)
    {
        //load text
        lblTitle.text = title;
        lblDesc.text = desc;

        callback = aCallback;

        // Zero disables the timeout. Any other value arms it, even a negative one, and a value at
        // or below zero answers no on the first Update.
        if (timeOut != 0f)
        {
            withTimeOut = true;
            countTime = timeOut;
        }
        else
            withTimeOut = false;
    }

    public void YesPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        result = true;
        Close();
    }

    public void NoPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        result = false;
        Close();
    }

	private void Close()
	{
		SoundManager.instance.PlayClick(ButtonClicks.BACK);

		// The callback runs before the popup is closed and reads the result set by the button that
		// was pressed.
		if (callback != null)
			callback( result );

		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>(), true, false, !PopupManager.Instance.popupSpeedUp.gameObject.activeSelf );
	}
	
}
