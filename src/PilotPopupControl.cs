using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The tutorial's pilot speech popup: a pilot's face and a text, placed on the screen, with highlights
// over the elements it talks about; a tap closes it when asked.
public class PilotPopupControl : MonoBehaviour
{
	public Image pilotFace;
	public Text text;
	public GameObject highlightPrefab;
	public List<GameObject> slotHighlights = new List<GameObject>();

	private Action _onClose;
	private bool _tapToClose;

	public void Init(Vector2 position, string textTid, string pilotName, GameObject[] highlightTargets, TextAnchor anchor, Action onClose, bool tapToClose)
	{
		GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x * Constants.ScreenWidth, position.y * Constants.ScreenWidth * Screen.height / Screen.width);
		text.text = LocalizationManager.Instance.GetText(textTid);
		text.alignment = anchor;
		pilotFace.sprite = string.IsNullOrEmpty(pilotName) || pilotName == "mentor" ? SharedImagesManagerEx.Instance.mentorIcon.Sprite : SharedImagesManagerEx.Instance.GetPilotPhoto(pilotName);
		slotHighlights.Clear();
		if (highlightTargets != null)
		{
			foreach (GameObject target in highlightTargets)
				slotHighlights.Add(ObjectsInstantiator.LoadObject(highlightPrefab, target.transform.position, Quaternion.identity));
		}
		_onClose = onClose;
		_tapToClose = tapToClose;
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
