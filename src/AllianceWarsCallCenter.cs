/*
 * Sends the join-war request and plays a fixed six-stage matchmaking animation on a caller's
 * slider and label. One live instance is reached through Instance, and the stages run as chained
 * coroutines on this object. The callback fires when the last stage ends.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllianceWarsCallCenter : MonoBehaviour {
    private static AllianceWarsCallCenter _instance;
    public static AllianceWarsCallCenter Instance { get { return _instance; } }

    /// <summary>
    /// Only clears the static reference when it still points here, so destroying an older copy
    /// never unsets a newer instance that Awake already registered.
    /// </summary>
    void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    void Awake() { _instance = this; }

    /// <summary>
    /// The PUT to alliance/joinwar goes through MegaManagerAlliance, which invokes callback or
    /// callbackError with the server reply.
    /// </summary>
    public void JoinWars(int alliance, Action<JSONClass> callback, Action<string> callbackError) {
        ObmelorDictionary <string, string> tempDictionary = Utils.CreateCommonDictionary("-1");
        MegaManagerAlliance.Instance.StartCallService("alliance/joinwar", "PUT", tempDictionary, callback, callbackError);
    }

    /// <summary>
    /// Stage k leaves the slider at 0.12 + k/6 (k=0 here, k=6 gives 1.12), so the slider needs a
    /// maxValue of at least 1.12. The waits of 1, 1.4, 0.4, 1.4, 1.4 and 0.4 seconds add up to 6
    /// seconds before callback runs.
    /// </summary>
    public void StartMatchMaking(Slider timer, Text lblTime, Action callback) {
        timer.value = 0.12f;
        lblTime.text = "0 of 6";
        StartCoroutine(MatchStage01(timer, lblTime, callback));
    }

    /// <summary>
    /// Each stage waits, updates slider and label, then starts the next stage as a new coroutine on
    /// this object.
    /// </summary>
    private IEnumerator MatchStage01(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(1);
        timer.value = 0.2866666668f;
        lblTime.text = "1 of 6";
        StartCoroutine((MatchStage02(timer, lblTime, callback)));
    }

    private IEnumerator MatchStage02(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(1.4f);
        timer.value = 0.45333335f;
        lblTime.text = "2 of 6";
        StartCoroutine((MatchStage03(timer, lblTime, callback)));
    }

    private IEnumerator MatchStage03(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(0.4f);
        timer.value = 0.62f;
        lblTime.text = "3 of 6";
        StartCoroutine((MatchStage04(timer, lblTime, callback)));
    }

    private IEnumerator MatchStage04(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(1.4f);
        timer.value = 0.7866667f;
        lblTime.text = "4 of 6";
        StartCoroutine((MatchStage05(timer, lblTime, callback)));
    }

    private IEnumerator MatchStage05(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(1.4f);
        timer.value = 0.95333334f;
        lblTime.text = "5 of 6";
        StartCoroutine((MatchStage06(timer, lblTime, callback)));
    }

    /// <summary>
    /// The last stage sets the full 1.12 value, shows "6 of 6" and calls callback once.
    /// </summary>
    private IEnumerator MatchStage06(Slider timer, Text lblTime, Action callback) {
        yield return new WaitForSeconds(0.4f);
        timer.value = 1.12f;
        lblTime.text = "6 of 6";
        callback();
    }
}
