using UnityEngine;

/// <summary>
/// Shows a range plane that fades in over half a second with time scale ignored. After the fade-in
/// it waits delay, fades out and destroys itself. If cone is set, the child named mesh is faded
/// instead.
/// </summary>
public class RangePlaneDisapear : MonoBehaviour {

	public bool cone;
	public float delay;
	public bool untilTap;
	private bool _blockNextClick;
	private bool _finished;

	void Start () {
		_blockNextClick = true;
		iTween.FadeFrom(cone? transform.Find ("mesh").gameObject : gameObject, iTween.Hash("time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeIn", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
	}

	void onCompleteFadeIn()
	{
		iTween.FadeTo(cone? transform.Find ("mesh").gameObject : gameObject, iTween.Hash("delay", delay, "time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeOut", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
	}

	void onCompleteFadeOut()
	{
		Destroy(gameObject);
	}

	void LateUpdate()
	{
		if (_finished) {
			return;
		}
		// The first completed single-touch tap with camera movement of 22 or less is only
		// consumed. The next such tap also starts the fade-out.
		if (!_blockNextClick) {
			if (Input.touchCount == 1) {
				Touch touch = Input.GetTouch (0);
				if (touch.phase == TouchPhase.Ended && Mathf.Abs (CameraControl.DELTA_MOVE) <= 22) {
					_finished = true;
					iTween.FadeTo (cone ? transform.Find ("mesh").gameObject : gameObject, iTween.Hash ("delay", delay, "time", 0.5f, "ignoretimescale", true, "alpha", 0f, "oncomplete", "onCompleteFadeOut", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
				}
			} 
		} else {
			if (Input.touchCount != 1) {
			} else if (Input.GetTouch (0).phase == TouchPhase.Ended && Mathf.Abs (CameraControl.DELTA_MOVE) <= 22) {
				_blockNextClick = false;
			}
		}
	}
}
