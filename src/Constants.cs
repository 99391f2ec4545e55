/*
 * Holds game-wide settings as public static fields rather than constants, so any code can read
 * them and also reassign them while the game runs. Unity's C# runtime sets every value from its
 * field initializer the first time the class is touched. The colour array is shared and mutable,
 * so changing one of its elements changes it for every reader. Its valid indices run from 0 to 5.
 */
using System;
using UnityEngine;

/// <summary>
/// Being static, the class cannot be instantiated or inherited.
/// </summary>
public static class Constants
{
     /// <summary>
     /// Define os pixeis na tela
     /// </summary>
    public static int ScreenWidth = 2048;

     /// <summary>
     /// Define os pixeis na tela
     /// </summary>
    public static int ScreenHeight = 1536;


     /// <summary>
     /// RangedColor
     /// </summary>
    public static Color RangedColor = new Color(1, 0, 0);

     /// <summary>
     /// Cor da classe Suporte
     /// </summary>
    public static Color SupportColor = new Color(0.22745098f, 0.6313726f, 0.8666667f);

     /// <summary>
     /// Cor da classe Tank
     /// </summary>
    public static Color TankColor = new Color(0.5019608f, 0.70980394f, 0.24705882f);

     /// <summary>
     /// Release Version
     /// </summary>
    public static String Release = "1.0.17";

     /// <summary>
     /// Sal do comando de login
     /// </summary>
    public static String SaltLogin = "LOGIN_SALT_PLACEHOLDER";

     /// <summary>
     /// Sal do comando do server
     /// </summary>
    public static String SaltCommands = "COMMANDS_SALT_PLACEHOLDER";

     /// <summary>
     /// Shows all heroes and skins
     /// </summary>
     public static Boolean ViewAllCollections = false;

     /// <summary>
     /// Defaults to false, like ViewAllCollections. Because it is a field and not a const, it can
     /// be switched at runtime without rebuilding the values that read it.
     /// </summary>
     public static Boolean DebugRandom = false;


     /// <summary>
     /// Colors to use to represent range spaces.
     /// </summary>
     public static UnityEngine.Color[] colors = {
               new Color(0.28f, 0.28f, 0.28f, 1f),
               new Color(0.66f, 0.66f, 0.66f, 1f),
               new Color(0.22f, 0.55f, 0.03f, 1f),
               new Color(0.00f, 0.38f, 0.64f, 1f),
               new Color(0.34f, 0.14f, 0.62f, 1f),
               new Color(0.82f, 0.66f, 0.00f, 1f)};

     // Grid ids of battle objects (see AllianceDefenseEditorManager.getDefenseNameBasedOnID);
     // no object of this game is a player or a rebel, so those two ids match none.
     public const int TITAN_TANK_ID = 5;
     public const int TITAN_RANGED_ID = 11;
     public const int TITAN_SUPPORT = 12;
     public const int PASSIVE_DEFENSE_ID = 1;
     public const int DEFENSE_AREA_CANNON_ID = 2;
     public const int DEFENSE_CANNON_ID = 4;
     public const int ATTACK_AREA_MINE_ID = 10;
     public const int DEFENSE_LASER_ID = 15;
     public const int DEFENSE_AREA_MODULAR_CORE_ID = 16;
     public const int PLAYER_ID = -1;
     public const int REBELS_ID = -2;
     // Percent added to the tank's speed while it charges.
     public const float CHARGE_TANK_INCREASE_SPEED_VALUE = 100f;
     // Tank animations of the charge, numbered beside TitanTankAnimationControl's ids.
     public const int TRANSFORM_ANIMATION = 8;
     public const int CHARGE_ANIMATION = 13;
     // Unity's plane is 10 units wide: 0.2 per unit of range gives a circle of that radius.
     public const float SELECTION_PLANE_SIZE = 0.2f;
}
