using UnityEngine;

// The end screen's home button: back to the main menu, on the base or on the map.
public class BaseOrMapEndScreenButton : MonoBehaviour
{
	public bool toMap;

	public void OnClick()
	{
		GlobalVariables.Map.GO_TO_MAIN = !toMap;
		ConnectionManager.Instance.LoadLevelWithIndicator("MainMenuScene");
	}
}
