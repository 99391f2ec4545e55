// Stand-in for UnityEngine.RectTransform: anchors, pivot and size laid out against the parent rect (plain maths).
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchorMin { get { return _anchorMin; } set { Vector2 a = anchoredPosition; _anchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { Vector2 a = anchoredPosition; _anchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
		Vector2 ParentSize { get { RectTransform p = _parent as RectTransform; return p == null ? Vector2.zero : p.rect.size; } }
		// The point the anchored position is measured from, in the parent's local space.
		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = _parent as RectTransform;
				if (p == null) return Vector2.zero;
				Rect pr = p.rect;
				Vector2 a = new Vector2(Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
				return new Vector2(pr.xMin + pr.width * a.x, pr.yMin + pr.height * a.y);
			}
		}
		public Vector2 anchoredPosition
		{
			get { return (Vector2)_localPosition - AnchorReference; }
			set { Vector2 r = AnchorReference + value; localPosition = new Vector3(r.x, r.y, _localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, _localPosition.z); }
			set { anchoredPosition = value; _localPosition.z = value.z; }
		}
		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize;
				Vector2 size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
			set { Vector2 d = value - offsetMin; _sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
			set { Vector2 d = value - offsetMax; _sizeDelta += d; anchoredPosition += Vector2.Scale(d, _pivot); }
		}
	}
}
