// Stand-in for UnityEngine.GUI and GUILayout (Unity immediate-mode GUI): draws nothing, so no button is ever pressed and fields keep their text; a window calls its function.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static void Label(Rect position, string text) { }
		public static string TextField(Rect position, string text) { return text; }
		public static void DragWindow() { }
		public delegate void WindowFunction(int id);
		// A window draws its content at once and stays where it is (no drag without input).
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
	}
	public static class GUILayout
	{
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
		public static bool Button(string text) { return false; }
	}
}
