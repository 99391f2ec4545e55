/*
 * Shows one titan in a battle report: formatted power, pilot photo, class icon and medal, with the
 * icon and medal resized to their sprites' native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultTitan : MonoBehaviour {

	public Text lblPower;
	public Image iconClass;
	public Image imgPilot;
	public Image imgPilotFrame;
	public Image imgMedal;

	private void OnDestroy() {
		CleanUpUtils.CleanUp(ref iconClass);
		CleanUpUtils.CleanUp(ref imgPilot);
		CleanUpUtils.CleanUp(ref imgPilotFrame);
		CleanUpUtils.CleanUp(ref imgMedal);
	}

	public void Init (PVPTitanData data) {

		lblPower.text = Tools.GetFormatedNumberString(data.power);
		imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(data.pilot, true);
		iconClass.sprite = SharedImagesManagerEx.Instance.GetClassIcon(data.titanClass);
		UIHelper.SetNativeSizeEx(iconClass, EUIHelperImageSize.NativeSize, 0, 0);

		imgMedal.gameObject.SetActive (true);
		// Medal sprites are looked up from zero, so 1 medal maps to index 0; the medal image is
		// switched on first.
		imgMedal.sprite = SharedImagesManagerEx.Instance.GetPilotMedal (data.medals - 1);
		UIHelper.SetNativeSizeEx (imgMedal, EUIHelperImageSize.NativeSize,0,0);
	}
	
}
