/*
 * Draws a translucent square for each touching finger under the parent of the given panel. Setup
 * must run before touches arrive, since it sets the camera and panel size. Markers are created
 * once per fingerId and reused. Each frame moves them to the touch. A new touch resets color and
 * scale, and a lift fades and shrinks the marker after _tapLifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VisualTapComponent : MonoBehaviour
{
	public RectTransform _touchesPanel;
	private Camera _cam;
	public Vector2 _panelSize;
	public Vector3 _halfPanelSize;
	[SerializeField]
	private float _tapSize = 100f;
	[SerializeField]
	private float _tapLifetime = 0.5f;
	[SerializeField]
	private float _tapFadeTime = 0.1f;
	[SerializeField]
	private Color _tapColor = new Color(1,0,0,0.25f);
	/// <summary>
	/// Keyed by fingerId. Entries are never removed, so a reused finger id reuses its marker.
	/// </summary>
	private Dictionary<int, RectTransform> _tapsDict = new Dictionary<int, RectTransform>();


	public void Setup(Transform adminPanelTr)
	{
		_touchesPanel = adminPanelTr.parent as RectTransform;
		_cam = Camera.main;
		_panelSize = _touchesPanel.sizeDelta;
		_halfPanelSize = _panelSize * 0.5f;
	}

	private void Update()
	{
		for (int tI = 0; tI < Input.touchCount; tI++)
		{
			Touch touch = Input.GetTouch(tI);
			RectTransform tap = GetVisualTap(touch.fingerId);
			tap.localPosition = GetTouchPos(touch.position);
			switch (touch.phase)
			{
				case TouchPhase.Began:
					ResetTap(tap);
					break;

				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					FinishTap(tap);
					break;
			}
		}
	}

	/// <summary>
	/// Viewport 0..1 is mapped to -1..1, then scaled by half the panel. For example, viewport
	/// (0.75, 0.5) on an 800x600 panel gives (200, 0).
	/// </summary>
	private Vector3 GetTouchPos(Vector3 posInPixels)
	{
		Vector3 res = _cam.ScreenToViewportPoint(posInPixels);
		res = new Vector3(Mathf.Lerp(-1,1,res.x), Mathf.Lerp(-1,1,res.y), 0);
		return new Vector3(res.x*_halfPanelSize.x, res.y*_halfPanelSize.y, 0);
	}

	private RectTransform GetVisualTap(int fingerId)
	{
		if(_tapsDict.ContainsKey(fingerId))
			return _tapsDict[fingerId];

		Image tapImage = new GameObject("Tap "+fingerId).AddComponent<Image>();
		// Markers must not catch raycasts, or they would block the UI under the finger.
		tapImage.raycastTarget = false;
		RectTransform tap = tapImage.rectTransform;
		tap.SetParent(_touchesPanel, false);
		tap.sizeDelta = new Vector2(_tapSize, _tapSize);

		_tapsDict.Add(fingerId, tap);

		return tap;
	}

	private void ResetTap(RectTransform tap)
	{
		tap.GetComponent<Image>().color = _tapColor;
		tap.localScale = Vector3.one;
		// Cancelling pending tweens stops an earlier lift's delayed fade from hiding this new tap.
		LeanTween.cancel(tap.gameObject);
	}
	private void FinishTap(RectTransform tap)
	{
		// Alpha and scale tween together after the same delay, so the marker fades as it shrinks
		// to zero.
		LeanTween.alpha(tap, 0, _tapFadeTime).setDelay(_tapLifetime);
		LeanTween.scale(tap, Vector3.zero, _tapFadeTime).setDelay(_tapLifetime);
	}
}
