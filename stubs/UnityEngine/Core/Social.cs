// Stand-in for UnityEngine.Social (a sign-in service): the local user, never signed in.
namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
	}
	internal class LocalUser : ILocalUser
	{
		public string id { get { return "0"; } }
	}
}
namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser { get; } = new SocialPlatforms.LocalUser();
	}
}
