/*
 * Full-screen blocker whose text comes either from a localisation key through Init or directly
 * through ShowMsg, which can also hide it after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockerMessager : MonoBehaviour
{
    public Text text;

    private void OnDestroy()
    {
        text    = null;
    }

    public void Init(string msg)
    {
        text.text = LocalizationManager.Instance.GetText(msg);
    }

    public void ShowMsg(string msg, float delay = 0f)
    {
        // A delay of 0, the default, hides the blocker at once and leaves its text unchanged, so
        // ShowMsg(msg) on its own only hides it.
        if (delay == 0)
        {
            StopCoroutine("WaitTillHide");
            this.gameObject.SetActive(false);
            return;
        }

        StopCoroutine("WaitTillHide");

        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            StartCoroutine("WaitTillHide", delay);
        }

        text.text = msg;
    }

    private IEnumerator WaitTillHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
    }
}
