/// <summary>
/// Two speed-up kinds: ASSAMBLE is 0 and BUILDING_UPGRADE is 1.
/// </summary>
public enum SpeedUpType
{
	ASSAMBLE,
	BUILDING_UPGRADE
}
