/// <summary>
/// NONE is 0, the default; NEW is 1 and UPGRADE is 2.
/// </summary>
public enum PilotCelebrationType
{
	NONE,
	NEW,
	UPGRADE
}
