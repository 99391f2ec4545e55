using System;
using UnityEngine;
using UnityEngine.UI;

// A tab toggle that shows its "on" or "off" look and reports the toggle to its owner when it is switched on.
public class BtnTgglSwitchOnOff : MonoBehaviour
{
	public GameObject on;
	public GameObject off;
	public Action<Toggle> callBack;
	private Toggle _toggle;

	void Awake()
	{
		_toggle = GetComponent<Toggle>();
		_toggle.onValueChanged.AddListener(ValueChanged);
		ValueChanged(_toggle.isOn);
	}

	void ValueChanged(bool isOn)
	{
		if (on != null)
			on.SetActive(isOn);
		if (off != null)
			off.SetActive(!isOn);
		if (isOn && callBack != null)
			callBack(_toggle);
	}

	void OnDestroy()
	{
		on = null;
		off = null;
		callBack = null;
	}
}
