/*
 * Loops this RectTransform's scale toward targetSize and back, each way taking duration seconds.
 */
using UnityEngine;

public class SizeTween : MonoBehaviour 
{
	public float duration = 2f;
	public float targetSize = 0.8f;

	void Start()
	{
		LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * targetSize, duration).setLoopPingPong();
	}
}
