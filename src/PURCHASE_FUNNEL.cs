/// <summary>
/// An enum with no members, so only its default, zero, exists.
/// </summary>
public enum PURCHASE_FUNNEL
{
}
