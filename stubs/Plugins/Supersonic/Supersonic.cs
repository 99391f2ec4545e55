// Stand-in for the Supersonic SDK (ad service): no video is ever available
public class Supersonic
{
	private static readonly Supersonic _agent = new Supersonic();
	public static Supersonic Agent { get { return _agent; } }
	public void validateIntegration() { }
	public void start() { }
	public void onResume() { }
	public void onPause() { }
	public void initRewardedVideo(string appKey, string userId) { }
	public bool isRewardedVideoAvailable() { return false; }
	public void showRewardedVideo() { }
}
