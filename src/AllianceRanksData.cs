// Member count and the rights of an alliance rank.
public class AllianceRanksData
{
	public int maxPlayers;
	public bool name;
	public bool alliance;
	public bool ranks;
	public bool accept;
	public bool level_up;
	public bool defenses;
	public bool deploy;
	public bool join_war;
}
