/// <summary>
/// Which MapRewards apply: first time, for 100 percent, or any other case.
/// </summary>
public enum MapRewardsType
{
	FIRST_TIME,
	FOR_100_PERCENT,
	ANY_OTHER
}
