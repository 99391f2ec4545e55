/// <summary>
/// Titan part kinds, lowercased to head fuse keys such as legs_pro.
/// </summary>
public enum TitanPartType
{
	BODY,
	LEGS,
	ARM,
	COUNT
}
