// Lower-cased, the names are the pilot data keys (tid_pilot_stat_<name>).
public enum PilotStat
{
	STRENGTH,
	DEFENSE,
	AGILITY,
	TACTIC
}
