// Stand-in for UnityEngine.Renderer and its kinds (Unity engine): hold their materials and points, draw nothing.
using System.Collections.Generic;
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		public bool enabled { get; set; } = true;
		// As in Unity, a renderer read with no material assigned makes one of its own.
		Material[] Own()
		{
			if (_materials.Length == 0) _materials = new[] { new Material(Shader.Find("Standard")) };
			return _materials;
		}
		public Material material { get { return Own()[0]; } set { _materials = new[] { value }; } }
		public Material[] materials
		{
			get { return (Material[])Own().Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		readonly List<Vector3> _positions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (_positions.Count < count) _positions.Add(Vector3.zero);
			if (_positions.Count > count) _positions.RemoveRange(count, _positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
	}
	public class Mesh : Object { }
	public class MeshFilter : Component
	{
		Mesh _shared;
		Mesh _instance;
		// As in Unity, reading mesh gives this filter's own copy, named after the shared mesh plus " Instance".
		public Mesh mesh
		{
			get { return _instance ?? (_instance = new Mesh { name = _shared != null ? _shared.name + " Instance" : "" }); }
			set { _shared = value; _instance = null; }
		}
	}
}
