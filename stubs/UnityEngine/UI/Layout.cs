// Stand-in for UnityEngine.UI layout and scrolling and UnityEngine Canvas, CanvasGroup, UIVertex and RectTransformUtility (Unity UI): hold their values and lay out nothing; RectTransformUtility is plain maths.
namespace UnityEngine.UI
{
	/// <summary>
	/// Layout, scrolling and canvas types keep only the values set on them and position nothing;
	/// RectTransformUtility does real maths, casting a ray from the screen point onto the
	/// rectangle's plane.
	/// </summary>
	public abstract class LayoutGroup : EventSystems.UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}
	public class LayoutElement : EventSystems.UIBehaviour
	{
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}
	public class CanvasScaler : EventSystems.UIBehaviour { }
	public class ScrollRect : EventSystems.UIBehaviour
	{
		Vector2 _normalizedPosition;
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public Vector2 velocity { get; set; }
		/// <summary>
		/// The value is only stored here; in Unity, setting it also moves content inside the
		/// viewport.
		/// </summary>
		public Vector2 normalizedPosition { get { return _normalizedPosition; } set { _normalizedPosition = value; } }
		public float horizontalNormalizedPosition { get { return _normalizedPosition.x; } set { _normalizedPosition.x = value; } }
		public float verticalNormalizedPosition { get { return _normalizedPosition.y; } set { _normalizedPosition.y = value; } }
	}
	public class BaseMeshEffect : EventSystems.UIBehaviour
	{
		public virtual void ModifyMesh(VertexHelper vh) { }
	}
	public class VertexHelper
	{
		readonly System.Collections.Generic.List<UIVertex> _stream = new System.Collections.Generic.List<UIVertex>();
		public void GetUIVertexStream(System.Collections.Generic.List<UIVertex> stream) { stream.Clear(); stream.AddRange(_stream); }
		public void Clear() { _stream.Clear(); }
		public void AddUIVertexTriangleStream(System.Collections.Generic.List<UIVertex> verts) { _stream.AddRange(verts); }
	}
}
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		/// <summary>
		/// Empty here; Unity rebuilds canvas layout.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float along = Vector3.Dot(normal, ray.direction);
			if (Mathf.Approximately(along, 0f)) return false;
			worldPoint = ray.origin + ray.direction * (Vector3.Dot(normal, rect.position - ray.origin) / along);
			return true;
		}
	}
}
