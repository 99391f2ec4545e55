// Values of the int TutorialManager.activeBattleTutorial: 0 while no battle tutorial runs.
public static class BattleTutorialCheckPoints
{
	public const int ACTIVE = 0;
	public const int NULL = 0;
}
