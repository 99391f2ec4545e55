// Values of the int TutorialManager.activeBattleTutorial: 0 while no battle tutorial runs.
public static class BattleTutorialType
{
	public const int NONE = 0;
}
