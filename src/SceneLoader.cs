/*
 * On Start, asks the shared CachingLoader to load each entry of scenesToLoad, treating a null
 * array as empty; on destruction it drops the array and clears the current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneLoader : MonoBehaviour
{
	public GameObjectHolder[] scenesToLoad;

	private void Start()
	{
		Debug.Log("<color=green>SceneLoader::Awake</color>");
		int length = scenesToLoad == null ? 0 : scenesToLoad.Length;
		for ( int i = 0 ; i < length ; i ++ )
		{
			GenericSingleton<CachingLoader>.Instance.Load( scenesToLoad [ i ], false, true, false );
		}
	}

	private void OnDestroy()
	{
		Debug.Log("<color=green>SceneLoader::OnDestroy</color>");
		scenesToLoad = null;
		EventSystem.current = null;
	}
}
