/*
 * Turns off every ambient scene object, then activates and initializes one chosen object. In
 * battle or defense scenes it also starts the matching looping ambient sound. Awake registers the
 * static instance and Start runs Init, which can be called again.
 */
using UnityEngine;

public class SelectRandomAmbient : MonoBehaviour
{
	#region Public Variables
	/// <summary>
	/// The random ambients.
	/// </summary>
	public GameObject[] randomAmbients;

	/// <summary>
	/// The instance.
	/// </summary>
	public static SelectRandomAmbient instance;
	#endregion

	void OnDestroy() {
		CleanUpUtils.CleanUp(ref randomAmbients);
		if(instance == this)
			instance = null;
	}
	void Awake()
	{
		instance = this;
	}
	// Use this for initialization
	void Start ()
	{
		Init();	
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		foreach(GameObject go in randomAmbients)
			go.SetActive(false);


		// The random pick is kept only in a PvP battle or when a defense manager exists. Ruin
		// battles use the generated level's ambient, and scenes with no battle or defense manager
		// use the sector ambience at the current sector id plus one. Both of those values are
		// one-based, hence the minus one.
		int randomIndex = Random.Range(0,randomAmbients.Length);

		if(MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP)
		{
			randomIndex = GlobalVariables.ruinLevelGenerationData.ambient - 1;
		}else if(MegaManagerBattle.instance == null && MegaManagerDefense.instance == null && MegaManagerAllianceDefense.instance == null)
		{
			randomIndex = GameDataManager.Instance.sectorAmbience[SingleMapController.instance._currentSectorId+1] -1;
		}

		if(MegaManagerBattle.instance == null && MegaManagerDefense.instance == null && MegaManagerAllianceDefense.instance == null)
		{
		}
		else
		{
			// Indexes 0 to 3 play the day, rain, afternoon and night sounds; any other index plays
			// no sound.
			switch(randomIndex)
			{
			case 0:
				SoundManager.instance.PlayAmbient(Sounds.SID_AMBIENT_BATTLE_DAY, loop: true);
				break;
			case 1:
				SoundManager.instance.PlayAmbient(Sounds.SID_AMBIENT_BATTLE_RAIN, loop: true);
				break;
			case 2:
				SoundManager.instance.PlayAmbient(Sounds.SID_AMBIENT_BATTLE_AFTERNOON, loop: true);
				break;
			case 3:
				SoundManager.instance.PlayAmbient(Sounds.SID_AMBIENT_BATTLE_NIGHT, loop: true);
				break;
			}
		}
		
		randomAmbients[randomIndex].SetActive(true);
		randomAmbients[randomIndex].SendMessage("Init");	
	}
	

}
