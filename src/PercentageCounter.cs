// Counts time up to a duration and gives the share of it that has passed.
public class PercentageCounter
{
	private float _duration;
	private float _elapsed;

	public PercentageCounter(float duration)
	{
		SetDuration(duration);
	}

	public void SetDuration(float duration)
	{
		_duration = duration;
		_elapsed = 0f;
	}

	public float GerPrecentage()
	{
		return _duration <= 0f ? 1f : (_elapsed < _duration ? _elapsed / _duration : 1f);
	}

	public void Update(float deltaTime)
	{
		_elapsed += deltaTime;
	}

	public bool IsFinished()
	{
		return _elapsed >= _duration;
	}

	public void Reset()
	{
		_elapsed = 0f;
	}
}
