// Stand-in for UnityEngine.Material and Shader (Unity engine): named values that draw nothing.
using System.Collections.Generic;
namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here; Unity's Shader.Find returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Material : Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_values = new Dictionary<string, object>(source._values);
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { object t; return _values.TryGetValue("_MainTex", out t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string name, Texture value) { _values[name] = value; }
		public void SetColor(string name, Color value) { _values[name] = value; }
		Color GetColor(string name) { object c; return _values.TryGetValue(name, out c) ? (Color)c : Color.white; }
		public void SetFloat(string name, float value) { _values[name] = value; }
	}
}
