// Unity layers of the battle scene's colliders: 11 holds the tiles taken by defenses, 9 the ground.
public enum GridLayer
{
	UNITY_TERRAIN_RAYCAST_LAYER = 9,
	UNITY_GRID_RAYCAST_LAYER = 11
}
