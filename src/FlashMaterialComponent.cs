/*
 * Fades the material's alpha back and forth between 1 and 0, each leg taking one real-time second,
 * unaffected by time scale. The original colour is restored on destroy.
 */
using UnityEngine;

public class FlashMaterialComponent : MonoBehaviour {

	private const float ColorAnimationDuration = 1f; 
	private const float ColorValueMin = 0f;
	private const float ColorValueMax = 1f;
	private Color _initialColor;
	private Color _newColor;
	private float _startTime;
	private Material _rendererMaterial;
	private float _alphaValueFrom;
	private float _alphaValueTo;

	void Awake () {
		_rendererMaterial = gameObject.GetComponent<Renderer>().material;

		_newColor = _initialColor = _rendererMaterial.color;
		_alphaValueFrom = ColorValueMax;
		_alphaValueTo = ColorValueMin;

		_startTime = Time.realtimeSinceStartup;
	}


	void Update ()
	{
		float time = Time.realtimeSinceStartup;
		// delta is the clamped fraction of the current leg; 0.4 s into a 1-to-0 leg gives alpha
		// 0.6.
		float delta = Mathf.Min((time - _startTime) / ColorAnimationDuration, ColorValueMax);
		_newColor.a = (ColorValueMax - delta) * _alphaValueFrom + delta * _alphaValueTo;
		_rendererMaterial.color = _newColor;
		if (delta >= ColorValueMax) {
			_startTime = time;
			_alphaValueFrom = _newColor.a;
			// At the end of a leg the endpoints swap.
			_alphaValueTo = (_alphaValueFrom <= ColorValueMin) ? ColorValueMax : ColorValueMin;
		}
	}
	
	void OnDestroy () {
		_rendererMaterial.color = _initialColor;
	}


}
