/*
 * Takes a memory snapshot through SimpleMemoryProfiler once per scene when enableMemoryProfiler is
 * set. The snapshot is taken either as the level loads (isOnLoad) or from Update once the scene
 * has run for dumpDelay seconds. With isIncremental, the last snapshot in _previous is the
 * baseline for the next DumpAndSave, so dumps chain from scene to scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MemoryProfilerKeeper : MonoBehaviour
{
    public float dumpDelay = 2.0f;

    private const string OnLoadedFormat = "{0}_OnLoaded";
    private const string OnUpdateFormat = "{0}_OnUpdate";
    private const string GOsDumpFilename = "GameObjects";

    public bool enableMemoryProfiler;
    public bool isIncremental;
    public bool isOnLoad;

    private string _previousLevel = string.Empty;
    private SimpleMemoryProfiler _previous;
    private GameObject _go;

    void Awake()
    {
        if (enableMemoryProfiler)
        {
            // The keeper must survive scene changes to keep _previous. The flag is read only here,
            // so turning it on later does not keep the object alive.
            DontDestroyOnLoad(transform.gameObject);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (enableMemoryProfiler)
        {
            if (isOnLoad)
            {
                // Unloading unused assets and collecting first keeps garbage from the old scene
                // out of the on-load snapshot.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();

                var currentProfiler = new SimpleMemoryProfiler(string.Format(OnLoadedFormat, SceneManager.GetActiveScene().name), true);

                currentProfiler.DumpAndSave((isIncremental && _previous != null) ? _previous : null);
                _previous = currentProfiler;
            }
        }
    }

    void Update()
    {
        DebugUtils.stopWatch.StartFrame();

        string sceneName = SceneManager.GetActiveScene().name;

        if (enableMemoryProfiler)
        {
            if (!isOnLoad && _previousLevel != sceneName)
            {
                if (Time.timeSinceLevelLoad > dumpDelay)
                {
                    // The name is stored only when a dump runs, so every frame retries until the
                    // delay has passed. Reloading a scene with the same name produces no new dump.
                    _previousLevel = sceneName;
                    var currentProfiler = new SimpleMemoryProfiler(string.Format(OnUpdateFormat, sceneName), true);

                    currentProfiler.DumpAndSave((isIncremental && _previous != null) ? _previous : null);
                    _previous = currentProfiler;
                }
            }
        }
    }
}
