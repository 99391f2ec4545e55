using UnityEngine;

// The area around a slowing defense (grid layer 3): a titan inside moves bonus percent slower.
public class ModularAreaControl : MonoBehaviour
{
	public float bonus;
}
