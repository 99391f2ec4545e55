/// <summary>
/// NORMAL is 0 and ELITE is 1, so NORMAL is the default.
/// </summary>
public enum PVEMode
{
	NORMAL,
	ELITE
}
