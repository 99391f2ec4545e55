using UnityEngine;

// A player slot of the admin ClonePlayer scene; its backgrounds come through ClonePlayerSlotLod.
public class ClonePlayerSlot : MonoBehaviour
{
	public Sprite[] bgs;
}
