/// <summary>
/// Two resource amounts, t and u, which MapRewards also carries.
/// </summary>
public class ForgeResources
{
	public int t;
	public int u;
}
