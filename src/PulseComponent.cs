using UnityEngine;

/// <summary>
/// Repeats a one-second linear scale-up to 1.7 times the starting size. Each cycle ends by snapping
/// back and rerunning Start, which resets alpha to 0 to ease toward 1 again.
/// </summary>
public class PulseComponent : MonoBehaviour {

	private Vector3 _initialScale;

	private float _currentAlpha;
	private Material _myMaterial;

	void Start () {
		if(_myMaterial == null)
		{
			_myMaterial = GetComponent<Renderer>().material;
		}
		
		_currentAlpha = 0f;

		_initialScale = transform.localScale;
		iTween.ScaleTo(gameObject, iTween.Hash("time", 1f, "ease", iTween.EaseType.linear, "scale", _initialScale * 1.7f, "oncomplete", "finishScaleUp"));
	}

	void finishScaleUp()
	{
		// Scale is restored before Start reads it, so _initialScale doesn't grow each cycle.
		transform.localScale = _initialScale;
		Start();
	}

	void Update()
	{
		_currentAlpha = Mathf.Lerp(_currentAlpha, 1, 0.03f);

		_myMaterial.color = new Color(_myMaterial.color.r, _myMaterial.color.g, _myMaterial.color.b, _currentAlpha);
	}

}
