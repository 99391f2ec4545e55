using UnityEngine;
using UnityEngine.UI;

// The unlocked pilot's full picture and name in the pilot-unlocked popup.
public class PilotAnimationPanel : MonoBehaviour
{
	public Image imgPilot;
	public Text lblName;

	public void Init(string pilot)
	{
		SharedImagesManagerEx.Instance.SetPilotFull(imgPilot, pilot, false);
		lblName.text = LocalizationManager.Instance.GetText("tid_pilot_" + pilot + "_name");
	}

	void OnDestroy()
	{
		imgPilot = null;
		lblName = null;
	}
}
