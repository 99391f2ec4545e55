using System.Collections.Generic;

// What a PvE map gives: resources, titan xp, player xp and forge packages (id, amount).
public class MapRewards
{
	public int t;
	public int u;
	public int xp;
	public int player_xp;
	public List<KeyValuePair<int, int>> forge_packages;
}
