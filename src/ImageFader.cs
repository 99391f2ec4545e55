/*
 * Fades only the alpha of an Image. StartFade, run as a coroutine, sets the start alpha, target,
 * speed and callback, waits the delay, then raises fading; Update then moves alpha toward the
 * target by speed per second and, once it is equal, stops and invokes the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImageFader : MonoBehaviour
{
    public bool fading = false;
    float speed = 1f;
    float targetAlpha;
    System.Action callback;
    Image img;
    void Start()
    {
        img = GetComponent<Image>();
    }

    void Update()
    {
        if (fading)
        {
            Color c = img.color;
            c.a = Mathf.MoveTowards(c.a, targetAlpha, Time.deltaTime * speed);
            img.color = c;
            // MoveTowards lands exactly on the target, so this equality check ends the fade.
            if (c.a == targetAlpha)
            {
                fading = false;
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }

    public IEnumerator StartFade(float aTarget, float initialAlpha, float aSpeed, float delay, System.Action aCallback = null)
    {
        img = GetComponent<Image>();
        Color c = img.color;
        c.a = initialAlpha;
        img.color = c;
        targetAlpha = aTarget;
        speed = aSpeed;
        callback = aCallback;
        yield return new WaitForSeconds(delay);
        fading = true;
    }

}
