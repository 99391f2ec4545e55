// NONE sits after COUNT so loops up to COUNT see only the three modifications.
public enum TitanPartModification
{
	X,
	Y,
	Z,
	COUNT,
	NONE
}
