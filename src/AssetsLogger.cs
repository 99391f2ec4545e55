/*
 * Debug component that, once at least one scene is assigned, survives scene loads and checks on
 * each load whether the new active scene is one it should record. For such a scene it restarts a
 * real-time timer, and Update calls DumpData whenever the timer's Update returns true. OnGUI draws
 * buttons that call SaveData and ClearData, and the static helpers build the log file names from
 * the public constants.
 */
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class AssetsLogger : MonoBehaviour
{
    public const string FileExtension = ".log";
    public const string PrefabsFileName = "GameObjectsToStay";
    public const string TexturesFileName = "TexturesToStay";
    public const string ScenesFileName = "ScenesFileName";

    private const string TexturesToCollect = "Atlas";
    private const string TexturesAndPrefabsFilter = "Assets/Resources";

    /// <summary>
    /// Scene assets chosen in the Inspector; only their names are kept, to compare against the
    /// active scene name.
    /// </summary>
    public Object[] scenesToLog;
    public bool isEnabled;
    public float collectionFrequencySeconds;
    private string[] scenesNames;

    private StringBuilder _stringBuilder = new StringBuilder();

    private bool _recordLevel;
    private RealtimeTimer _collectionTimer;

    void Awake()
    {
        // With no scenes listed, the logger turns itself off whatever isEnabled was set to in the
        // Inspector, and scenesNames stays null; IsLevelRecordable is not reached then, because
        // isEnabled short-circuits it.
        var scenesCount = ListUtils.Count(scenesToLog);
        if (scenesCount > 0)
        {
            scenesNames = new string[scenesCount];
            for (var i = 0; i < scenesCount; i++)
            {
                var scene = scenesToLog[i];
                // A null slot leaves a null name, which never equals the active scene name.
                if (scene != null)
                    scenesNames[i] = scene.name;
            }
            isEnabled = true;

            if (_collectionTimer == null)
                _collectionTimer = new RealtimeTimer(collectionFrequencySeconds);

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            isEnabled = false;
        }
    }

    void OnDestroy()
    {
        RefToUriUtils.Clear(_stringBuilder);
        _stringBuilder = null;
    }

    void OnLevelWasLoaded(int level)
    {
        // _recordLevel is reassigned on every load, so moving to an unlisted scene stops the
        // periodic dump.
        if (!(_recordLevel = isEnabled && IsLevelRecordable()))
            return;

        _collectionTimer.Reset();
    }

    void Update()
    {
        if (!_recordLevel)
            return;

        if (_collectionTimer.Update(Time.realtimeSinceStartup))
            DumpData();
    }

	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Space(100);
		GUILayout.BeginVertical();

		if (GUILayout.Button("Save dumped data"))
		{
			SaveData();
		}

		if (GUILayout.Button("Clear dumped data"))
		{
			ClearData();
		}

		GUILayout.EndVertical();
        GUILayout.EndHorizontal();
	}

    void DumpData()
    {
    }

    void SaveData()
    {
    }

    void ClearData()
    {
    }

    static string GameObjectsFilter(GameObject go, string goUri)
    {
        return null;
    }

    static string TexturesFilter(Texture texture, string textureUri)
    {
        return null;
    }

    private bool IsLevelRecordable()
    {
        var activeSceneName = SceneManager.GetActiveScene().name;
        int i = 0, count = scenesNames.Length;
        for(; i < count; i++)
        {
            if (scenesNames[i] == activeSceneName)
            	return true;
        }
        return false;
    }

    void DumpAndSaveScenes(string fileName)
    {
    }

    /// <summary>
    /// Each name is the constant plus FileExtension; for example "GameObjectsToStay" plus ".log"
    /// gives "GameObjectsToStay.log".
    /// </summary>
    public static string GetPrefabsFileName()
    {
        return PrefabsFileName + FileExtension;
    }

    public static string GetTexturesFileName()
    {
        return TexturesFileName + FileExtension;
    }

    public static string GetScenesFileName()
    {
        return ScenesFileName + FileExtension;
    }
}
