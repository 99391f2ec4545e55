/*
 * Each time this object is enabled, notifies the current caller panel that a popup opened,
 * provided the managers and the panel exist.
 */
using UnityEngine;

public class CanvasBecomeActive : MonoBehaviour
{

	void OnEnable()
	{
		if (MegaManager.Instance != null && MainMenuController.Instance != null && MegaManager.Instance.callerPanel != null)
		{
			MegaManager.Instance.callerPanel.PopupOpened();
		}
	}
}
