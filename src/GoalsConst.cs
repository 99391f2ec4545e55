using SimpleJSON;

/// <summary>
/// Goals const.
/// </summary>
public class GoalsConst
{
	public int numIntervals;

	public GoalsConst (JSONClass obj)
	{
		numIntervals = obj ["interval_per_day"].AsInt;
	}
}
