using UnityEngine;

// The debug console beside MegaManager: its panel shows or hides on each switch.
public class Console : MonoBehaviour
{
	public GameObject panel;

	public void Switch()
	{
		panel.SetActive(!panel.activeSelf);
	}
}
