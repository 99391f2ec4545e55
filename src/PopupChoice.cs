/*
 * A two-option dialog that passes true or false to the stored callback, then closes either through
 * PopupManager or by deactivating its own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupChoice : MonoBehaviour
{

    public Text lblTitle;
    public Text lblDesc;

    public Text c1;
    public Text c2;

    Action<bool> callback;
    bool         fromManager;

    [HideInInspector]
    public bool result = false;

    private void Start()
    {
    }

    private void Awake()
    {
    }

    void Update()
    {
    }

    public void Init(string title, string desc, string tC1, string tC2, Action<bool> aCallback, bool aFromManager)
    {
        lblTitle.text = title;
        lblDesc.text = desc;
        callback = aCallback;
        c1.text = tC1;
        c2.text = tC2;
        fromManager = aFromManager;
    }

    public void YesPressed()
    {
        // Close also plays the BACK click, so a confirmation plays both sounds.
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);

        // result is set before Close so the callback receives the chosen answer.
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

        // The callback is called without a null check, so Init must have supplied one; it runs
        // before the popup closes.
        callback(result);

        // To close this panel, we pass it as the popup if it comes from the manager or directly deactivate it
        if(fromManager)
            PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, true, true);
        else
            gameObject.SetActive(false);

    }
}
