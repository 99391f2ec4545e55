/// <summary>
/// States of the main base; IDLE is the only value defined.
/// </summary>
public enum MainBaseStatus
{
	IDLE
}
