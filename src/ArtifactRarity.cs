/// <summary>
/// Six values from POOR to LEGENDARY; POOR is the default.
/// </summary>
public enum ArtifactRarity
{
	POOR,
	COMMON,
	UNCOMMON,
	RARE,
	EPIC,
	LEGENDARY
}
