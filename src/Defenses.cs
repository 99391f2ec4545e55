// The defenses' object ids (ObjectID.myID) by kind; the names are AllianceDefenseEditorManager.getDefenseNameBasedOnID's.
public static class Defenses
{
	public const int IDS_ALL_DEFENSES_WALL = 1;
	public const int IDS_ALL_DEFENSES_MORTAR = 2;
	public const int IDS_ALL_DEFENSES_MISSLE = 3;
	public const int IDS_ALL_DEFENSES_CANNON = 4;
	public const int IDS_ALL_DEFENSES_INVISIBLE_TOWER = 8;
	public const int IDS_ALL_DEFENSES_TESLA_CLASSIC = 9;
	public const int IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE = 13;
	/// <summary>
	/// EnergyBeamControl treats a power link from this id as a shield bonus, and a link from any
	/// other source as a DPS bonus.
	/// </summary>
	public const int IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD = 14;
	/// <summary>
	/// Same value as ConstantsGame.MY_ID_LASER_WALL.
	/// </summary>
	public const int IDS_ALL_DEFENSES_LASER = 15;
	/// <summary>
	/// The upgrade ids, 17 to 21, are separate numbers from their base ids 2 to 4, 8 and 9.
	/// </summary>
	public const int IDS_ALL_DEFENSES_MORTAR_UPGRADE = 17;
	public const int IDS_ALL_DEFENSES_MISSLE_UPGRADE = 18;
	public const int IDS_ALL_DEFENSES_CANNON_UPGRADE = 19;
	public const int IDS_ALL_DEFENSES_INVISIBLE_TOWER_UPGRADE = 20;
	public const int IDS_ALL_DEFENSES_TESLA_UPGRADE = 21;
	public const int IDS_ALL_DEFENSES_TESLA_MAX = 22;
	/// <summary>
	/// Same value as ConstantsGame.MY_ID_GENERATOR.
	/// </summary>
	public const int IDS_ALL_DEFENSES_ARMOR = 23;
}
