// Stand-in for UnityEngine.ParticleSystem, Animator, AudioSource, AudioClip, Light, TextMesh and RenderSettings (Unity engine): hold their values, play nothing.
using System.Collections.Generic;
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		/// <summary>
		/// Empty here; Unity's Play starts the particle system emitting.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) { _parameters[name] = true; }
		public void SetBool(string name, bool value) { _parameters[name] = value; }
	}
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Here isPlaying stays true until Stop; Unity clears it by itself when a non-looping clip
		/// ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
	public class Light : Behaviour { }
	public class TextMesh : Component
	{
		public string text { get; set; }
	}
	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}
}
