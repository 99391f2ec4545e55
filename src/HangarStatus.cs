/// <summary>
/// States of a hangar building; IDLE is the only value defined.
/// </summary>
public enum HangarStatus
{
	IDLE
}
