/*
 * Tips popup with no setup; Init does nothing and Close closes it through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupAllianceWarsTips : MonoBehaviour {

	public void Init()
	{
	}
	
	public void Close()
	{
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
	}
}
