// The length of the peace, PvP and war steps of an alliance war.
public class AllianceWarsSteps
{
	public int step01;
	public int step02;
	public int step03;
}
