using UnityEngine;

// The tutorial's finger that shows a drag: slides from one point to another, again and again.
public class DragFingerControl : MonoBehaviour
{
	public float duration = 1.5f;

	private Vector2 _from;
	private Vector2 _to;
	private float _startTime;
	private RectTransform _rectTransform;

	public void Init(Vector2 from, Vector2 to)
	{
		_from = from;
		_to = to;
		_startTime = Time.realtimeSinceStartup;
		_rectTransform = GetComponent<RectTransform>();
		_rectTransform.anchoredPosition = from;
	}

	void Update()
	{
		if (_rectTransform == null)
			return;
		float t = ((Time.realtimeSinceStartup - _startTime) % duration) / duration;
		_rectTransform.anchoredPosition = _from + (_to - _from) * t;
	}
}
