/*
 * Shows a titled message with an optional close button; on Close it runs the stored callback, then
 * has PopupManager dismiss it only if it was created closable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupAlert : MonoBehaviour {

    public Text lblTitle;
    public Text lblDesc;

    public Button closeButton;

    Action callback;
    private bool closable;
    bool inBattle;
    [HideInInspector]
    public bool result = false;

    private void Start()
    {
    }

    private void Awake()
    {
    }

    void Update () {
    }

    public void Init(string title, string desc, Action aCallback, bool aClosable, bool ainBattle, bool hideCloseButton = false)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        callback = aCallback;
        closable = aClosable;
        inBattle = ainBattle;
        closeButton.gameObject.SetActive(!hideCloseButton);
    }

    public void Close()
    {
        // In battle the global grid-tap flag is raised before the callback runs, so the next grid
        // tap is ignored.
        if (inBattle)
        {
            GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        }
		if(callback!=null)
			callback();
        if (closable)
        {
            // The last argument is true only while popupSendMessage is hidden.
            PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, !PopupManager.Instance.popupSendMessage.gameObject.activeSelf);
        }
    }
}
