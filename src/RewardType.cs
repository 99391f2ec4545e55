/// <summary>
/// Four reward kinds, with COUNT after them equal to 4.
/// </summary>
public enum RewardType
{
	Resource,
	GameResource,
	GIFT,
	REWARD,
	COUNT
}
