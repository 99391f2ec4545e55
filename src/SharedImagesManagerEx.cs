/*
 * Inspector-set arrays of sprites, colours, materials and shaders are reached through the static
 * Instance. Two helpers do the lookups. Get indexes an array by a number or an enum's integer
 * value, and returns null when the array is null or the index is out of range. Find scans an array
 * for a sprite whose name equals a text. Pilot lookups fall back to UnknownPilotPortrait when Find
 * gives null, and GetPilotPhoto can keep results in a cache that OnDestroy empties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The images, colours, materials and prefabs that every scene shares, kept by one object that the first scene holds (its sprites pass through SharedImagesManagerLod).
public class SharedImagesManagerEx : MonoBehaviour
{
	/// <summary>
	/// Set by Awake, so Instance is null before this object wakes and after it is destroyed.
	/// </summary>
	private static SharedImagesManagerEx _instance;

	public static SharedImagesManagerEx Instance
	{
		get
		{
			return _instance;
		}
	}

	public Sprite[] speedUps;
	public Sprite[] attackTypes;
	public Sprite[] languages;
	public Sprite[] playerIcons;
	public Sprite playerObmelor;
	public Sprite[] flagSymbols;
	public Sprite[] flagBackgroundSymbols;
	public Sprite[] bossesPopup;
	public Sprite[] goalsCommandersButtonIcons;
	public Sprite[] modificationIcons;
	public Sprite[] artifacts;
	public Sprite fullStar;
	public Sprite halfStar;
	public Sprite[] statsIcon;
	public Sprite[] levelPieceIcons;
	public Sprite[] defaultPortraits;
	public Sprite[] pilots;
	public Sprite[] pilotPortaits_NEW;
	public Sprite[] pilotsFull;
	public Sprite[] pilotsFullTutorial;
	public Sprite[] defenses;
	public Sprite[] rankIcons;
	public Sprite[] skills;
	public Sprite[] classIcons;
	public Sprite[] newClassIcons;
	public Sprite[] buildingThumbs;
	public Sprite[] tournamentStars;
	public Sprite[] gameModesIcons;
	public Sprite[] pilotMedals;
	public Sprite UnknownPilotPortrait;
	public SpriteHolder mentorIcon;

	public Color32[] colorsRank1;
	public Color32[] colorsRank2;
	public Color32[] colorsRank3;
	public Color32[] colorsRank4;
	public Color[] flagColors;
	public Color newPieceColor;

	public Material disabledUI;
	public Material[] phantomMaterials;
	public Shader newPieceShader;
	public Shader titansPopupShader;
	public Shader defensesShader;

	public GameObject floatingText;
	public GameObject flotingResources;
	public TextAsset[] initialTitanImages;

	/// <summary>
	/// Filled by GetPilotPhoto only when asked to cache; keyed by the exact pilot text, while Find
	/// ignores case.
	/// </summary>
	private Dictionary<string, Sprite> _cachedPilots = new Dictionary<string, Sprite>();

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_cachedPilots.Clear();
		// Clears the static only if it still points here, so a newer instance that woke in the
		// meantime keeps it.
		if (_instance == this)
			_instance = null;
	}

	// An image the build lacks is null, as Unity gives for a missing asset.
	private static T Get<T>(T[] items, int index) where T : class
	{
		// For example, GetRankIcon(0) asks for index -1 and gets null instead of an exception.
		return items == null || index < 0 || index >= items.Length ? null : items[index];
	}

	private static Sprite Find(Sprite[] sprites, string spriteName)
	{
		if (sprites == null)
			return null;
		foreach (Sprite sprite in sprites)
		{
			// The first sprite whose name matches, ignoring case, wins; null entries are skipped.
			if (sprite != null && string.Equals(sprite.name, spriteName, System.StringComparison.OrdinalIgnoreCase))
				return sprite;
		}
		return null;
	}

	public Sprite GetSpeedUpSprite(int index) { return Get(speedUps, index); }

	public Sprite GetAttackType(string type) { return Find(attackTypes, type); }

	public Sprite GetLanguageSprite(int index) { return Get(languages, index); }

	public Sprite GetPlayerIcon(int icon) { return Get(playerIcons, icon); }

	public Sprite GetObmelorPlayerIcon() { return playerObmelor; }

	public Sprite GetFlagSymbol(int id) { return Get(flagSymbols, id); }

	public Sprite GetFlagBackgroundSymbol(int id) { return Get(flagBackgroundSymbols, id); }

	/// <summary>
	/// Enum lookups use the member's integer value as the index, so the array has to follow the
	/// enum's order.
	/// </summary>
	public Sprite GetModificationIcon(TitanPartModification modification) { return Get(modificationIcons, (int)modification); }

	public Sprite GetArtifactIcon(ArtifactRarity rarity) { return Get(artifacts, (int)rarity); }

	/// <summary>
	/// Goes through the artifact's rarity, so all artifacts of one rarity share an icon.
	/// </summary>
	public Sprite GetArtifactIcon(string artifact) { return GetArtifactIcon(Artifact.GetArtifactBasedOnString(artifact).rarity); }

	public Sprite GetFullStarSprite() { return fullStar; }

	public Sprite GetHalfStarSprite() { return halfStar; }

	public Sprite GetStatIcon(TitanStatsType stat) { return Get(statsIcon, (int)stat); }

	// Piece ranks start at 1.
	public Sprite GetPieceLevelIcon(int rank) { return Get(levelPieceIcons, rank - 1); }

	public Sprite GetRankIcon(int rank) { return Get(rankIcons, rank - 1); }

	public Sprite GetDefaultPortrait(int titanClass) { return Get(defaultPortraits, titanClass); }

	public Sprite GetPilotPhoto(string pilot, bool cached = false)
	{
		Sprite sprite;
		// With cached false, the cache is neither read nor written.
		if (cached && _cachedPilots.TryGetValue(pilot, out sprite))
			return sprite;
		sprite = Find(pilots, pilot) ?? UnknownPilotPortrait;
		// The fallback portrait is cached too, so later cached calls for the same pilot return it
		// even if the pilots array changes.
		if (cached)
			_cachedPilots[pilot] = sprite;
		return sprite;
	}

	public Sprite GetPilotPhotoCard(string pilot) { return Find(pilotPortaits_NEW, pilot) ?? UnknownPilotPortrait; }

	public void SetPilotFull(Image img, string pilot, bool tutorial)
	{
		// The tutorial flag picks which set of full pictures is searched; a name not found in that
		// set gives UnknownPilotPortrait.
		img.sprite = Find(tutorial ? pilotsFullTutorial : pilotsFull, pilot) ?? UnknownPilotPortrait;
	}

	public Sprite GetSkillIcon(int type) { return Get(skills, type); }

	/// <summary>
	/// Reads the skill's type from game data and uses it as the index into skills.
	/// </summary>
	public Sprite GetSkillIcon(string skill) { return GetSkillIcon(GameDataManager.Instance.skills[skill].type); }

	public Sprite GetSkillSprite(int type) { return Get(skills, type); }

	public Sprite GetClassIcon(TitanClass titanClass) { return Get(classIcons, (int)titanClass); }

	public Sprite GetClassIcon(string titanClass) { return GetClassIcon(Utils.GetClassByString(titanClass)); }

	public Sprite GetNewClassIcon(TitanClass titanClass) { return Get(newClassIcons, (int)titanClass); }

	public Material GetPhantomMaterial(TitanClass titanClass) { return Get(phantomMaterials, (int)titanClass); }

	public Sprite GetBuildingThumb(BuildingType type) { return Get(buildingThumbs, (int)type); }

	public Sprite GetTournamentStarSprite(int index) { return Get(tournamentStars, index); }

	public Sprite GetGameModIcon(int mode) { return Get(gameModesIcons, mode); }

	/// <summary>
	/// The medal count is the index: 0 medals gives the first sprite.
	/// </summary>
	public Sprite GetPilotMedal(int medals) { return Get(pilotMedals, medals); }
}
