/*
 * Defines a MonoBehaviour whose Start and Update hooks run no code.
 */
using UnityEngine;

public class MainMenuCollect : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
