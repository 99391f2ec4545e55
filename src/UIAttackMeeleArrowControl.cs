/*
 * An arrow kept at the screen position of a target tile and rotated to point along the direction
 * from a dragged tile to that tile. Tiles are (x, z) pairs placed at world y 0, and the targetTile
 * field must be set before LateUpdate runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAttackMeeleArrowControl : MonoBehaviour {

	public int[] targetTile;

	RectTransform _myArrowRootTransform;
	RectTransform _myTransform;

	void Awake() {
		_myArrowRootTransform = transform.Find("arrowRoot").GetComponent<RectTransform>();
		_myTransform = GetComponent<RectTransform>();
	}

	void LateUpdate() {
		_myTransform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(new Vector3(targetTile[0], 0f, targetTile[1]), 0f);
	}

	/// <summary>
	/// The targetTile parameter hides the field and is used only for the direction. The angle steps
	/// by 45 degrees by the signs of dx and dy: dx -2, dy 0 gives 0, and dx 1, dy 1 gives 225. When
	/// both differences are zero no branch matches and the rotation stays as it was.
	/// </summary>
	public void setTheArrowToTheClossestDefenseWithHeighestDPS(int[] dragTile, int[] targetTile) {
		int x = targetTile[0] - dragTile[0];
		int y = targetTile[1] - dragTile[1];

		if (x <= -1 && y <= -1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 45);
		} else if (x <= -1 && y == 0) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 0);
		} else if (x <= -1 && y >= 1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, -45);
		} else if (x == 0 && y >= 1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, -90);
		} else if (x == 0 && y <= -1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 90);
		} else if (x >= 1 && y <= -1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 135);
		} else if (x >= 1 && y == 0) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 180);
		} else if (x >= 1 && y >= 1) {
			_myArrowRootTransform.localRotation = Quaternion.Euler(0, 0, 225);
		}
	}
}
