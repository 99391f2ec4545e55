/*
 * Holds the sprite arrays for the main menu as a scene singleton. It returns a flag by its 1-based
 * id and a level-2 building sprite from fixed array slots.
 */
using UnityEngine;

public class MainMenuImagesManager : MonoBehaviour
{
	private static MainMenuImagesManager _instance;
	
	public static MainMenuImagesManager Instance
	{
		get {
		    return _instance;
		}
	}

	public Sprite[] buildingsLevel2;
	public Sprite[] flags;

	private void OnDestroy()
	{
		CleanUpUtils.CleanUp<Sprite>(ref flags);
		CleanUpUtils.CleanUp<Sprite>(ref buildingsLevel2);

		if (_instance == this)
			_instance = null;
	}

	void Awake()
	{
		_instance = this;
	}

	public Sprite GetFlag(int id)
	{
		// For example, id 1 reads flags[0]; an id of 0 falls outside the array.
		return flags[id - 1]; //flag id's start in 1
	}

	public Sprite GetBuildingLevel2(BuildingType type)
	{
		// The slots are fixed by type, FACTIONS and ALLIANCE share slot 8, and any unlisted type
		// returns null.
		switch (type)
		{
		case BuildingType.ACADEMY:
			return buildingsLevel2[0];
		
		case BuildingType.EXTRACTOR_T:
			return buildingsLevel2[2];
		
		case BuildingType.EXTRACTOR_U:
			return buildingsLevel2[3];
		
		case BuildingType.HANGAR:
			return buildingsLevel2[6];
		
		case BuildingType.MAIN_BASE:
			return buildingsLevel2[7];
		
		case BuildingType.FACTIONS:
			return buildingsLevel2[8];
		
		case BuildingType.RADAR:
			return buildingsLevel2[9];
		
		case BuildingType.DEFENSE:
			return buildingsLevel2[10];
		
		case BuildingType.ALLIANCE:
			return buildingsLevel2[8];
		
		default:
			return (null);
		}
	}
}
