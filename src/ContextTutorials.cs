// TutorialManager builds the context tutorials for the values 0..8.
public enum ContextTutorials
{
	TITAN_DEPLOYMENT,
	SPEEDUPS,
	RANKUP,
	PILOT_UPGRADE,
	CURRENCY,
	DEFENSE,
	ALLIANCES,
	PVP,
	ALLIANCES_MAIN,
	COUNT
}
