/*
 * Shows a game mode's title, description and icon; on close it dismisses itself and sets the flag
 * that ignores the next grid tap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupGamemodes : MonoBehaviour {

    public Text lblTitle;
    public Text lblDesc;
    public Image iconImg;

    public void Init(String title, String desc, Sprite icon)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        iconImg.sprite = icon;
        iconImg.SetNativeSize();
    }

    public void Close()
    {
        PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, true);
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
    }
}
