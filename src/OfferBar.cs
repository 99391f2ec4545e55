/*
 * Shows a timed offer banner that counts down to its end time, hides itself when time runs out and
 * opens the offer popup when pressed. Init must run first: it stores the offer data used by
 * Pressed, computes the end time that Update reads, picks the title and image, and restarts a
 * coroutine that lights three lamps in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class OfferBar : MonoBehaviour {
    public Image imgIllustration;
    public Text lblTimer, lblTitle;
    public Sprite[] images;
    public GameObject light1, light2, light3;

    /// <summary>
    /// End time in the same unit as Utils.GetTimestamp: the start timestamp plus the offer's time
    /// value.
    /// </summary>
    int endTs;
    
    OfferTypes offerType;
    int startTs;
    JSONClass data;
    object additinalData;
    string key;

    public void Init(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData) {
        this.offerType = offerType;
        this.startTs = startTs;
        this.data = data;
        this.additinalData = additinalData;
        this.key = key;

        endTs = startTs + data["time"].AsInt;

        // The illustration value is 1-based; a value of 1 selects images[0].
        imgIllustration.sprite = images[data["illustration"].AsInt - 1];

        // Offer types not listed here leave the title text from the previous Init.
        switch (offerType) {
            case OfferTypes.TITAN_COMPLETED:
                lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_titan_complete");
                break;
            case OfferTypes.LAST_PART:
                lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_last_part");
                break;
            case OfferTypes.PLAYER_LEVEL_UP:
            case OfferTypes.DOLLARS_SPENT:
                lblTitle.text = LocalizationManager.Instance.GetText("tid_static_title_starter_pack");
                break;
        }

        light1.SetActive(false);
        light2.SetActive(false);
        light3.SetActive(true);

        // The coroutine is started by name, so stopping it by the same name first keeps a repeated
        // Init from running two light loops.
        StopCoroutine("Animation");
        StartCoroutine("Animation");
    }

    /// <summary>
    /// Lights one lamp at a time in the order 1, 2, 3 and repeats, changing every 0.9 seconds,
    /// until the object is deactivated or the coroutine is stopped.
    /// </summary>
    IEnumerator Animation() {
        int step = 1;

        while (true) {
            yield return new WaitForSeconds(0.9f);

            switch (step) {
                case 1:
                    light1.SetActive(true);
                    light2.SetActive(false);
                    light3.SetActive(false);
                    step++;
                    break;
                case 2:
                    light1.SetActive(false);
                    light2.SetActive(true);
                    light3.SetActive(false);
                    step++;
                    break;
                case 3:
                    light1.SetActive(false);
                    light2.SetActive(false);
                    light3.SetActive(true);
                    step=1;
                    break;
            }
        }
    }

    void Update () {
        int ts = Utils.GetTimestamp();
        lblTimer.text = Utils.SecondsToDHMS(endTs - ts);

        // The banner closes only once the remaining time is negative, so a remaining time of zero
        // is still shown.
        if (endTs - ts < 0) {
            Close();
        }
    }

    /// <summary>
    /// Deactivating the object also stops Update and the light coroutine.
    /// </summary>
    void Close() {
        MainMenuController.Instance.RefreshBars();
        gameObject.SetActive(false);
    }

    public void Pressed() {
        PopupManager.Instance.ShowPopupOffer(offerType, key, data, startTs, additinalData);
    }
}
