// Stand-in for the DeltaDNA SDK: an analytics event
namespace DeltaDNA
{
	public class GameEvent
	{
		public GameEvent(string name) { }
		public GameEvent AddParam(string key, object value) { return this; }
	}
}
