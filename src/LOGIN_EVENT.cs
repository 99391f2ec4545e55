// Steps in the order the login passes them, from 1: ConnectionManager.LoginEvent shows ev/10 of the bar.
public enum LOGIN_EVENT
{
	TRY_LOGIN = 1,
	LOGGED,
	DOWNLOAD_JSONS,
	TRY_READ_CONFIG,
	CONFIG_READ,
	TRY_PARSE_USER_DATA,
	USER_DATA_PARSED,
	TRY_LOAD_SCENE,
	SCENE_LOADED
}
