/*
 * Shows a popup whose title and description are looked up through the localization manager, and
 * closes it through the popup manager after playing the back click when its close button is
 * pressed.
 */
using System;  // for Action
using UnityEngine;
using UnityEngine.UI;

public class PopupUnlocked : MonoBehaviour 
{
    public UnityEngine.UI.Text lblTitle;
    public UnityEngine.UI.Text lblDesc;

    public void Init(string title, string desc)
    {
        //load text
        lblTitle.text = LocalizationManager.Instance.GetText(title);
        lblDesc.text = LocalizationManager.Instance.GetText(desc);
    }

    public void ClosePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        Close();
    }

    private void Close()
    {
        PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>(), true, false, true);
    }
}
