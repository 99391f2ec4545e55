/*
 * Turns a player's titan part into an asset name, then rewrites that name into a lowercase
 * thumbnail name and loads that sprite from LargePiecesThumbs through CachingLoader. The result
 * reaches the callback synchronously, in a static four-slot array that every call reuses. The name
 * builder is also static and shared by both name methods, so calls must not overlap and the
 * callback must copy what it needs before the next call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;


public static class ThumbsLoaderHelper {

	#region Constants

	private const string InitialAssetNameSymbols = "Pfb_";
	private const string ModificationAssetNameSymbols = "_Mod";
	private const char Delimiter = '_';

	public const string TankClass = "Tank";
	public const string SupportClass = "Support";
	public const string RangedClass = "Ranged";
	public const string HealerClass = "Healer";

	//TitanCategory
	public const string BasicCategory = "B";
	public const string ProCategory = "P";
	public const string EliteCategory = "E";

	//TitanPartModification
	public const string XModification = "X";
	public const string YModification = "Y";
	public const string ZModification = "Z";

	//TitanPartType
	public const string BodyPart = "Body";
	public const string LegsPart = "Legs";
	public const string ArmPart = "Arm";
		
	//TitanArm
	public const string LeftArmPart = "L";
	public const string RightArmPart = "R";

	//AttackType
	public const string RangedAttackTypePart = "_Rg";
	public const string MeleeAttackTypePart = "_Ml";
	private const string B = "b";
	private const string P = "p";
	private const string E = "e";
	private const string Basic = "basic";
	private const string Pro = "pro";
	private const string Elite = "elite";
	private const string ModX = "modx";
	private const string ModY = "mody";
	private const string ModZ = "modz";
	private const string X = "_x";
	private const string Y = "_y";
	private const string Z = "_z";
	private const string Body = "body";
	private const string Legs = "legs";
	private const string ArmR = "armr";
	private const string ArmL = "arml";
	private const string BodyGen = "_body";
	private const string LegsGen = "_legs";
	private const string ArmGen = "_arm";
	private const string RangedArm = "_ranged_arm";
	private const string MeleeArm = "_melee_arm";
	private const string Ranged = "ranged";
	private const string Rg = "rg";
	private const string LargePiecesThumbsPath = "LargePiecesThumbs/";
	
	#endregion //Constants

	#region NewMethods

	private static readonly StringBuilder _bundleNameBuilder = new StringBuilder();
	/// <summary>
	/// Slots 0 and 1 are always null, slot 2 holds the loaded sprite and slot 3 the caller's
	/// transform.
	/// </summary>
	private static readonly UnityEngine.Object[] _resultArray = new UnityEngine.Object[4];

 	public static string GetAssetName(TitanArm titanArm, PlayerTitanPart ptp)
	{
		// The builder is static and shared with GetIconNames, so it is reset before each name is
		// built.
		RefToUriUtils.Clear(_bundleNameBuilder);
		_bundleNameBuilder.Append(InitialAssetNameSymbols);
		
		// For example, TANK, BASIC, X, ARM, LEFT and MELEE give "Pfb_Tank_B_ModX_ArmL_Ml". An enum
		// value that no case matches adds nothing, but the delimiters are still written.
		TitanPart titanPart = ptp.titanPart;

		switch (titanPart.titanClass)
		{
		case TitanClass.TANK:
			_bundleNameBuilder.Append(TankClass);
			break;
		case TitanClass.SUPPORT:
			_bundleNameBuilder.Append(SupportClass);
			break;
		case TitanClass.RANGED:
			_bundleNameBuilder.Append(RangedClass);
			break;
		case TitanClass.HEALER:
			_bundleNameBuilder.Append(HealerClass);
			break;
		default:
			break;
		}
		_bundleNameBuilder.Append(Delimiter);
		
		switch (titanPart.titanCategory)
		{
		case TitanCategory.BASIC:
			_bundleNameBuilder.Append(BasicCategory);
			break;
		case TitanCategory.PRO:
			_bundleNameBuilder.Append(ProCategory);
			break;
		case TitanCategory.ELITE:
			_bundleNameBuilder.Append(EliteCategory);
			break;
		default:
			break;
		}
		
		_bundleNameBuilder.Append(ModificationAssetNameSymbols);
		
		switch (ptp.titanPart.partModification)
		{
		case TitanPartModification.X:
			_bundleNameBuilder.Append(XModification);
			break;
		case TitanPartModification.Y:
			_bundleNameBuilder.Append(YModification);
			break;
		case TitanPartModification.Z:
			_bundleNameBuilder.Append(ZModification);
			break;
		default:
			break;
		}

		_bundleNameBuilder.Append(Delimiter);
		
		switch (titanPart.partType)
		{
		case TitanPartType.BODY:
			_bundleNameBuilder.Append(BodyPart);
			break;
		case TitanPartType.LEGS:
			_bundleNameBuilder.Append(LegsPart);
			break;
        case TitanPartType.ARM:
			_bundleNameBuilder.Append(ArmPart);
			break;
        default:
            break;
        }
		
		// The side letter is added for any part type, not only arms, and joins the part word with
		// no delimiter, as in "ArmL".
		switch (titanArm)
		{
		case TitanArm.LEFT:
			_bundleNameBuilder.Append(LeftArmPart);
			break;
		case TitanArm.RIGHT:
			_bundleNameBuilder.Append(RightArmPart);
			break;
		default:
			break;
		}
		
		// Attack type adds its own leading underscore, so it becomes a sixth '_'-separated token.
		switch (titanPart.attackType)
		{
		case AttackType.RANGED:
			_bundleNameBuilder.Append(RangedAttackTypePart);
			break;
		case AttackType.MELEE:
			_bundleNameBuilder.Append(MeleeAttackTypePart);
			break;
		default:
			break;
		}
		
		return _bundleNameBuilder.ToString();
	}

	private static Dictionary<string, int> categoryCodes;
	private static Dictionary<string, int> modificationCodes;
	private static Dictionary<string, int> partCodes;
	/// <summary>
	/// The name must split on '_' into at least five tokens, and into six for an arm of a class
	/// other than "ranged", or the indexing throws. Tracing "Pfb_Tank_B_ModX_ArmL_Ml": "b" gives
	/// "basic", then "_tank", then "modx" gives "_x", then "arml" is an arm of a non-ranged class
	/// with token "ml", which gives "basic_tank_x_melee_arm".
	/// </summary>
	private static string GetIconNames(string name) 
	{
		RefToUriUtils.Clear(_bundleNameBuilder);
		
        var parts = name.Split('_');
		var token = parts[2].ToLower();
		Dictionary<string, int> codes;
		int code;
		
		if (token != null) 
		{
			// The lookup tables are built lazily on first use and kept for later calls; the keys
			// are lowercase because every token goes through ToLower.
			if (categoryCodes == null) 
			{
				codes = new Dictionary<string, int>(3);
				codes.Add(B, 0);
				codes.Add(P, 1);
				codes.Add(E, 2);
				categoryCodes = codes;
			}
			
			// A category token that is not in the table adds nothing, yet the delimiter and class
			// are still appended below.
			if (categoryCodes.TryGetValue(token, out code)) 
			{
				switch (code) 
				{
				case 0:
				{
					_bundleNameBuilder.Append(Basic);
					break;
				}
				
				case 1:
				{
					_bundleNameBuilder.Append(Pro);
					break;
				}
				
				case 2:
				{
					_bundleNameBuilder.Append(Elite);
					break;
				}
				}
			}
		}

		_bundleNameBuilder.Append(Delimiter);
		// Class name goes after the category, which reverses their order in the asset name.
		_bundleNameBuilder.Append(parts[1].ToLower());
		token = parts[3].ToLower();

		if (token != null) 
		{
			if (modificationCodes == null) 
			{
				codes = new Dictionary<string, int>(3);
				codes.Add(ModX, 0);
				codes.Add(ModY, 1);
				codes.Add(ModZ, 2);
				modificationCodes = codes;
			}
			
			if (modificationCodes.TryGetValue(token, out code)) 
			{
				switch (code) 
				{
				case 0:
				{
					_bundleNameBuilder.Append(X);
					break;
				}
				
				case 1:
				{
					_bundleNameBuilder.Append(Y);
					break;
				}
				case 2:
				{
					_bundleNameBuilder.Append(Z);
					break;
				}			
				}
			}
		}
		
		token = parts[4].ToLower();
		
		
		if (token != null) 
		{
			if (partCodes == null) 
			{
				codes = new Dictionary<string, int>(4);
				codes.Add(Body, 0);
				codes.Add(Legs, 1);
				codes.Add(ArmR, 2);
				// Both arm sides map to the same code, so the thumbnail name does not record left
				// or right.
				codes.Add(ArmL, 2);
				partCodes = codes;
			}
			
			if (partCodes.TryGetValue(token, out code)) 
			{
				switch (code) 
				{
				case 0:
				{
					_bundleNameBuilder.Append(BodyGen);
					break;
				}
				
				case 1:
				{
					_bundleNameBuilder.Append(LegsGen);
					break;
				}
				
				case 2: 
				{
					// A ranged-class arm always gets "_arm", whatever its attack-type token; other
					// classes choose by that sixth token.
					if (parts[1].ToLower() == Ranged) 
					{
						_bundleNameBuilder.Append(ArmGen);
					}
					else if (parts[5].ToLower() == Rg)
					{
						_bundleNameBuilder.Append(RangedArm);
					}
					else 
					{
						_bundleNameBuilder.Append(MeleeArm);
					}

					break;
				}
				}
			}
		}
		
		return _bundleNameBuilder.ToString();
	}
	
	public static bool GetPieceAssets (TitanArm titanArm, PlayerTitanPart ptp, Action<UnityEngine.Object[]> onFinished, Transform t)
	{	
		var name = GetAssetName(titanArm, ptp);
		return GetPieceAssets (name, onFinished, t);
	}

	public static bool GetPieceAssets (string name, Action<UnityEngine.Object[]> onFinished, object[] args)
	{
		return GetPieceAssets (name, onFinished, (Transform)args[0]);
	}

	public static bool GetPieceAssets (string name, Action<UnityEngine.Object[]> onFinished, Transform t)
	{
		var bundleNames = GetIconNames (name);
		
        // The path is the thumbnail folder plus the name built above, for example
        // "LargePiecesThumbs/basic_tank_x_melee_arm".
        Sprite s = GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect(LargePiecesThumbsPath + bundleNames, false);
		_resultArray[0] = null;
		_resultArray[1] = null;
        _resultArray[2] = s;
		_resultArray[3] = t;
		onFinished (_resultArray);
		
		// Returns true in every case, even when the sprite that was loaded is null.
		return true;
	}
	#endregion
}
