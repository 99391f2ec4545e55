/// <summary>
/// Pairs two unsigned bounds; the constructor does not check that min &lt;= max.
/// </summary>
public class MinMaxValue
{
	public uint min;
	public uint max;

	public MinMaxValue(uint aMin, uint aMax)
	{
		min = aMin;
		max = aMax;
	}

}
