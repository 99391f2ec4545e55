/*
 * Declares an empty MonoBehaviour component with no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleManager : MonoBehaviour
{
}
