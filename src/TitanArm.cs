/// <summary>
/// Positions on a titan: its sides, arms, body and centre, or NONE.
/// </summary>
public enum TitanArm
{
	NONE,
	LEFT,
	RIGHT,
	BODY,
	CENTER,
	LEFT_ARM,
	RIGHT_ARM
}
