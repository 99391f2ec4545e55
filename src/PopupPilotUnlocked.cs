/*
 * A popup that passes the pilot identifier to its animation panel on Init and closes through
 * PopupManager.
 */
using UnityEngine;

public class PopupPilotUnlocked : MonoBehaviour
{
	public GameObject closBtn;
	public PilotAnimationPanel animation;

	void OnDestroy()
	{
		closBtn = null;
	}

	public void Init(string pilot)
	{
		animation.Init (pilot);
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), true, false, true);
	}
}
