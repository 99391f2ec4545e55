/*
 * Animates a LayoutElement's preferred width: StartResize, run as a coroutine, sets the start
 * width and target, waits the delay, then raises resizing; Update moves the width toward the
 * target by speed per second and, on arrival, stops and calls back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LayoutElementResize : MonoBehaviour
{
    public bool resizing = false;
    float speed = 1f;
    float targetSize;
    System.Action callback;
    LayoutElement le;

    void OnDestroy()
    {
        callback = null;
        le = null;
    }

    void Update()
    {
        if (resizing)
        {
            // le is only set by StartResize, so resizing must not be raised without that call.
            le.preferredWidth = Mathf.MoveTowards(le.preferredWidth, targetSize, Time.deltaTime * speed);
            if (le.preferredWidth == targetSize)
            {
                resizing = false;
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }

    public IEnumerator StartResize(float aTarget, float initialSize, float aSpeed, float delay, System.Action aCallback = null)
    {
        le = GetComponent<LayoutElement>();
        le.preferredWidth = initialSize;
        targetSize = aTarget;
        speed = aSpeed;
        callback = aCallback;
        yield return new WaitForSeconds(delay);
        resizing = true;
    }
}
