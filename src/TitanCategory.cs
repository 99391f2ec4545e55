/// <summary>
/// Titan tiers, lowercased into fuse table keys such as arm_elite.
/// </summary>
public enum TitanCategory
{
	BASIC,
	PRO,
	ELITE,
	COUNT
}
