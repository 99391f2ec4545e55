/*
 * Rating popup: one button opens the store page for this app's bundle id, and another opens an
 * email composer filled with the player's feedback subject and body.
 */
using UnityEngine;

public class RatePopup : MonoBehaviour
{
	public GameObject Panel01;

	public void Init()
	{
		Panel01.SetActive(true);
	}

	public void Yes02Pressed()
	{
		Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
		Close();
	}

	public void SendPressed()
	{
		PlayerManager instance = PlayerManager.Instance;
		string feedbackSubject = instance.GetFeedbackSubject();
		string feedbackBody = instance.GetFeedbackBody();
		NativeToolbox.MessagingKit.ShowEmailComposer("support@studio-help.example", null, null, feedbackSubject, feedbackBody);
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(base.gameObject.GetComponent<RectTransform>());
	}
}
