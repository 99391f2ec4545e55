/*
 * Tracks the artifacts a battle can drop and the ones collected, outside tutorial and PvP.
 * initDrops must run first: it builds a list of the map's artifacts for each rarity and an empty
 * collected list. collectDrop and AddCollectedDrops then append to that collected list, which
 * getDropsCollectedStraight returns. Other code reaches the component through the static instance
 * set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class DropsManager : MonoBehaviour {

	public GameObject dropImagePrefab;

	#region UI Drops
	/// <summary>
	/// Holds at most one icon per rarity: the first icon collected for that rarity, whose number
	/// text is then used as its counter.
	/// </summary>
	List<UIDropIconControl> _allArtifactsControls;
	#endregion

	/// <summary>
	/// Every collected artifact, in collection order, repeats included.
	/// </summary>
	List<Artifact> _dropsCollected;

	ObmelorDictionary<ArtifactRarity,List<Artifact>> _artifactsOnThisMap;

	public static DropsManager instance;

	int artifactsAlreadyCollected;


	void OnDestroy(){
		dropImagePrefab = null;

		CleanUpUtils.CleanUp <ArtifactRarity, List<Artifact>>(ref _artifactsOnThisMap);
		CleanUpUtils.CleanUp<Artifact>(ref _dropsCollected);
		CleanUpUtils.CleanUp<UIDropIconControl>(ref _allArtifactsControls);

		// Clears the static only if it still points here, so a newer manager that registered in
		// its own Awake keeps its place.
		if (instance == this) {
			instance = null;
		}
	}

	void Awake(){
		instance = this;
	}

	public void initDrops()
	{
		// In tutorial or PvP the collections stay null, so the other methods depend on this having
		// run past these checks.
		if (TutorialManager.instance.active)
			return;

		if (MegaManagerBattle.instance.isPvP)
			return;

		_allArtifactsControls = new List<UIDropIconControl> ();

		_artifactsOnThisMap = new ObmelorDictionary<ArtifactRarity, List<Artifact>> ();
		// A list exists for each of the six rarities, so indexing by rarity in the copy loop and
		// in AddCollectedDrops finds one.
		_artifactsOnThisMap [ArtifactRarity.POOR] = new List<Artifact> (); 
		_artifactsOnThisMap [ArtifactRarity.COMMON] = new List<Artifact> (); 
		_artifactsOnThisMap [ArtifactRarity.UNCOMMON] = new List<Artifact> (); 
		_artifactsOnThisMap [ArtifactRarity.RARE] = new List<Artifact> (); 
		_artifactsOnThisMap [ArtifactRarity.EPIC] = new List<Artifact> (); 
		_artifactsOnThisMap [ArtifactRarity.LEGENDARY] = new List<Artifact> (); 

		_dropsCollected = new List<Artifact> ();

		ObmelorDictionary<ArtifactRarity, List<Artifact>> artifactOnThisMap = GlobalVariables.ruinLevelGenerationData.GetArtifacts ();
		foreach( KeyValuePair<ArtifactRarity,List<Artifact>> kvp in artifactOnThisMap )
		{
			foreach(Artifact art in kvp.Value )
			{
				_artifactsOnThisMap [kvp.Key].Add (art);
			}
		}
	}


	public void testAndCreateDropInMyPosition(Transform target)
	{
	}

	public ObmelorDictionary<Artifact,int> getDropsCollected() {
		ObmelorDictionary<Artifact, int> ret = new ObmelorDictionary<Artifact, int>();

		return ret;
	}

	public List<Artifact> getDropsCollectedStraight() {

		return _dropsCollected;
	}

	/// <summary>
	/// Returns true only when this drop is the first of its rarity and its icon is kept; otherwise
	/// it raises that rarity's icon count, for example from "3" to "4", and returns false. The
	/// counter text must parse as an int.
	/// </summary>
	public bool collectDrop(UIDropIconControl drop) {
		foreach (UIDropIconControl artControl in _allArtifactsControls) {
			if (artControl.myDropClass.rarity == drop.myDropClass.rarity) {
				int num = int.Parse(artControl.myNumber.text);
				num ++;
				artControl.myNumber.text = num.ToString ();
				_dropsCollected.Add(drop.myDropClass);
				return false;
			}
		}
		// the first time
		_allArtifactsControls.Add(drop);
		_dropsCollected.Add(drop.myDropClass);
		return true;
	}

	public void AddCollectedDrops(int num) {

		Debug.LogFormat ("<color=magenta>num {0} max {1} </color>", num, GameDataManager.Instance.autoBattleData.autoBattleMaxArtifacts);

		// Stops at the auto-battle cap. Example: cap 10, 8 collected, num 5 gives two additions. A
		// null key still uses up an iteration.
		for (int i = 0; i < num && _dropsCollected.Count < GameDataManager.Instance.autoBattleData.autoBattleMaxArtifacts; i++) {
			string randomKey = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.levelGeneratorData [GlobalVariables.Map.PVE_MODE] [MegaManagerBattle.LEVEL_TYPE].artifactChances);
			if (randomKey != null) {
				// The key is upper-cased before parsing, so "rare" maps to RARE. The first
				// artifact listed for that rarity is the one added.
				ArtifactRarity rarity = (ArtifactRarity)System.Enum.Parse(typeof(ArtifactRarity), randomKey.ToString().ToUpper());
				Artifact randomArtifact = _artifactsOnThisMap [rarity] [0];
				_dropsCollected.Add (randomArtifact);
			}
		}
	}
}
