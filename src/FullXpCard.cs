/*
 * Shows an XP reward card with the amount as its label. With animation, it flips the card and
 * slides the info frame in, then calls the optional callback when the slide completes. Otherwise
 * it places the frame at once and calls back immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullXpCard : MonoBehaviour
{
    public XpCard card;
    public GameObject infoFrameObj;
    public Text lblName;
    public Text lblLevel;

    public void Init(int xp, bool animation = false, float animSpeed = 0.3f, float delay = 0f, System.Action callback = null)
    {
        card.Init(animation, animSpeed, delay);
        // Labels are set before the animation branch, so they are filled even if the callback runs
        // immediately.
        lblName.text = LocalizationManager.Instance.GetText("tid_xp_reward");
        lblLevel.text = xp.ToString();
        if (animation)
        {
            card.Pressed();
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0f);
            LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), animSpeed).setEase(LeanTweenType.linear).setDelay(delay + animSpeed).setUseEstimatedTime(true).setOnComplete(()=>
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
    }
}
