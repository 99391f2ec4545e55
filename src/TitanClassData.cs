/*
 * Holds a titan class value for the object it is attached to.
 */
using UnityEngine;

public class TitanClassData : MonoBehaviour {

    public TitanClass titanClass;
}
