/*
 * Shows the parent skill's info panel while this image is held down and hides it on release. In
 * battle tutorial step 2, on the object whose grandparent has the checked name, OnEnable points
 * the tutorial arrow here after one frame. The first release in that step keeps the panel open for
 * 3 seconds, then GuciGuci advances the tutorial and hides the panel.
 */
using UnityEngine;

public class UIAcademySkillImage : MonoBehaviour {

	public UIAcademySkill controller;

	private bool showed = false;
	private bool blockRest = false;

	private void OnMouseDown() {
		controller.rootInfo.gameObject.SetActive(true);
	}

	private void OnMouseUp() {
		if (!showed && TutorialManager.instance.activeBattleTutorial == 2 && ((transform.parent.parent.gameObject).name == "NewAcademySkill (2)")) {
			TutorialManager.instance.arrowControl.gameObject.SetActive(false);
			StartCoroutine(GuciGuci());
			showed = true;
			blockRest = true;
			return;
		}

		// Set during the timed tutorial release, so later releases cannot hide the panel before
		// GuciGuci does.
		if (blockRest) return;
		controller.rootInfo.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		if (TutorialManager.instance.activeBattleTutorial == 2 && ((transform.parent.parent.gameObject).name == "NewAcademySkill (2)")) {
			StartCoroutine(Glki());	
		}
	}

	System.Collections.IEnumerator GuciGuci()
	{
		yield return new WaitForSeconds(3);
		TutorialManager.instance.arrowControl.gameObject.SetActive(false);
		TutorialManager.instance.GoToNextStep();
		blockRest = false;
		controller.rootInfo.gameObject.SetActive(false);
	}

	System.Collections.IEnumerator Glki()
	{
		yield return new WaitForEndOfFrame();
		TutorialManager.instance.arrowControl.gameObject.SetActive(true);
		TutorialManager.instance.arrowControl.InitManuall(this.gameObject , "up" , 120f , false);
	}

}
