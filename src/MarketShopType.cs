/// <summary>
/// Kinds of market shop; ROOKIE is the only value defined.
/// </summary>
public enum MarketShopType
{
	ROOKIE
}
