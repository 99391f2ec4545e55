/// <summary>
/// What a market element holds: artifacts, pieces, resources or pilots.
/// </summary>
public enum MarketElementType
{
	ARTIFACTS,
	PIECES,
	RESOURCES,
	PILOTS
}
