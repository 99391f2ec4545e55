/*
 * A MonoBehaviour with no members or Unity messages, so it adds no behaviour.
 */
using UnityEngine;

public class PlanetPanelControl : MonoBehaviour
{
}
