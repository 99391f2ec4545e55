/// <summary>
/// Three int requirements: power, t and u.
/// </summary>
public class AllianceLevelUpRequirments
{
	public int power;
	public int t;
	public int u;
}
