// Indexes SoundManager.musics.
public enum Music
{
	MID_MAIN_THEME,
	MID_MAIN_THEME_LOOP,
	MID_BATTLE
}
