/*
 * Shows a short achievement message with a punch-scale effect and closes it two seconds after
 * Init. It calls the given callback first, then asks PopupManager to close the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupAchieved : MonoBehaviour
{
    public Text lblDesc;
	
	private System.Action callback;
	
	[HideInInspector]
	public bool result;
	
	void Start () 
	{
	}
	
	void Awake () 
	{
	}
	
	void Update () 
	{
	}
	
	public void Init(string desc, System.Action aCallback)
	{
		lblDesc.text = desc;
		callback = aCallback;
		iTween.PunchScale(gameObject, Vector3.one * 2f, 0.9f);
		StartCoroutine(WaitAndClose());
	}
	
	private IEnumerator  WaitAndClose()
	{
		yield return new WaitForSeconds(2f);
		Close();
	}
	
	private void Close()
	{
		if (callback != null)
		{
			callback();
		}
		
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>(), false);
	}
}
