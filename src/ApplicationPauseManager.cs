/*
 * Passes application pause and resume to the registered IForegroundController objects through the
 * single instance that Awake publishes. wasPaused keeps the previous state, so OnForeground is
 * sent only when a resume follows a pause, while every pause sends OnBackground.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApplicationPauseManager : MonoBehaviour
{
    private static ApplicationPauseManager _instance;
    public static ApplicationPauseManager Instance { get { return _instance; } set { _instance = value; } }
    public List<IForegroundController> controllers = new List<IForegroundController>();
    private bool wasPaused;

    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref controllers);
        if(_instance == this)
            _instance = null;
    }

    void Update()
    {
        // The A and S keys simulate pause and resume through the same handler that the engine's
        // pause callback uses.
        if(Input.GetKeyDown(KeyCode.A))
            OnApplicationPause(true);
        if (Input.GetKeyDown(KeyCode.S))
            OnApplicationPause(false);
    }

    void Awake()
    {
        _instance = this;
        wasPaused = false;
    }

    void OnApplicationPause(bool pause)
    {
        foreach(IForegroundController c in controllers)
        {
            // A resume with no recorded pause before it notifies no one.
            if (pause == false && wasPaused == true)
                c.OnForeground();
            else if(pause == true)
                c.OnBackground();
        }
        // Recorded after the loop, so all controllers see the same previous state.
        wasPaused = pause;
    }

    public void Register(IForegroundController c)
    {
        if (!controllers.Contains(c))
            controllers.Add(c);
    }
}
