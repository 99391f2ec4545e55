/// <summary>
/// States of an extractor building; IDLE is the only value defined.
/// </summary>
public enum ExtractorStatus
{
	IDLE
}
