// Steps in the order the first login passes them, from 1: ConnectionManager.RegisterEvent shows ev/11 of the bar.
public enum REGISTER_EVENT
{
	TRY_REGISTER = 1,
	REGISTERED,
	LOGGED,
	DOWNLOAD_JSONS,
	TRY_READ_CONFIG,
	CONFIG_READ,
	TRY_PARSE_USER_DATA,
	USER_DATA_PARSED,
	TRY_LOAD_SCENE,
	SCENE_LOADED
}
