/*
 * Declares a MonoBehaviour component whose one member, static, keeps the packs' manifest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleManager : MonoBehaviour
{
    public static AssetBundleManifest AssetBundleManifestObject;
}
