// Alliance ranks as the server numbers them; lower-cased, the names are text ids.
public enum PlayerTidRanks
{
	CAPTAIN = 1,
	TREASURER = 2,
	COMMITTEE = 3,
	MEMBER = 4
}
