/*
 * A spinning attack marker kept over the center of a target collider's bounds; it destroys itself
 * once the target is gone. It turns 200 degrees per unit of the base class's deltaTime, and
 * enabling it restarts the spin from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityServiceLocator;

public class UIAttackArrowControl : TimeScaleIndependentComponent {
	public Collider target;

	RectTransform _myTransform;

	float _countRotation;


	void OnDestroy() {
		target = null;
		_myTransform = null;
	}

	protected override void Awake() {
		base.Awake();
		_myTransform = GetComponent<RectTransform>();
	}

	void LateUpdate() {
		if (target == null) {
			Destroy(gameObject);
			return;
		}

		_countRotation += deltaTime * 200f;
		var euler = new Vector3(0, 0, _countRotation);

		_myTransform.localRotation = Quaternion.Euler(euler);

		UpdatePosition();
	}

	public void UpdatePosition() {
		_myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.bounds.center, 0f);
	}

	void OnEnable() {
		_countRotation = 0f;
	}
}
