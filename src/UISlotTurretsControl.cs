/*
 * Shows how many turret slots are used and keeps that label over its target on screen, destroying
 * itself once the target is gone. A maximum of 0 is stored as -1, which shows a grey no-turrets
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlotTurretsControl : MonoBehaviour {

	public Transform target;
	public Text text;

	private int _currentTurrets;
	public int currentTurrets
	{
		get
		{
			return _currentTurrets;
		}
		set
		{
			_currentTurrets = value;

			if(_currentTurrets < 0)
			{
				text.text = LocalizationManager.Instance.GetText("tid_no_turrets_available");
				text.color = Color.grey;
			}
			else if(text != null)
			{
				// currentTurrets counts free slots, so the label shows used over max; after
				// Init(4) it reads 0/4.
				text.text = LocalizationManager.Instance.GetText("tid_turrets") + " " + (_maxTurrets - _currentTurrets).ToString() + "/" + _maxTurrets.ToString();
				text.color = Color.black;
			}
		}
	}

	private RectTransform _myTransform;

	private int _maxTurrets;

	void Awake ()
	{
		_myTransform = GetComponent<RectTransform>();
	}

	void OnDestroy()
	{
		target = null;
		text = null;
	}

	public void Init (int maxTurretsValue)
	{
		_maxTurrets = (maxTurretsValue == 0 ? -1 : maxTurretsValue);
		currentTurrets = _maxTurrets;
	}

	public int UpdateMaxNumber (int v)
	{
		if(_maxTurrets < 0)
			return - 1;

		// From a max of 4, UpdateMaxNumber(6) returns 2 and adds 2 free slots, giving 0/6 if none
		// were used. Once max is -1, every later call returns -1.
		int difference = v - _maxTurrets;
		
		_maxTurrets = (v == 0 ? -1 : v);

		if(_maxTurrets < 0)
			currentTurrets = -1;
		else
			currentTurrets += difference;

		return difference;
	}

	public void updatePosition ()
	{
		_myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, 10f);
	}

	void LateUpdate () 
	{
		if(target == null)
		{
			Destroy(gameObject);
			return;
		}

		updatePosition();
    }
}
