/// <summary>
/// Told when the app goes to the foreground or the background.
/// </summary>
public interface IForegroundController
{
	void OnForeground();
	void OnBackground();
}
