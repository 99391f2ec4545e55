// Stand-in for the NativeToolbox plug-in: no native mail composer
public class NativeToolbox
{
	public static class MessagingKit
	{
		public static void ShowEmailComposer(string to, string cc, string bcc, string subject, string body) { }
	}
}
