/*
 * Offers to buy missing t and u resources with credits. Init converts the amounts to a credit
 * price and shows it on the button. PayWithCreditsPressed then either completes the purchase and
 * closes, or opens the not-enough-credits popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupNoResources : MonoBehaviour
{
    public PayCreditsButton button;

    #region Purchase values
    private int t;
    private int u;
    private int c;
    #endregion

    private Action callback;
    private Action callbackOnClose;

    private void Update()
    {
    }

    /// <summary>
    /// Each positive amount costs that amount divided by the T2C or U2C rate, rounded up; for
    /// instance, 250 t at a rate of 100 costs ceil(2.5) = 3 credits. Amounts of zero or less are
    /// stored as 0 and cost nothing.
    /// </summary>
    public void Init(int at, int au, Action aCallback, Action aCallbackOnClose = null)
    {
        callback = aCallback;
        callbackOnClose = aCallbackOnClose;

        #region save values
        t = at;
        u = au;
        #endregion

        c = 0;
        //add everything in credits.
        if (t > 0)
            c += Mathf.CeilToInt(t / GameDataManager.Instance.GetGlobal(GLOBAL.T2C).AsFloat);
        else
            t = 0;
        if (u > 0)
            c += Mathf.CeilToInt(u / GameDataManager.Instance.GetGlobal(GLOBAL.U2C).AsFloat);
        else
            u = 0;
        
        //now set the text
        button.SetValues(c, true);
    }

    public void PayWithCreditsPressed()
    {
        int leftIron;
        int leftTitan;
        int leftCredits = 0;
        // Checks only whether the player holds c credits.
        if (PlayerManager.Instance.player.ResourcesAvailable(0, 0, c, out leftIron, out leftTitan, out leftCredits))
        {
            //buy with credit works
            SoundManager.instance.playSound(Sounds.SID_BUTTON_BUY_CREDITS, false);
            // The bought t and u are added before the c credits are removed. The caller's callback
            // then runs and the data is saved.
            PlayerManager.Instance.player.AddResources(t, u, 0, false, "buy_with_credits", "buy_with_credits", true);
            Utils.CreateResourcesParticles(0, 0, c, button.gameObject);
            PlayerManager.Instance.player.RemoveResources(0, 0, c, "buy_with_credits", "buy_with_credits", false);

            if (callback != null)
            {
                callback();
            }

            PlayerManager.Instance.player.SaveData();
            if (MainMenuController.Instance != null)
            {
                MegaManager.Instance.UpdateTopBar();
                MegaManager.Instance.UpdateTopBar();
            }

            // ClosePressed also runs callbackOnClose, so after a purchase both callbacks run,
            // callback first.
            ClosePressed();
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        }
        else
        {
            //buy with credit doesnt work.
            PopupManager.Instance.ShowPopupNoCredits(c, callbackOnClose);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        }
    }

    /// <summary>
    /// The popup is closed before callbackOnClose runs.
    /// </summary>
    public void ClosePressed()
    {
        PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>());

        if (callbackOnClose != null)
        {
            callbackOnClose();
        }
    }
}
