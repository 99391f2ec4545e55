public enum PvPExitTarget
{
	NULL,
	ALLIANCE,
	PVP_PANEL,
	RANKINGS
}
