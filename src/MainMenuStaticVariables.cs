/// <summary>
/// Holds global flags for main-menu popups and checkpoint loading. Setting inMainMenu to a new
/// value shows chat when true and hides it when false; setting the same value again does nothing.
/// </summary>
public class MainMenuStaticVariables {

	public static bool SHOW_DEFENSE_UNLOCKED_POPUP = false;
	public static bool SHOW_SUPPORT_UNLOCKED_POPUP = false;
	public static bool SHOW_FACTIONS_UNLOCKED_POPUP = false;

	private static bool _inMainMenu = false;
	public static bool inMainMenu {
		get { return _inMainMenu; }
		set {
			if (_inMainMenu == value) return;
			_inMainMenu = value;
			if (_inMainMenu) {
				ChatManager.Instance.Show ();
			} else {
				ChatManager.Instance.Hide ();
			}
		}
	}

	public static bool DONT_LOAD_CHECKPOINT = false;
}
