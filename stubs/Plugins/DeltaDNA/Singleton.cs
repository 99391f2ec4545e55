// Stand-in for the DeltaDNA SDK: its singleton base
namespace DeltaDNA
{
	public class Singleton<T> where T : class, new()
	{
		private static T _instance;
		public static T Instance { get { return _instance ?? (_instance = new T()); } }
	}
}
