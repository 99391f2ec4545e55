// Values of the int TutorialManager.activeMiniTutorial: 0 while no mini tutorial runs.
public static class MiniTutorialCheckPoints
{
	public const int NULL = 0;
}
