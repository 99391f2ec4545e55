using System;
using UnityEngine;
using UnityEngine.UI;

// The pilot's news popup at the end of a battle: something new was unlocked (a class, a building, a mini tutorial).
public class PilotPopupNewsControl : MonoBehaviour
{
	public Image pilotFace;
	public Text title;
	public Text description;

	private Action _onClose;
	private bool _tapToClose;

	public void Init(string pilotName, string titleTid, string descriptionTid, bool tapToClose, Action onClose)
	{
		pilotFace.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilotName);
		title.text = LocalizationManager.Instance.GetText(titleTid);
		description.text = LocalizationManager.Instance.GetText(descriptionTid);
		_tapToClose = tapToClose;
		_onClose = onClose;
	}

	void LateUpdate()
	{
		if (!_tapToClose || Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		gameObject.SetActive(false);
		if (_onClose != null)
			_onClose();
	}
}
