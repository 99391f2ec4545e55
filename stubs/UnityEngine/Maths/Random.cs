// Stand-in for UnityEngine.Random (Unity engine): seeded pseudo-random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static int _seed = System.Environment.TickCount;
		static System.Random _rng = new System.Random(_seed);
		public static int seed
		{
			get { return _seed; }
			set { _seed = value; _rng = new System.Random(value); }
		}
		public static float value { get { return (float)_rng.NextDouble(); } }
		// int bounds exclude max (max <= min gives min); float bounds include both ends
		public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }
		/// <summary>
		/// NextDouble never returns 1, so max itself never comes back here; Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)(_rng.NextDouble() * (max - min)); }
		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = _rng.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(_rng.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(angle)), (float)(r * System.Math.Sin(angle)));
			}
		}
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
