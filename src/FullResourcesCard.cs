/*
 * Shows a titanium, uranium or credits reward card. With animation, Init flips the card and slides
 * the info frame in from the left, then calls the optional callback when the slide completes.
 * Without animation, the frame is placed at once and the callback runs immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullResourcesCard : MonoBehaviour
{
    public ResourcesCard card;
    public GameObject infoFrameObj;
    public Text lblName;
    public Text lblNumber;

    public void Init(int t, int u, int c, bool animation = false, float animSpeed = 0.3f, float delay = 0f, System.Action callback = null)
    {
        card.Init(t, u, c, animation, animSpeed, delay);
        if (animation)
        {
            card.Pressed();
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0);
            // The slide starts after delay + animSpeed and lasts animSpeed.
            LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), animSpeed)
                .setEase(LeanTweenType.linear).setDelay(delay + animSpeed).setUseEstimatedTime(true).setOnComplete(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }
        else
        {
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            if (callback != null)
            {
                callback();
            }
        }

        // Only one resource is shown, with titanium first, then uranium, then credits. For
        // example, t=0, u=5, c=100 shows uranium 5, and all zeros shows credits 0.
        if (t > 0)
        {
            lblName.text = LocalizationManager.Instance.GetText("tid_titanium_name");
            lblNumber.text = t.ToString();
        }
        else if (u > 0)
        {
            lblName.text = LocalizationManager.Instance.GetText("tid_uranium_name");
            lblNumber.text = u.ToString();
        }
        else
        {
            lblName.text = LocalizationManager.Instance.GetText("tid_credits_name");
            lblNumber.text = c.ToString();
        }
    }
}
