/*
 * Shows a countdown bar for one timed box and flashes three lights in turn while it runs. Init
 * stores the box and its end timestamp, then restarts the light animation. Update rewrites the
 * remaining time every frame and calls Close once that time drops below zero. Close asks the main
 * menu to refresh its bars and hides this bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimeBoxBar : MonoBehaviour {
    public Image imgIllustration;

    public Text lblTimer;

    public GameObject light1;
    public GameObject light2;
    public GameObject light3;

    private int endTs;
    private int startTs;

    public TimeBoxData boxData;

    public void Init (TimeBoxData aBoxData) {
        boxData = aBoxData;
        startTs = boxData.startTS;
        // The end is the start plus the duration, so a start of 1000 with a duration of 3600 gives
        // 4600, and Update closes the bar at timestamp 4601.
        endTs = startTs + boxData.duration;

        light1.SetActive(false);
        light2.SetActive(false);
        light3.SetActive(true);

        // The coroutine was started by name, so it must also be stopped by name. Stopping it first
        // means that calling Init again does not leave two light cycles running.
        StopCoroutine("Animation");
        StartCoroutine("Animation");
    }

    /// <summary>
    /// Waits 0.9 s before each change, so one full cycle through the three lights takes 2.7 s. Init
    /// leaves light3 on, so the first change moves to light1.
    /// </summary>
    IEnumerator Animation() {
        int step = 1;
        while(true) {
            yield return new WaitForSeconds(0.9f);
            switch(step) {
                case 1: light1.SetActive(true); light2.SetActive(false); light3.SetActive(false); step++; break;
                case 2: light1.SetActive(false); light2.SetActive(true); light3.SetActive(false); step++; break;
                case 3: light1.SetActive(false); light2.SetActive(false); light3.SetActive(true); step = 1; break;
            }
        }
    }

    void Update () {
        int ts = Utils.GetTimestamp();

        lblTimer.text = Utils.SecondsToDHMS(endTs - ts);

        if(endTs - ts < 0) {
            Close();
        }
    }

    void Close() {
        MainMenuController.Instance.RefreshBars();
        gameObject.SetActive(false);
    }

    public void Pressed() {
        MainMenuController.Instance.ShowTimeBox();
    }
}
