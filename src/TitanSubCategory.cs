/// <summary>
/// Rarity tiers of a titan part, POOR to LEGENDARY; COUNT closes them.
/// </summary>
public enum TitanSubCategory
{
	POOR,
	COMMON,
	UNCOMMON,
	RARE,
	EPIC,
	LEGENDARY,
	COUNT
}
