/*
 * Lowers the platform as this panel's first child nears the horizontal screen centre, and Pressed
 * opens the assembler through the controller passed to Init.
 */
using UnityEngine;

public class AssembleHangarPanel : MonoBehaviour {

	public Transform platform;
	public Vector3 initialPos;

	private HangarController controller;

	// Use this for initialization
	private void Start () {
		initialPos = platform.localPosition;
	}

	public void Init(HangarController aController) {
		this.controller = aController;
	}
	
	public void Pressed() {
		HangarBuilding building = (HangarBuilding)PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.HANGAR);
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		controller.GoToAssembler(null, false);
	}

	private void Update () {
		Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.GetChild(0).position);
		float dist = screenPos.x - Screen.width * 0.5f;
		// f is 1 at screen centre and falls to 0 at 300 pixels away; a child 150 pixels off centre
		// gives f = 0.5 and lowers the platform by 75 units.
		float f = 1 - Mathf.Clamp01(Mathf.Abs(dist) / 300);
		float y = Mathf.Lerp(initialPos.y, initialPos.y -150, f);
		platform.localPosition = new Vector3(this.initialPos.x, y, this.initialPos.z);
	}
}
