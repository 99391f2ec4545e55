using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Plays its frames once on the Image beside it (the shine of a pay button).
public class AnimatedSprite : MonoBehaviour
{
	public Sprite[] frames;
	public float frameTime = 0.05f;

	void OnDestroy()
	{
		frames = null;
	}

	public void StartAnim()
	{
		StopAllCoroutines();
		StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		Image img = GetComponent<Image>();
		foreach (Sprite frame in frames)
		{
			img.sprite = frame;
			yield return new WaitForSeconds(frameTime);
		}
	}
}
