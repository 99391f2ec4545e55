using UnityEngine;

// Keeps its own frame time from the real clock, so it runs on while the battle is paused (timeScale 0).
public class TimeScaleIndependentComponent : MonoBehaviour
{
	protected float deltaTime;
	private float _lastTime;

	protected virtual void Awake()
	{
		_lastTime = Time.realtimeSinceStartup;
	}

	protected virtual void Update()
	{
		float now = Time.realtimeSinceStartup;
		deltaTime = now - _lastTime;
		_lastTime = now;
	}
}
