/// <summary>
/// COUNT comes last, so its value, 3, is the number of values before it.
/// </summary>
public enum AttackType
{
	NONE,
	MELEE,
	RANGED,
	COUNT
}
