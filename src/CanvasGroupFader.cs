/*
 * Fades the alpha of a CanvasGroup in a coroutine that the caller starts, then calls an optional
 * callback.
 */
using UnityEngine;
using System.Collections;

// Fades the alpha of the CanvasGroup beside it, as ImageFader does for an Image.
public class CanvasGroupFader : MonoBehaviour
{
	private CanvasGroup _canvasGroup;

	public CanvasGroup canvasGroup
	{
		get
		{
			// The group is looked up on first use and then cached.
			if (_canvasGroup == null)
				_canvasGroup = GetComponent<CanvasGroup>();
			return _canvasGroup;
		}
	}

	public IEnumerator StartFade(float aTarget, float initialAlpha, float aSpeed, float delay, System.Action aCallback = null)
	{
		canvasGroup.alpha = initialAlpha;
		yield return new WaitForSeconds(delay);
		// MoveTowards lands exactly on the target, so the loop ends. Speed is alpha per second: at
		// 2, a fade from 0 to 1 takes half a second.
		while (canvasGroup.alpha != aTarget)
		{
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, aTarget, Time.deltaTime * aSpeed);
			yield return null;
		}
		if (aCallback != null)
			aCallback();
	}
}
