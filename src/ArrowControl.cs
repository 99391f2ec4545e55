/*
 * Keeps a tutorial arrow beside its target, turned to point from one side. Init stores the target,
 * offset and rotation and places the arrow at once. LateUpdate repeats the placement every frame,
 * after other updates have moved the target.
 */
using UnityEngine;

// The tutorial's pointing arrow: kept beside its target (a UI element, or a 3D object seen through the camera).
public class ArrowControl : MonoBehaviour
{
	public bool isManuall;

	private GameObject _target;
	private Vector2 _offset;
	private bool _worldObject;
	private RectTransform _rectTransform;

	public void Init(GameObject target, string direction, float distance, bool worldObject)
	{
		_target = target;
		_worldObject = worldObject;
		_rectTransform = GetComponent<RectTransform>();
		// Any direction other than down, left or right falls back to up. For example, "left" with
		// a distance of 50 gives an offset of 50 to the left and a 90 degree turn.
		switch (direction)
		{
			case "down":
				_offset = Vector2.down * distance;
				transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
				break;
			case "left":
				_offset = Vector2.left * distance;
				transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
				break;
			case "right":
				_offset = Vector2.right * distance;
				transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
				break;
			default:
				_offset = Vector2.up * distance;
				transform.localRotation = Quaternion.identity;
				break;
		}
		// InitManuall runs Init and then sets isManuall, so Init must clear the flag first and not
		// last.
		isManuall = false;
		LateUpdate();
	}

	public void InitManuall(GameObject target, string direction, float distance, bool worldObject)
	{
		Init(target, direction, distance, worldObject);
		isManuall = true;
	}

	void LateUpdate()
	{
		if (_target == null)
			return;
		if (_worldObject)
			_rectTransform.anchoredPosition = (Vector2)Tools.GetScreenPositionFromWorldPosition(_target.transform.position, 0f) + _offset;
		else
			transform.position = _target.transform.position + (Vector3)_offset;
	}
}
