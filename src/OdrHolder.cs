/*
 * Component whose Awake, Update and OnDestroy hooks take no action.
 */
using UnityEngine;

public class OdrHolder : MonoBehaviour
{
	void Awake()
	{
	}
	
	void Update()
	{
	}
	
	void OnDestroy()
	{
	}
}
