// Data numbers the environments from 1 (GRASS); each takes three obstacle prefabs in ObjectCreationManager.
public enum EnviroTypes
{
	GRASS,
	CRYSTAL,
	LAVA,
	THUNDRA,
	GRASS_EVO_1,
	CRYSTAL_EVO_1,
	ALLIANCE,
	NO_ENVIRO
}
