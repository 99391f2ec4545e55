using UnityEngine;

public static class MathHelper
{
	// Whether a world position shows on the main camera's screen.
	public static bool IsInViewport(Vector3 position)
	{
		Vector3 point = Camera.main.WorldToViewportPoint(position);
		return point.z > 0f && point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f;
	}
}
