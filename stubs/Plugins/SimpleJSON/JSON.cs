// Stand-in for the SimpleJSON plug-in: the JSON.Parse entry point
namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}
}
