/*
 * At startup on Android, moves on to the scene with the next build index when the main expansion
 * file is found and otherwise starts its download. Off Android it logs an error and moves on
 * directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObbChecker : MonoBehaviour 
{
	const bool CheckOBBs = true;

	private void Start()
	{
		if(GooglePlayDownloader.RunningOnAndroid())
		{
			string mainPath = GooglePlayDownloader.GetExpansionFilePath();
			if (mainPath == null)
			{
				Debug.LogError("External storage is not available!");
			}
			else
			{
				string mainObb = GooglePlayDownloader.GetMainOBBPath(mainPath);
				if (mainObb == null)
				{
					Debug.Log("Downloading...");
					// No scene is loaded on this path.
					GooglePlayDownloader.FetchOBB();
				}
				else
				{
					LoadNextScene("none");
				}
			}
		}
		else
		{
			Debug.LogError("Use GooglePlayDownloader only on Android device!");
			LoadNextScene("none");
		}
	}

	public void LoadNextScene(string data)
	{
		Debug.Log("Entering scene..." + (SceneManager.GetActiveScene().buildIndex + 1));
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}
