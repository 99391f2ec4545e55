// A speed-up item of the items file.
public class SpeedUp
{
	public int c;
	public int time;
	public bool active;
	public int order;
}
