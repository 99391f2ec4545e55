/// <summary>
/// Three collection kinds, BASIC, HYBRID and SECRET, numbered 0 to 2.
/// </summary>
public enum CollectionsTypes
{
	BASIC,
	HYBRID,
	SECRET
}
