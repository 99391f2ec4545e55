/*
 * Shared static state and constants for the battle scene, the map, PvP, statistics and physics
 * layers, read and written directly by other classes. Nothing here resets itself; values persist
 * until some caller overwrites them. setTheTimePerLevel looks up the level time through
 * Map.PVE_MODE and MegaManagerBattle.LEVEL_TYPE, so both must be set before it runs, and it then
 * refreshes the play-mode timer label. Setting IGNORE_NEXT_TAP_ON_GRID can also reach into
 * MoveTargetControl. Statistics.reset must run before its dictionaries are used, because both
 * start as null.
 */
using UnityEngine;

public static class GlobalVariables
{
	public const string VERSION = "BattleEditor v0.0.29";
	
	public const int BATTLE_MODE_01 = 1;			//available, played full, won
	public const int BATTLE_MODE_02 = 2;			//available, played full, lost
	public const int BATTLE_MODE_03 = 3;			//available, retreatd, won so far
	public const int BATTLE_MODE_04 = 4;			//locked
	public const int BATTLE_MODE_05 = 5;			//unlocked, but not played
	// The battle modes that DragControl hands to the TaskManager (modes 4 and 5).
	public const int MULTIPLAYER_FRIENDLY_BATTLE_ID = 4;
	public const int MULTIPLAYER_COMUNITY_BATTLE_ID = 5;

	public static bool PAUSE = false;
	public static bool TACTICAL_PAUSE_USED = false;
	public static bool GAME_FINISHED = false;


	public static string UNLOCKED_SKILL = string.Empty;
	public static bool		  IN_PLAY_MODE 					= true;
	public static float		  SPEED_UP_EXTRACTORS 			= 0.0f;
	public static string	  LAST_BATTLE_ID				= string.Empty;
	public static bool		  TURN_ON_AUTOMATED_QUALITY_SETTINGS = false;
	public static bool 		  BARRIERS_ON = false;
	/// <summary>
	/// Starts as BATTLE_MODE_05, so a battle counts as unlocked but not played until a caller sets
	/// another mode.
	/// </summary>
	public static int 		  CURRENT_BATTLE_MODE = GlobalVariables.BATTLE_MODE_05;

	/// <summary>
	/// Holds 30 only until setTheTimePerLevel replaces it with the time from the current level
	/// data.
	/// </summary>
	public static float TIME_TO_LOOSE = 30;
	
	/// <summary>
	/// Needs Map.PVE_MODE and MegaManagerBattle.LEVEL_TYPE to select an existing entry, and
	/// PlayModeUIControl.instance to exist so the timer text can show the new value.
	/// </summary>
	public static void setTheTimePerLevel()
	{
		GlobalVariables.TIME_TO_LOOSE = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].time;
		PlayModeUIControl.instance.UpdateTimerText();
	}

	private static bool _IGNORE_NEXT_TAP_ON_GRID = false;
	/// <summary>
	/// The setter always stores the value. It calls resetTurnOffBlockGrid only when the game is
	/// paused and the value is true; setting false, or setting anything while unpaused, only stores
	/// it.
	/// </summary>
	public static bool IGNORE_NEXT_TAP_ON_GRID
	{
		get
		{
			return _IGNORE_NEXT_TAP_ON_GRID;
		}
		set
		{
			_IGNORE_NEXT_TAP_ON_GRID = value;

			if (PAUSE) 
			{
				if (value) 
				{
					MoveTargetControl.instance.resetTurnOffBlockGrid();
				}
			}
		}
	}

	public static bool ALREADY_UNBLOCKING_TAP_BLOCK = false;

	public static int LEVEL_WON = 0;
	/// <summary>
	/// Kept separately from Map.SELECTED_LEVEL.
	/// </summary>
	public static LevelGeneratorData ruinLevelGenerationData;
	
	public static Titan[] SELECTED_TITANS;
	public static bool AUTOBATTLE = false;
	
	public static class AI
	{
		public static bool AUTOFIGHT = false;
		public static bool KILLEMALL = false;
	}
	
	public static class Optimization
	{
		public static bool IS_IPAD_LOW = false;
	}
	
	public static class Defense
	{
		public static bool GO_TO_ALLIANCES = false;
	}
	
	public static class Map
	{
		public static Artifact SEARCHING_THIS_ARTIFACT = null;
		public static int SHOW_SECTOR = 0;
		public static bool UNLOCK_ALL_RUINS = false;
		public static PVEMode PVE_MODE;
		public static bool GO_TO_HANGAR = false;
		public static bool GO_TO_ACADEMY = false;
		public static bool GO_TO_MAIN = false;
		public static string GO_TO_ACADEMY_SHOW_PILOT = string.Empty;
		public static string SEARCHING_THIS_PILOT = string.Empty;
		public static LevelGeneratorData SELECTED_LEVEL = null;
	}
	
	public static class PvP
	{
		public static bool FORCE_GO_TO_MAIN_MENU = false;
		public static bool ALLIANCE_WAR_BATTLE = false;
		public static int TS_START_LOCK;
		public static bool ATTACK_FROM_FACTION_BUILDING = false;
		public static string MAP_NAME;
		public static int LEVEL;
		public static EnemyPlayer ENEMY_PLAYER = null;
		public static string ENEMY_USER_ID;
		public static string ENEMY_PLAYER_NAME;
		public static string RANKING;
		public static PvPMode PVP_MODE;
		public static bool IS_ALLIANCE_WARS = false;
		public static int T = 0; //trophies earned
		public static int U = 0; //trophies earned if a win
		public static int TROFIEZ = 0; //trophies earned
		public static TrophiesData TROFIEZ_BET = null; //trophies earned
		public static int ARTIFACTS = 0; //artifacts earned
		public static int PIECES = 0; //pieces earned
		public static bool StartCommandSent = false;
		
		public static PvPExitTarget EXIT_TARGET;
	}
	
	public static class Statistics
	{
		public static int ALL_TURRETS = 0;
		/// <summary>
		/// Stays null until Statistics.reset creates it.
		/// </summary>
		public static ObmelorDictionary<string, int> TURRETS_DESTROYED_TOTAL;
		public static int XP_EARNED = 0;
		public static ObmelorDictionary<string, int> DESTROYED_TURRETS_BY_TYPE;
		
		/// <summary>
		/// Recreates both dictionaries and zeroes XP_EARNED but leaves ALL_TURRETS as it was.
		/// </summary>
		public static void reset() {
			TURRETS_DESTROYED_TOTAL = new ObmelorDictionary<string, int>();
			XP_EARNED = 0;
			DESTROYED_TURRETS_BY_TYPE = new ObmelorDictionary<string, int>();
		}
	}
	
	public static class Cheat
	{
		public static bool INVINCIBIL = false;
	}

	public static class GamePlay
	{
		public const float BATTLE_UPDATE = .2f;
		public const float CAMERA_DRAG_MINIMUM = 22f;
	}
	
	/// <summary>
	/// These are Unity layer indices; the matching mask bit is 1 &lt;&lt; index, so GRID (9) gives
	/// 512.
	/// </summary>
	public static class Layers
	{
		public const int TITAN = 8;
		public const int GRID = 9;
		public const int SLOT = 10;
		public const int DEFENSES = 11;
		public const int OBSTACLES = 12;
		public const int LASER_WALL = 13;
		public const int BLOCK = 14;
		public const int TITAN_COLLIDER = 17;
	}
}
