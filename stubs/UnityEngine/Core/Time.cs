// Stand-in for UnityEngine.Time: advanced by StandIn.EngineLoop by the real time elapsed, timeScale applied.
using System.Diagnostics;
namespace UnityEngine
{
	public static class Time
	{
		const float MaximumDeltaTime = 0.3333333f;
		/// <summary>
		/// The clock starts on first use of Time, not at application start as in Unity, so
		/// realtimeSinceStartup counts from then.
		/// </summary>
		static readonly Stopwatch _clock = Stopwatch.StartNew();
		static double _lastFrame;
		static float _levelLoadTime;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - _levelLoadTime; } }
		public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static void LevelLoaded() { _levelLoadTime = time; }
		internal static void Advance()
		{
			double now = _clock.Elapsed.TotalSeconds;
			float real = frameCount == 0 ? 0f : (float)(now - _lastFrame);
			_lastFrame = now;
			unscaledDeltaTime = real;
			deltaTime = System.Math.Min(real, MaximumDeltaTime) * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}
}
