/*
 * Starts the planet show, then hands the planet canvas to SetTheButtonThrough; Start never calls
 * Next itself.
 */
using SimpleJSON;
using UnityEngine;

// "show_planet": shows the planet panel; a tap goes on.
public class TutorialStepShowPlanet : TutorialStep
{
	public TutorialStepShowPlanet(int id, string name, JSONClass values, int commandStep) : base(id, name, values, commandStep)
	{
	}

	public override void Start()
	{
		base.Start();
		TutorialManager.instance.StartPlanetShow();
		// Same arguments as the tap-anywhere cases of the touch and dialog steps.
		TutorialManager.instance.SetTheButtonThrough(UIManager.instance.canvasTutorialPlanet, Vector2.zero, Vector3.one, Vector2.one, false, true);
	}
}
