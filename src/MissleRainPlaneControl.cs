/*
 * Keeps the plane visible for 1.5 seconds, then fades its alpha and destroys it at 0.05, freeing
 * the material copy.
 */
using UnityEngine;

public class MissleRainPlaneControl : MonoBehaviour {

	private float _alpha;
	private Material _myMaterial;
	private float _countTimeToStartFadeOut = 1.5f;
	// Use this for initialization
	void Start () {
		_myMaterial = gameObject.GetComponent<Renderer>().material;
		_alpha = _myMaterial.color.a;
	}
	
	void OnDestroy () {
		if(_myMaterial != null)
			Destroy(_myMaterial);
	}
	
	// Update is called once per frame
	void Update () {
		
		_countTimeToStartFadeOut -= Time.deltaTime;
		if(_countTimeToStartFadeOut > 0)
			return;
		
		// Removes 7% of the remaining alpha per frame, so fade speed depends on frame rate.
		_alpha = Mathf.Lerp(_alpha, 0f, 0.07f);
		_myMaterial.color = new Color(_myMaterial.color.r, _myMaterial.color.g, _myMaterial.color.b, _alpha);
		if(_alpha <= 0.05f)
			Destroy(gameObject);
		
	}

}
