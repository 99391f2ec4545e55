/*
 * Unity component whose Start and Update callbacks contain no code.
 */
using UnityEngine;

public class TitanIcon : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}
}
