/*
 * Shows a pilot's photo with a level-coloured border, or a placeholder with a white border when
 * Init gets null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAssemblerPilot : MonoBehaviour {
	public Image img;
  public Image noPilot;
	public Image border;
	public string pilot;
  private void OnDestroy() {
    CleanUpUtils.CleanUp(ref img);
    CleanUpUtils.CleanUp(ref noPilot);
    CleanUpUtils.CleanUp(ref border);
  }

  public void Init(string aPilot){
		pilot = aPilot;

    img.gameObject.SetActive(pilot != null);
    noPilot.gameObject.SetActive(pilot == null);

    if (pilot != null) {
      img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot, true);
      // The colour comes from the player's own pilot record, so an unowned pilot makes this lookup
      // throw.
      border.color = PlayerManager.Instance.player.pilots[pilot].pilotData.GetPilotLevelColor();
    }
    else {
      border.color = Color.white;
    }
  }
  
}
