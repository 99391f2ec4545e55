/// <summary>
/// Three states; IDLE is first, so it is the default.
/// </summary>
public enum BattleStatus
{
	IDLE,
	BATTLE,
	NO_TITANS_BATTLE
}
