/*
 * Moves a transform's local position in a straight line from a start point to a target point,
 * timed by a PercentageCounter. Init must run before Update does anything. Each Update places the
 * actor and then advances the counter.
 */
using UnityEngine;

public class LinearMovementComponent
{
    Transform _actor;

    Vector3 _destination;
    bool _isMoving;

    Vector3 _startPosition;
    Vector3 _nextPosition;
    Vector3 _targetPosition;

    PercentageCounter _counter;
    bool _useMovement = false;

    public LinearMovementComponent()
    {

    }

    public void Init(float delay, Vector3 startPosition, Vector3 targetPosition)
    {
        // Repeated Init calls reuse the existing counter and only change its duration.
        if (_counter == null)
        {
            _counter = new PercentageCounter(delay);
        }
        else
        {
            _counter.SetDuration(delay);
        }

        _useMovement = true;

        _targetPosition = targetPosition;
        _startPosition = startPosition;
    }

    public void Update(float deltaTime, Transform actor)
    {
		if (!_useMovement)
		{
			return;
		}
		
        var progress_value = _counter.GerPrecentage();
		
        // Interpolates each axis linearly. With progress 0.25, start x 0 and target x 8, x becomes
        // 0.75*0 + 0.25*8 = 2.
        if (progress_value < 1)
        {
            _nextPosition.x = ( 1 - progress_value ) * _startPosition.x + progress_value * _targetPosition.x;
            _nextPosition.y = ( 1 - progress_value ) * _startPosition.y + progress_value * _targetPosition.y;
            _nextPosition.z = ( 1 - progress_value ) * _startPosition.z + progress_value * _targetPosition.z;
        }
        else
        {
            _nextPosition = _targetPosition;
        }
		
		// The position comes from the progress read before this frame's counter advance.
		actor.localPosition = _nextPosition;

        _counter.Update(deltaTime);
        if (_counter.IsFinished())
        {
            _useMovement = false;
        }
    }
	
	public bool IsMoving()
	{
		return _useMovement;
	}

    public void Stop()
    {
        _useMovement = false;
        _counter.Reset();
    }
}
