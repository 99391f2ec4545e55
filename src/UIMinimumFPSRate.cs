/*
 * Settings button whose action depends on inspector flags, checked in order: detailLevel sets a
 * quality level, then resetAQS, then turnOnOffAQS toggles automatic quality and reinitializes it.
 * With no flag set, it adds addFps to the minimum FPS.
 */
using UnityEngine;

public class UIMinimumFPSRate : MonoBehaviour {

	public float addFps;
	public bool turnOnOffAQS;
    public bool resetAQS;
    public bool detailLevel;
    public int detailLevelID=5;
    public void OnClick () {
        if (detailLevel) {
            // Passing true also applies the expensive quality changes.
            QualitySettings.SetQualityLevel(detailLevelID, true);
        }else if(resetAQS){
            OptimizationManager.instance.reset();
        } else if(turnOnOffAQS) {
			GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS = !GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS;
			OptimizationManager.instance.Init();
		} else {
			OptimizationManager.MINIMUM_FPS += addFps;
		}
	}
}
