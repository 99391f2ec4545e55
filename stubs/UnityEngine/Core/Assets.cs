// Stand-ins for UnityEngine.Resources, AssetBundle and asset types: only the game's shipped text assets and blank placeholder prefabs (GameObjects described in Resources/<path>.json) load; every other load finds nothing (null), as Unity gives for a missing asset.
using System;
using System.Linq;
namespace UnityEngine
{
	public class ScriptableObject : Object { }
	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		internal ResourceRequest() { _isDone = true; }
	}
	public static class Resources
	{
		// Text assets that ship with the game (Resources/<path>.json beside the build) load; nothing else does.
		public static Object Load(string path)
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return System.IO.File.Exists(file) ? new TextAsset { text = System.IO.File.ReadAllText(file), name = System.IO.Path.GetFileName(path) } : null;
		}
		// A GameObject load builds a blank placeholder prefab from Resources/<path>.json: {"name": "...", "components": ["TypeFullName", ...], "fields": {"TypeFullName": {"field": value}}, "children": [same form]}; a field that holds an object names its path below the object it is set on ("" for that object), the component of the field's type on it for a component.
		public static T Load<T>(string path) where T : Object
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (typeof(T) != typeof(GameObject) || !System.IO.File.Exists(file)) return null;
			// The template sits under an inactive holder kept across scenes, out of the scene as a prefab asset is; a clone of it, or the template moved under an active parent, is live.
			if (_assets == null) { _assets = new GameObject("Resources"); _assets.SetActive(false); Object.DontDestroyOnLoad(_assets); }
			using (var doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)))
				return Build(doc.RootElement, _assets.transform) as T;
		}
		static GameObject _assets;
		static GameObject Build(System.Text.Json.JsonElement e, Transform parent)
		{
			GameObject g = new GameObject(e.GetProperty("name").GetString());
			g.transform.SetParent(parent, false);
			if (e.TryGetProperty("components", out var components))
				foreach (var c in components.EnumerateArray())
					g.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.GetString())).First(t => t != null));
			if (e.TryGetProperty("children", out var children))
				foreach (var c in children.EnumerateArray()) Build(c, g.transform);
			if (e.TryGetProperty("fields", out var fields))
				foreach (var c in fields.EnumerateObject())
					foreach (var f in c.Value.EnumerateObject())
					{
						Component component = g.GetComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name)).First(t => t != null));
						System.Reflection.FieldInfo field = component.GetType().GetField(f.Name);
						Transform target = typeof(Object).IsAssignableFrom(field.FieldType) ? g.transform.Find(f.Value.GetString()) : null;
						field.SetValue(component, target == null ? System.Text.Json.JsonSerializer.Deserialize(f.Value.GetRawText(), field.FieldType) : field.FieldType == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(field.FieldType));
					}
			return g;
		}
		public static Object Load(string path, Type systemTypeInstance) { return null; }
		// Every asset that ships in the folder Resources/<path> and the folders under it, each loaded as Load<GameObject> or Load loads it.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"), dir = System.IO.Path.Combine(root, path);
			if (!System.IO.Directory.Exists(dir)) return new T[0];
			return System.IO.Directory.GetFiles(dir, "*.json", System.IO.SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => System.IO.Path.ChangeExtension(System.IO.Path.GetRelativePath(root, f), null).Replace('\\', '/'))
				.Select(p => (typeof(T) == typeof(GameObject) ? Load<GameObject>(p) : Load(p)) as T).Where(a => a != null).ToArray();
		}
		// A placeholder prefab (its description begins {"name": ...}) loads as Load<GameObject> loads it, anything else as Load does.
		public static ResourceRequest LoadAsync(string path) { Object asset = Load(path); return new ResourceRequest { asset = asset is TextAsset t && System.Text.RegularExpressions.Regex.IsMatch(t.text, "^\\s*\\{\\s*\"name\"") ? Load<GameObject>(path) : asset }; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op._isDone = true; return op; }
		public static Object[] FindObjectsOfTypeAll(Type type) { return StandIn.Lifecycle.FindAllIncludingInactive(type); }
	}
	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
		internal AssetBundleRequest() { _isDone = true; }
	}
	public class AssetBundleManifest : Object { }
	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path) { return null; }
		public static AssetBundle[] GetAllLoadedAssetBundles() { return new AssetBundle[0]; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return new T[0]; }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(); }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
// Namespaces that src names in a using directive only.
namespace UnityEngine.Networking
{
	internal static class NamespaceAnchor { }
}
namespace UnityEngine.Serialization
{
	internal static class NamespaceAnchor { }
}
namespace UnityEngine.Scripting
{
	internal static class NamespaceAnchor { }
}
namespace UnityEditor
{
	internal static class NamespaceAnchor { }
}
