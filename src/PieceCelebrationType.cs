/// <summary>
/// Values run from NONE at 0 to TITAN_COMPLETED at 3.
/// </summary>
public enum PieceCelebrationType
{
	NONE,
	NEW,
	BETTER,
	TITAN_COMPLETED
}
