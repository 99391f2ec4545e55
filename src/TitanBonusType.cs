/// <summary>
/// The four kinds of bonus a titan can carry.
/// </summary>
public enum TitanBonusType
{
	MOD,
	CAT,
	EVO,
	SECRET
}
