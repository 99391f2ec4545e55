/*
 * Hides its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class OdrLoadingIndicator : MonoBehaviour
{
	private GameObject _go;

	void Awake()
	{
		_go = gameObject;
		_go.SetActive(false);
	}
	
	void Update()
	{
	}
}
