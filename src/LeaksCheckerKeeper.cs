/*
 * Turns the leak checker on or off from the Inspector flag; when on, it creates the singleton and
 * persists its GameObject so that after each later scene load OnLevelWasLoaded runs a leak check
 * and dump.
 */
using UnityEngine;

public class LeaksCheckerKeeper : MonoBehaviour
{
    #region Fields

    public bool enableLeaksChecker;

    #endregion Fields

    #region Methods

    private void Awake()
    {
        if (enableLeaksChecker)
        {
            LeaksChecker.CreateInstance();
            DontDestroyOnLoad(transform.gameObject);
        }
        else if (LeaksChecker.Instance != null)
        {
            LeaksChecker.CleanupInstance();
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        if (enableLeaksChecker)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            LeaksChecker.Instance.CheckAndDump();
            LeaksChecker.Instance.Clear();
        }
    }

    #endregion Methods
}
