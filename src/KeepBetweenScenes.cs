/*
 * Marks its own GameObject to survive scene loads once it starts.
 */
using UnityEngine;

public class KeepBetweenScenes : MonoBehaviour
{
	void Start ()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Update () 
	{
	
	}
}
