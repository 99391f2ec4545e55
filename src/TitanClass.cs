// MELEE and SHOCK sit after COUNT so loops up to COUNT see only the four data classes.
public enum TitanClass
{
	TANK,
	RANGED,
	SUPPORT,
	HEALER,
	COUNT,
	MELEE,
	SHOCK
}
