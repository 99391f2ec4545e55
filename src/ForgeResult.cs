// Lower-cased, the names are the keys of the forge's rarity chances.
public enum ForgeResult
{
	PIECE,
	ARTIFACT,
	PILOT_CARD,
	NOTHING
}
