/*
 * Holds one titan part modification in a public field on a GameObject.
 */
using UnityEngine;

using SimpleJSON;

public class TitanModData : MonoBehaviour {
	public TitanPartModification titanMod;	
}
