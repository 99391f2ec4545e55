using UnityEngine;
using UnityEngine.UI;

// The boss's speech before a boss battle (and on the map after one is beaten); a tap hides it.
public class BoobsSpeachControl : MonoBehaviour
{
	public static BoobsSpeachControl instance;

	public Text text;
	public bool active;

	void Awake()
	{
		instance = this;
	}

	public void Init(int bossId, bool defeated = false)
	{
		active = true;
		gameObject.SetActive(true);
		text.text = LocalizationManager.Instance.GetText(string.Format(defeated ? "tid_boss_{0}_defeated" : "tid_boss_{0}_speach", bossId));
	}

	public void Hide()
	{
		active = false;
		gameObject.SetActive(false);
	}
}
