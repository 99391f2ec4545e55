// Stand-in for UnityEngine.Camera: projection between world and screen as plain maths; renders nothing.
using System;
using System.Linq;
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public static Camera main { get { return (Camera)StandIn.Lifecycle.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && c is Camera && ((Camera)c).tag == "MainCamera"); } }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		/// <summary>
		/// The near clip distance is fixed at 0.3 here, while Unity exposes a settable
		/// nearClipPlane property.
		/// </summary>
		const float nearClipPlane = 0.3f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		/// <summary>
		/// This stub draws nothing, unlike Unity, which renders the camera's view.
		/// </summary>
		public void Render() { }
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
		float aspect { get { return (float)Screen.width / Screen.height; } }
		float HalfHeightAt(float depth) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * depth; }
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeightAt(l.z);
			return new Vector3((l.x / (h * aspect) + 1f) / 2f, (l.y / h + 1f) / 2f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = position.x / Screen.width * 2f - 1f, vy = position.y / Screen.height * 2f - 1f;
			Quaternion r = transform.rotation;
			if (orthographic)
				return new Ray(transform.position + r * new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, nearClipPlane), r * Vector3.forward);
			float h = HalfHeightAt(1f);
			Vector3 d = r * new Vector3(vx * h * aspect, vy * h, 1f).normalized;
			return new Ray(transform.position + d * nearClipPlane, d);
		}
	}
}
