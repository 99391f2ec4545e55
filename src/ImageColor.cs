/*
 * Fades an Image's whole color from a start color to a target, optionally repeating. StartFade,
 * run as a coroutine, sets the colors, speed and repeat count, waits the delay, then raises
 * fading; Update steps the color each frame and, on reaching the target, either restarts from the
 * initial color or finishes and invokes the callback. StopColor ends any run at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImageColor : MonoBehaviour
{
    public bool fading = false;
    float speed = 1f;
    Color targetColor;
    System.Action callback;
    Image img;
    int currentTimes;
    Color initialColor;

    void OnDestroy()
    {
        callback = null;
        CleanUpUtils.CleanUp(ref img);
    }

    void Start()
    {
        img = GetComponent<Image>();
    }

    void Update()
    {
        if (fading)
        {
            Color c = img.color;
            // Treats the color as a 4-vector, so speed is the largest RGBA distance moved per
            // second.
            c = Vector4.MoveTowards(c, targetColor, Time.deltaTime * speed);
            img.color = c;
            if (c == targetColor)
            {
                // With times = 3 the fade plays three times; the callback fires only after the
                // third.
                currentTimes--;
                if (currentTimes == 0)
                {
                    fading = false;
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    img.color = initialColor;
                }
            }
        }
    }

    public IEnumerator StartFade(Color aTarget, Color aInitialColor, float aSpeed, float delay, int times, System.Action aCallback = null)
    {
        if (currentTimes > 0)
        {
            yield return null;
        }
        else
        {
            initialColor = aInitialColor;
            currentTimes = times;
            img = GetComponent<Image>();
            Color c = img.color;
            c = initialColor;
            img.color = c;
            targetColor = aTarget;
            speed = aSpeed;
            callback = aCallback;
            yield return new WaitForSeconds(delay);
            fading = true;
        }
    }

    public void StopColor(Color c)
    {
        currentTimes = 0;
        fading = false;
        img.color = c;
    }
}
