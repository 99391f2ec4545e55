/// <summary>
/// Holds two plain int counters: attacks and defends.
/// </summary>
public class AllianceAttacksDefends
{
	public int attacks;
	public int defends;
}
