// Grid ids of battle objects (see AllianceDefenseEditorManager.getDefenseNameBasedOnID).
public static class ConstantsGame
{
	public const int MY_ID_LASER_WALL = 15;
	public const int MY_ID_GENERATOR = 23;
}
