// Stand-in for UnityEngine.LayerMask (Unity engine): layer names of a project without its settings.
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		// The project's own layer names live in its settings, which are absent: they give -1 as Unity does for an unknown name.
		public static int NameToLayer(string layerName) { return System.Array.IndexOf(_builtIn, layerName); }
	}
}
