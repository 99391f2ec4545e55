/*
 * Shows a speed-up reward card, optionally flipping it and sliding its info frame in from the left
 * after delay + animSpeed. It then sets a generic title, a name looked up by the numeric type, and
 * the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullSpeedUpCard : MonoBehaviour
{
    public SpeedUpCard card;
    public GameObject infoFrameObj;
    public Text lblName;
    public Text lblSpecificName;
    public Text lblNumber;

    public void Init(int type, int number, bool animation = false, float animSpeed = 0.3f, float delay = 0f)
    {
        card.Init(animation, animSpeed, delay);
        if (animation)
        {
            card.Pressed();
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071f, 0);
            LeanTween.move(infoFrameObj.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), animSpeed).setEase(LeanTweenType.linear).setDelay(delay + animSpeed).useEstimatedTime = (true);
        }
        else
        {
            infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        }
        lblName.text = LocalizationManager.Instance.GetText("tid_speedup_title");
        // The type number is embedded in the key, so type 2 looks up "tid_2_speedup_name".
        lblSpecificName.text = LocalizationManager.Instance.GetText("tid_" + type.ToString() + "_speedup_name");
        // A count of 3 shows as "x3".
        lblNumber.text = "x" + number.ToString();
    }
}
