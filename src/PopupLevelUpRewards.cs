/*
 * Grants the rewards for one player level at a time and then plays them back as a row of cards in
 * a scroll list. Init resets the popup and applies every reward from the level table to the player
 * at once: forge rolls through RollPressed, artifacts, pilot cards, resources, speed-ups, building
 * upgrades through UpgradeBuilding, and the autobattle unlock. It records each reward in the toAdd
 * collections, reports the rolled part uids to the server and starts StartAnimation.
 * StartAnimation reads those collections to spawn one card per reward and only then enables
 * Collect and scrolling. CollectPressed reruns Init while the static count of pending levels is
 * above one; otherwise ClosePressed runs the callback and closes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class PopupLevelUpRewards : MonoBehaviour
{
	public Button btnCollect;
	public Transform dummyStart;
	public Transform dummyEnd;
	public GameObject arrowRight;
	public GameObject arrowLeft;
	public Canvas canvas;
	public Transform content;
	public GameObject piece;
	public GameObject artifact;
	public GameObject pilot;
	public GameObject resources;
	public GameObject speedup;
	public GameObject unlock;
	public GameObject building;
	public GridLayoutGroup grid;
	public ScrollRect scroll;
	public Text lblLevel;
	public Transform wings;

	/// <summary>
	/// Number of levels still to show. Because it is static, every instance shares it. Init
	/// overwrites it and CollectPressed counts it down. With level 10 and 3 pending, the popups
	/// show levels 8, 9 and 10 in turn.
	/// </summary>
	private static int much = 0;

	private int level;
	/// <summary>
	/// Constants.ScreenWidth divided by Screen.width, used to turn pixel values into the same units
	/// as Constants.ScreenWidth.
	/// </summary>
	private float resFactor;
	/// <summary>
	/// Half of Constants.ScreenWidth minus half a grid cell. For instance, a width of 1280 and
	/// 400-wide cells give 640 - 200 = 440.
	/// </summary>
	private float moveDistance;

	private Action callback;

	/// <summary>
	/// Rewards granted by the current Init, filled there and in RollPressed and read by
	/// StartAnimation to build the cards. toAddT, toAddU and toAddC hold the t, u and c resource
	/// amounts, where zero means no card. Speed-ups and buildings get one card per dictionary
	/// entry.
	/// </summary>
	private List<PlayerTitanPart> toAddPieces;
	private List<Artifact> toAddArtifacts;
	private List<string> toAddPilots;
	private int toAddT;
	private int toAddU;
	private int toAddC;
	private ObmelorDictionary<int, int> toAddSpeedUps;
	private List<string> toAddUnlocked;
	private ObmelorDictionary<string, int> toAddBuildings;

	/// <summary>
	/// Card clones spawned by StartAnimation. The next Init destroys them so that a chained level
	/// starts from an empty row.
	/// </summary>
	private List<GameObject> slotsToDestory;

	/// <summary>
	/// Uids of the titan parts rolled by RollPressed, sent to the server by Init after all forge
	/// rolls.
	/// </summary>
	private List<string> ptpUids;

	/// <summary>
	/// Prepares the popup for level level+1-amuch, grants that level's rewards and starts the card
	/// animation. playerXp is indexed by the shown level for the rewards and by the level before it
	/// for the unlock comparison. For example, level 10 with amuch 3 shows 8 and reads playerXp[8]
	/// and playerXp[7].
	/// </summary>
	public void Init(int level, int amuch, Action callback = null)
	{
		// On a chained call from CollectPressed, the previous level's cards still exist and are
		// destroyed here. On the first call the list is still null.
		if (slotsToDestory != null)
		{
			foreach (GameObject go in slotsToDestory)
			{
				Destroy(go);
			}
		}

		// Collect, scrolling and the dummy end items stay off until StartAnimation has shown every
		// card.
		btnCollect.interactable = false;

		dummyStart.gameObject.SetActive(false);
		dummyEnd.gameObject.SetActive(false);

		slotsToDestory = new List<GameObject>();

		toAddPieces = new List<PlayerTitanPart>();
		toAddArtifacts = new List<Artifact>();
		toAddPilots = new List<string>();
		toAddT = 0;
		toAddU = 0;
		toAddC = 0;
		toAddSpeedUps = new ObmelorDictionary<int, int>();
		toAddUnlocked = new List<string>();
		toAddBuildings = new ObmelorDictionary<string, int>();

		ptpUids = new List<string>();

		scroll.enabled = false;

		much = amuch;
		lblLevel.text = (level +1 -much).ToString();
		this.callback = callback;
		this.level = level;

		// Resetting the scale and stopping any running tween first makes the wings scale in again,
		// from 3x to 1x over 0.35s of unscaled time, on each chained level.
		wings.localScale = Vector3.one;
		iTween.Stop(wings.gameObject);
		iTween.ScaleFrom(wings.gameObject, iTween.Hash("scale", Vector3.one*3f, "time", 0.35f, "easetype", iTween.EaseType.easeInQuad, "ignoretimescale", true));

		resFactor = Constants.ScreenWidth / (float)Screen.width;
		// Screen.width*resFactor equals Constants.ScreenWidth, so this is half that width minus
		// half a cell. It is used below as both the horizontal grid spacing and the content's
		// starting x.
		moveDistance = (Screen.width*resFactor)/2 - grid.cellSize.x/2;

		grid.spacing = new Vector2(moveDistance, 300);
		content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance, -22f);

		PlayerLevel playerLevel = GameDataManager.Instance.playerXp[level +1 -much];
		PlayerLevel previousLevel = GameDataManager.Instance.playerXp[level -much];

		// Each forge key is a 1-based forge type and its value is the number of rolls. Every roll
		// is applied to the player inside RollPressed.
		foreach(KeyValuePair<string, JSONNode> kvp in playerLevel.forge)
		{
			for(int i=0; i<kvp.Value.AsInt; i++)
			{
				RollPressed(int.Parse(kvp.Key));
			}
		}

		foreach(KeyValuePair<string, JSONNode> kvp in playerLevel.artifacts)
		{
			// The rarity key is upper-cased to match the enum names. A key that is not an
			// ArtifactRarity name makes Enum.Parse throw.
			Artifact artifact = new Artifact((ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), kvp.Key.ToUpper()));;

			for(int i=0; i<kvp.Value.AsInt; i++)
			{
				toAddArtifacts.Add(artifact);
				PlayerManager.Instance.player.AddArtifact(artifact);
			}
		}

		foreach (KeyValuePair<string, JSONNode> kvp in playerLevel.pilots)
		{
			string pilotOrder = kvp.Key;

			for(int i=0; i<kvp.Value.AsInt; i++)
			{
				toAddPilots.Add(pilotOrder);
				PlayerManager.Instance.player.AddCards(pilotOrder, 1);
			}
		}

		// Only the keys t, u and c are granted, each through its own AddResources call; any other
		// key is ignored.
		foreach(KeyValuePair<string, JSONNode> kvp in playerLevel.resources)
		{
			if(kvp.Key == "t")
			{
				toAddT = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(toAddT, 0, 0, false, "level_up_reward", "levelup", false);
			}
			else if(kvp.Key == "u")
			{
				toAddU = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, toAddU, 0, false, "level_up_reward", "levelup", false);
			}
			else if(kvp.Key == "c")
			{
				toAddC = kvp.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, 0, toAddC, false, "level_up_reward", "levelup", false);
			}
		}

		foreach(KeyValuePair<string, JSONNode> kvp in playerLevel.speedUps)
		{
			int typeIndex = int.Parse(kvp.Key);

			toAddSpeedUps.Add(typeIndex, kvp.Value.AsInt);
			PlayerManager.Instance.player.AddSpeedUp(typeIndex, kvp.Value.AsInt);
		}

		// A building is upgraded only if the player already has it (level above 0) and its level
		// is below the reward's target. Otherwise it gets no upgrade and no card.
		foreach(KeyValuePair<string, JSONNode> kvp in playerLevel.buildings)
		{
			BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), kvp.Key.ToUpper());

			if(PlayerManager.Instance.player.GetBuildingLevelByBuildingType(buildingType) <= 0)
				continue;

			if(PlayerManager.Instance.player.GetBuildingLevelByBuildingType(buildingType) >= kvp.Value.AsInt)
				continue;

			toAddBuildings.Add(kvp.Key, kvp.Value.AsInt);
			UpgradeBuilding(buildingType, kvp.Value.AsInt);
		}

		// Autobattle is added when its bit, at index unlocksBitValues["autobattle"]-1, is clear in
		// this level's unlock mask and set in the previous level's mask.
		if(!Tools.IsBitSet(playerLevel.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] -1 ) && Tools.IsBitSet(previousLevel.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] -1))
		{
			toAddUnlocked.Add("autobattle");
			PlayerManager.Instance.player.autoBattleUnlocked = true;
		}

		// This must follow the forge loop, since RollPressed fills ptpUids with the parts it
		// created.
		CommandManager.Instance.SendPlayerLevelUpCommand(ptpUids.ToArray());

		// Offers are matched against the player's current Level, not the level shown, and each
		// match is stored with the current timestamp.
		int playerLevelNumber = PlayerManager.Instance.player.Level;
		foreach(KeyValuePair<string, JSONClass> kvp in GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP])
		{
			if(kvp.Value["level"].AsInt == playerLevelNumber)
			{
				PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Add(playerLevelNumber.ToString(), Utils.GetTimestamp());
			}
		}

		// Started last, so that every toAdd collection is complete before the cards are built.
		StartCoroutine(StartAnimation());
	}

	/// <summary>
	/// Puts a building into a timed upgrade that ends at targetLevel. The current level is set one
	/// below the target. An UpgradeInfo that finishes at now plus the target level's upgrade time
	/// then replaces or creates the player's entry under the lower-cased type name, before
	/// StartUpgrading runs. The top bar and bars are refreshed only when the main menu exists.
	/// </summary>
	public void UpgradeBuilding(BuildingType buildingType, int targetLevel)
	{
		PlayerBuilding currentBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(buildingType);
		
		currentBuilding.currentLevel = targetLevel -1;

		UpgradeInfo uInfo = new UpgradeInfo();
		uInfo.upgradeTime = Utils.GetTimestamp() + currentBuilding.buildingData.GetUpgradeTime(targetLevel);
		uInfo.building = currentBuilding;

		if(PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()))
		{
			PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] = uInfo;
		}
		else
		{
			PlayerManager.Instance.player.upgradeInfo.Add(buildingType.ToString().ToLower(), uInfo);
		}

		uInfo.StartUpgrading(buildingType, targetLevel);

		if(MainMenuController.Instance != null)
		{
			MegaManager.Instance.UpdateTopBar();
			MainMenuController.Instance.RefreshBars();
		}
	}

	/// <summary>
	/// Shows the rewards collected by Init one card at a time, in a fixed order: parts, artifacts,
	/// pilots, t, u, c, speed-ups, unlocks, buildings. Each card clones the template's parent slot,
	/// places it under the template's grandparent with a copied local transform, and is tracked in
	/// slotsToDestory. The loop then waits 1.2s of real time before the next card, so four cards
	/// take about 4.8s.
	/// </summary>
	private IEnumerator StartAnimation()
	{
		scroll.enabled = false;

		arrowRight.SetActive(false);
		arrowLeft.SetActive(false);

		// Extra push distance of 65 units scaled by resFactor; with resFactor 1 it is 65.
		float toAdd = 65f * resFactor;
		float animT_1 = 0.2f;
		float animT_2 = 1.2f;
		// animT_3 and animT_4 are passed to each card's Init. animT_1 is the slide time and
		// animT_2 the pause between cards.
		float animT_3 = 0.4f;
		float animT_4 = animT_1;

		foreach(PlayerTitanPart ptp in toAddPieces)
		{
			GameObject pieceObj = ObjectsInstantiator.LoadObject(piece.transform.parent.gameObject);
			pieceObj.transform.SetParent(piece.transform.parent.parent);
			pieceObj.transform.localScale = piece.transform.parent.localScale;
			pieceObj.transform.localRotation = piece.transform.parent.localRotation;
			pieceObj.transform.localPosition = piece.transform.parent.localPosition;
			pieceObj.SetActive(true);

			slotsToDestory.Add(pieceObj);
			
			// The card component is looked up by a fixed child name inside the cloned slot.
			pieceObj.transform.Find("FullCardPiece").GetComponent<FullCardPiece>().Init(ptp, null, true, false, animT_3, animT_4);

			// moveDistance plus half a cell is half of Constants.ScreenWidth, so the content jumps
			// right by that plus toAdd. It then slides back to x 0 in animT_1, in unscaled time.
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;

			moveTarget.x = 0f;

			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(Artifact a in toAddArtifacts)
		{
			GameObject artifactObj = ObjectsInstantiator.LoadObject(artifact.transform.parent.gameObject);
			artifactObj.transform.SetParent(artifact.transform.parent.parent);
			artifactObj.transform.localScale = artifact.transform.parent.localScale;
			artifactObj.transform.localRotation = artifact.transform.parent.localRotation;
			artifactObj.transform.localPosition = artifact.transform.parent.localPosition;
			artifactObj.SetActive(true);

			slotsToDestory.Add(artifactObj);
			
			artifactObj.transform.Find("FullArtifact").GetComponent<FullCardArtifact>().Init(a, true, true, animT_3, animT_4);

			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(string p in toAddPilots)
		{
			GameObject pilotObj = ObjectsInstantiator.LoadObject(pilot.transform.parent.gameObject);
			pilotObj.transform.SetParent(pilot.transform.parent.parent);
			pilotObj.transform.localScale = pilot.transform.parent.localScale;
			pilotObj.transform.localRotation = pilot.transform.parent.localRotation;
			pilotObj.transform.localPosition = pilot.transform.parent.localPosition;
			pilotObj.SetActive(true);

			slotsToDestory.Add(pilotObj);

			pilotObj.transform.Find("FullPilot").GetComponent<FullPilotCard>().Init(p, true, false, animT_3, animT_4);

			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		// Each resource type gets its own card only when its amount is positive, using the same
		// FullResourcesCard with the other two amounts set to zero.
		if(toAddT > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;
			resourcObj.SetActive(true);
			
			slotsToDestory.Add(resourcObj);
			
			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(toAddT, 0, 0, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;

			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));

			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		if(toAddU > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;
			resourcObj.SetActive(true);
			
			slotsToDestory.Add(resourcObj);
			
			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, toAddU, 0, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		if(toAddC > 0)
		{
			GameObject resourcObj = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
			resourcObj.transform.SetParent(resources.transform.parent.parent);
			resourcObj.transform.localScale = resources.transform.parent.localScale;
			resourcObj.transform.localRotation = resources.transform.parent.localRotation;
			resourcObj.transform.localPosition = resources.transform.parent.localPosition;
			resourcObj.SetActive(true);
			
			slotsToDestory.Add(resourcObj);
			
			resourcObj.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, 0, toAddC, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		// One card per speed-up type, showing the type index and its count.
		foreach(KeyValuePair<int, int> kvp in toAddSpeedUps)
		{
			GameObject spdpObj = ObjectsInstantiator.LoadObject(speedup.transform.parent.gameObject);
			spdpObj.transform.SetParent(speedup.transform.parent.parent);
			spdpObj.transform.localScale = speedup.transform.parent.localScale;
			spdpObj.transform.localRotation = speedup.transform.parent.localRotation;
			spdpObj.transform.localPosition = speedup.transform.parent.localPosition;
			spdpObj.SetActive(true);
			
			slotsToDestory.Add(spdpObj);
			
			spdpObj.transform.Find("FullSpeedUpCard").GetComponent<FullSpeedUpCard>().Init(kvp.Key, kvp.Value, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(string s in toAddUnlocked)
		{
			GameObject obj = ObjectsInstantiator.LoadObject(unlock.transform.parent.gameObject);
			obj.transform.SetParent(unlock.transform.parent.parent);
			obj.transform.localScale = unlock.transform.parent.localScale;
			obj.transform.localRotation = unlock.transform.parent.localRotation;
			obj.transform.localPosition = unlock.transform.parent.localPosition;
			obj.SetActive(true);
			
			slotsToDestory.Add(obj);
			
			obj.transform.Find("FullUnlockCard").GetComponent<FullUnlockCard>().Init(s, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		foreach(KeyValuePair<string, int> kvp in toAddBuildings)
		{
			GameObject obj = ObjectsInstantiator.LoadObject(building.transform.parent.gameObject);
			obj.transform.SetParent(building.transform.parent.parent);
			obj.transform.localScale = building.transform.parent.localScale;
			obj.transform.localRotation = building.transform.parent.localRotation;
			obj.transform.localPosition = building.transform.parent.localPosition;
			obj.SetActive(true);
			
			slotsToDestory.Add(obj);
			
			obj.transform.Find("FullBuildingCard").GetComponent<FullBuildingCard>().Init(kvp.Key, kvp.Value, true, animT_3, animT_4);
			
			content.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveDistance + grid.cellSize.x/2f + toAdd, -22f);
			
			Vector3 moveTarget = content.GetComponent<RectTransform>().anchoredPosition3D;
			
			moveTarget.x = 0f;
			
			iTween.MoveTo(content.gameObject, iTween.Hash("position", moveTarget, "time", animT_1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
			
			yield return StartCoroutine(Tools.WaitForRealSeconds(animT_2));
		}

		// After the last card, the arrows, the dummy end items, Collect and scrolling come back.
		arrowLeft.SetActive(true);
		arrowRight.SetActive(true);

		dummyStart.gameObject.SetActive(true);
		dummyEnd.gameObject.SetActive(true);

		// Moves the dummy items to the very start and end of the list, around all cloned cards.
		dummyStart.SetAsFirstSibling();
		dummyEnd.SetAsLastSibling();

		btnCollect.interactable = true;
		scroll.enabled = true;
		// Scrolls to the right end of the row, keeping the current vertical position.
		scroll.normalizedPosition = new Vector2(1, scroll.normalizedPosition.y);

		// Copied only after every card has been shown.
		PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
	}

	/// <summary>
	/// Performs one forge roll for a 1-based forge type and applies the result to the player at
	/// once. The type is made 0-based to index the chance tables. forgeResultChances picks piece,
	/// pilot_card or artifact, and any other key grants nothing. Results go to toAddPieces,
	/// toAddPilots or toAddArtifacts for display, and part uids go to ptpUids for the server
	/// command in Init.
	/// </summary>
	private void RollPressed(int forgeType)
	{
		forgeType--;

		ForgeCost forgeCost = GameDataManager.Instance.piecesCosts[forgeType];
		string rewardType = string.Empty;

		string key = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.forgeResultChances[forgeType], "forge_type");
		
		if(key == "piece")
		{
			PlayerTitanPart randomTitanPart = RandomPartCreator.GetRandomTitanPart(forgeType, false);
			
			bool levelUp = false;

			// AddTitanPart requires the levelUp flag, but this method does not read it afterwards.
			PlayerManager.Instance.player.AddTitanPart(randomTitanPart, ref levelUp);
			toAddPieces.Add(randomTitanPart);

			ptpUids.Add(randomTitanPart.uid);
		}
		else if(key == "pilot_card")
		{
			// The pilot is picked from the card chance table for the same forge type.
			string pilotOrder = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.cardChances[forgeType], "forge_pilot");

			toAddPilots.Add(pilotOrder);
			PlayerManager.Instance.player.AddCards(pilotOrder, 1);
		}
		else if(key == "artifact")
		{
			string rarity = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.artifactChances[forgeType], "forge_artifact");

			// The rolled rarity is upper-cased so that it parses as an ArtifactRarity name.
			ArtifactRarity ar = (ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), rarity.ToUpper());
			
			int min = 0;
			
			if(rarity == "poor")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_POOR).AsInt;
			}
			else if(rarity == "common")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_COMMON).AsInt;
			}
			else if(rarity == "uncommon")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_UNCOMMON).AsInt;
			}
			else if(rarity == "rare")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_RARE).AsInt;
			}
			else if(rarity == "epic")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_EPIC).AsInt;
			}
			else if(rarity == "legendary")
			{
				min = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_LEGENDARY).AsInt;
			}
			
			Artifact artifact = new Artifact(ar);
			PlayerManager.Instance.player.AddArtifact(artifact);
			
			toAddArtifacts.Add(artifact);
		}
	}

	/// <summary>
	/// Runs the caller's callback before refreshing the top bar and closing this popup.
	/// </summary>
	public void ClosePressed()
	{
		if(callback != null)
		{
			callback();
		}

		MegaManager.Instance.topBar.UpdateTopBar();

		PopupManager.Instance.ClosePopup(this.gameObject.GetComponent<RectTransform>());
	}

	/// <summary>
	/// While more than one level is pending, counts much down and reruns Init for the next level
	/// with the stored level and callback. The last level closes the popup, so the callback runs
	/// only once for the whole chain.
	/// </summary>
	public void CollectPressed()
	{
		if(much > 1)
		{
			much -= 1;
			Init(level, much, callback);
		}
		else
		{
			ClosePressed();
		}
	}
}
