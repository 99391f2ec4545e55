using UnityEngine;
using System.Collections;

/// <summary>
/// Slides a UI panel from startPos to endPos in 0.3 s whenever it is enabled, using estimated real
/// time so it runs while paused. On iPhone the iPhone positions replace these when iPhoneStartPos
/// is nonzero. A nonzero delay waits in real seconds first. ReverseMove slides back and deactivates
/// the panel, and OnDisable snaps it to the start for the next enable.
/// </summary>
public class PauseFrame : MonoBehaviour {

	public Vector2 startPos;
	public Vector2 endPos;
	public Vector2 iPhoneStartPos;
	public Vector2 iPhoneEndPos;
	public float delay;

	void OnEnable()
	{
		if(delay == 0)
		{
			if(Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero)
				GetComponent<RectTransform>().anchoredPosition = iPhoneStartPos;
			else
				GetComponent<RectTransform>().anchoredPosition = startPos;
			LeanTween.move(GetComponent<RectTransform>(), (Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero) ? iPhoneEndPos : endPos , 0.3f).setEase(LeanTweenType.easeOutCirc).setUseEstimatedTime(true);
		}
		else
			StartCoroutine(WaitBeforeTrigger (delay));
	}

	/// <summary>
	/// After the wait this does the same as the undelayed branch of OnEnable.
	/// </summary>
	IEnumerator WaitBeforeTrigger(float dealy)
	{
		yield return StartCoroutine(Tools.WaitForRealSeconds(dealy));
		if(Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero)
			GetComponent<RectTransform>().anchoredPosition = iPhoneStartPos;
		else
			GetComponent<RectTransform>().anchoredPosition = startPos;
		LeanTween.move( GetComponent<RectTransform>(), (Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero) ? iPhoneEndPos : endPos , 0.3f).setEase(LeanTweenType.easeOutCirc).setUseEstimatedTime(true);
	}

	public void ReverseMove()
	{
		LeanTween.move(GetComponent<RectTransform>(), (Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero) ? iPhoneStartPos : startPos , 0.3f).setEase(LeanTweenType.easeInCirc).setUseEstimatedTime(true).onComplete = TurnOff;
	}

	void TurnOff()
	{
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		if(Tools.Is_iPhone() && iPhoneStartPos != Vector2.zero)
			GetComponent<RectTransform>().anchoredPosition = iPhoneStartPos;
		else
			GetComponent<RectTransform>().anchoredPosition = startPos;
	}
}
