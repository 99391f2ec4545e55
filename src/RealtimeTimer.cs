// Fires once every period seconds of the real time passed to Update.
public class RealtimeTimer
{
	private readonly float _period;
	private float _start = -1f;

	public RealtimeTimer(float period)
	{
		_period = period;
	}

	public void Reset()
	{
		_start = -1f;
	}

	public bool Update(float now)
	{
		if (_start < 0f)
		{
			_start = now;
		}
		if (now - _start < _period)
		{
			return false;
		}
		_start = now;
		return true;
	}
}
