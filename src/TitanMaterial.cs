/// <summary>
/// Titan material kinds; COMBO is the only one listed.
/// </summary>
public enum TitanMaterial
{
	COMBO
}
