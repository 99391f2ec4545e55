/// <summary>
/// Two values; NONE comes first, so it is the default.
/// </summary>
public enum ArtifactCelebrationType
{
	NONE,
	RANK
}
