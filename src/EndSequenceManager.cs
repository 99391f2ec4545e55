/*
 * Runs the end-of-battle sequence for both PvE and PvP battles, from the moment the battle
 * controller calls StartEndSequence until the player is sent home. PrepareEndSequence freezes the
 * battle scene, gathers the deployed titans into _titans, grants unlocks and forge packages, and
 * sums the reward tables. It then starts the PvE or PvP coroutine, which walks the titans to the
 * door, slides in the pilot XP panel and reveals the collect button. From then on, each tap
 * handled in LateUpdate calls GoToNextStep. Each step advances a small state machine through the
 * turret percentage, the reward tables, the end command, XP and the level-up screens. Most methods
 * share flags such as _win, commandSent, wasAddedNowYoubastred and step, so the order of calls
 * matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class EndSequenceManager : MonoBehaviour
{
	/// <summary>
	/// Shared seed: PrepareEndSequence assigns it to UnityEngine.Random, and the PvP coroutine
	/// sends the same value with the local and server battle results. Random draws in this sequence
	/// therefore start from the value stored with the result.
	/// </summary>
	public static int RANDOM_SEED_TS;
	
	[Header("OLD")]
	public GameObject victoryFX;
	public GameObject collectButton;
	public GameObject middleTrfyyIcon;
	public Text middleTrofhyText;
	public GameObject arrowUp;
	public GameObject arrowDown;
	public Text mineTrohpies;
	public GameObject rankingTrophy;
	public GameObject rewardsPanel;

	public CardPiece[] rewardsPieces;
	
	public UIReward[] rewardsArtifacts;
	
	public GameObject canvasVictory;
	public GameObject victoryScreenPanel;
	public GameObject artifactImage;
	public GameObject pauseButtonFrame;

	public GameObject homeButton;
	public GameObject homeButtonBase;

	public GameObject timer;

	public GameObject sunRaysInCamera;

	public GameObject popupImproveArmy;

	public Text statusText;
	
	[Header("REFACTOR ADD")]
	public Transform middleBar;
	public GameObject textTurretsDestroyed;
	public GameObject middleBarMedal;
	
	
	[Space(20)]
	
	public GameObject popupBack;
	public GameObject textVictory;
	public GameObject victoryBadge;
	public Text textTurretsDestoryedNumber;
	public UILocalization textTrofiezWon;
	public RectTransform imageBottomBar;
	public NewSkillEndScreen[] newSkills;
	public TitanPlaceEndScreen[] titanPlaces;
	
	
	[Header("END REFACTOR ADD")]
	public bool wasAddedNowYoubastred;
	
	/// <summary>
	/// ResourcesAnimTime is the flight time of each reward trail toward the top bar. ShineLifeTime
	/// is how long the shine effect lives at the top-bar label before it is destroyed.
	/// </summary>
	public float ResourcesAnimTime = 0.5f, ShineLifeTime = 1.2f;
	
	List<Artifact> stolenArtifacts = new List<Artifact>(); 
	
	public bool addTheRewardGlobal = true;
	
	/// <summary>
	/// Passed unchanged into the PvE, alliance and PvP end commands; nothing in this class sets it.
	/// </summary>
	public bool _fromReqatreatButton = false;
	
	private bool _finished = false;

	/// <summary>
	/// parts stays null until AddParts runs, so the null check in AddParts makes the grant happen
	/// once. stolenParts holds the clones actually added to the player in PvP, and
	/// ShowRewardsNormal displays it.
	/// </summary>
	private List<PlayerTitanPart> parts, stolenParts;
	
	private PlayerTitanPart ptp;

	/// <summary>
	/// While _speedUp is true, most waits in the PvE and PvP coroutines become zero; every later
	/// step sets it back to false.
	/// </summary>
	private bool _speedUp = false, _speedUpForTut = false;

	private bool _initiated = false;

	/// <summary>
	/// When true, LateUpdate counts the trophy bet up by one per tick until it reaches the bet for
	/// a win or a loss.
	/// </summary>
	private bool _animateTrophies = false;

	/// <summary>
	/// Starting trophy count taken in PrepareEndSequence for PvP; LateUpdate moves it one trophy at
	/// a time and pushes it to the top bar.
	/// </summary>
	private int startTrophies;

	private bool _turretsAdded = false;
	private bool _uncloked = false;

	public bool _heHasTheUnlockedTheSomething = false;

	private bool _titansMovde = false;
	
	private bool xpAdded = false;
	
	
	/// <summary>
	/// Drops scene references so the destroyed component does not keep UI objects alive. The static
	/// instance is cleared only when it still points here, so a manager registered later in Awake
	/// is left in place.
	/// </summary>
	private void OnDestroy () 
	{
		victoryFX = null;
		collectButton = null;
		middleTrfyyIcon = null;
		middleTrofhyText = null;
		arrowUp = null;
		arrowDown = null;
		rewardsPanel = null;
		canvasVictory = null;
		victoryScreenPanel  = null;
		artifactImage  = null;
		pauseButtonFrame  = null;

		homeButton  = null;
		homeButtonBase  = null;

		timer = null;

		sunRaysInCamera  = null;

		popupImproveArmy  = null;

		statusText  = null;

		CleanUpUtils.CleanUp(ref rewardsPieces);
		CleanUpUtils.CleanUp(ref rewardsArtifacts);
		CleanUpUtils.CleanUp(ref parts);
		CleanUpUtils.CleanUp(ref stolenParts);

	    if (instance == this)
	    {
	        instance = null;
	    }

	    rootLvlUp = null;
	    rootLvlUpResources = null;
	    lvlUpUranium = null;
	    lvlUpTitanium = null;
	    lvlUpCredits = null;
	    rootLvlUpRewards = null;
	    lvlUpUnlock = null;
	    lvlUpSpeedup = null;
	    lvlUpBuilding = null;
	    rootLvlUpForges = null;
	    lvlUpForgeCard = null;
	    transformLevelUpPanelHidden = null;
	    transformLevelUpPanelShown = null;
	}

	/// <summary>
	/// Whichever manager awakens last becomes the static instance that other code and AddResources
	/// use.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Autobattle completion percentage. GoToNextStep shows it instead of the turret percentage,
	/// and sendCommandFinishPVEBattle reports it to analytics.
	/// </summary>
	public int autoBattleCompleted = 0;
	public int autoBattleTurretsDestroyed;
	
	public UINewEndScreenPilot[] pilots;
	public RectTransform pilotsGrid;
	
	

	public RectTransform fullRewardTable;
	public RectTransform normalRewardTable;
	
	public Transform normalRewardsContent;
	public GameObject piece;
	public GameObject artifact;
	public GameObject pilot;
	public GameObject resources;
	public GameObject speedup;
	public GameObject unlock;
	public GameObject building;
	public GameObject forge;
	public GameObject xpFullCard;
	
	
	public GameObject rootLvlUp;
	public GameObject lvlUpWings;
	public Text lblLvlUpLevel;
	public GameObject rootLvlUpResources;
	public FullResourcesCard lvlUpUranium;
	public FullResourcesCard lvlUpTitanium;
	public FullResourcesCard lvlUpCredits;
	
	public Transform transformLevelUpPanelHidden;
	public Transform transformLevelUpPanelCenter;
	public Transform transformLevelUpPanelShown;
	
	public GameObject rootLvlUpRewards;
	public FullUnlockCard lvlUpUnlock;
	public FullSpeedUpCard lvlUpSpeedup;
	public FullBuildingCard lvlUpBuilding;

	public GameObject rootLvlUpForges;
	public ForgeTypeSmall lvlUpForgeCard;
	
	/// <summary>
	/// Freezes the battle and sets up shared state that both end coroutines need. It records win
	/// and autobattle, builds the titan list, grants unlocks and forge packages, and hides the
	/// battle UI. StartEndSequence calls it exactly once, before either coroutine starts.
	/// </summary>
	private void PrepareEndSequence(bool win)
	{
		// Parks the pilot grid 3500 units to the right. The PvE and PvP coroutines later tween it
		// left by the same 3500 so it slides back into place.
		pilotsGrid.anchoredPosition3D += Vector3.right * 3500;
		collectButton.SetActive(false);
		rootLvlUp.gameObject.SetActive(false);
		lvlUpWings.gameObject.SetActive(false);
		// Captured before prepareTitansArray, because that method reads wasAutobattle to decide
		// whether to include the titans held by the titan buttons.
		wasAutobattle = GlobalVariables.AUTOBATTLE;
		if (MegaManagerBattle.instance.isPvP)
        {
            MegaManager.Instance.topBar.HidePVP();
        }
		GlobalVariables.Map.GO_TO_MAIN = true;
		PlayerManager.Instance.player.SaveData();
		_win = win;
		prepareTitansArray();
		// Seeds UnityEngine.Random from the shared battle seed, so later random draws in this
		// sequence start from a known state.
		UnityEngine.Random.seed = RANDOM_SEED_TS;
		if (MegaManagerBattle.instance.isPvP)
		{
			MegaManager.Instance.topBar.OverrideTrophies(PlayerManager.Instance.player.trophies);
			// Baseline for the trophy counter that LateUpdate animates; the top bar is pinned to
			// the pre-battle value until then.
			startTrophies = PlayerManager.Instance.player.trophies;
		}
		else
		{
			// Runs only for PvE. UnlockThings reads _win, which is assigned a few lines above, so
			// moving this call earlier would skip every unlock.
			UnlockThings();
		}
		GlobalVariables.GAME_FINISHED = true;
		_initiated = true;
		// Restores normal time, so the WaitForSeconds calls in the end coroutines advance even if
		// the battle was paused or sped up.
		Time.timeScale = 1f;
		if (win && !MegaManagerBattle.instance.isPvP)
		{
			GlobalVariables.LEVEL_WON = GlobalVariables.ruinLevelGenerationData.levelId;
		}
		// On a loss without a tactical pause, a hint is queued for the next battle. In PvE the
		// hint appears only from sector 3 onward; in PvP it always appears.
		if (!GlobalVariables.TACTICAL_PAUSE_USED && !win)
		{
			if (!MegaManagerBattle.instance.isPvP)
			{
				if (GlobalVariables.ruinLevelGenerationData.sector >= 3)
				{
					InfoBattlePanelManager.instance.ShowInfoTacticalPauseOnNextBattle();
				}
			}
			else
			{
				InfoBattlePanelManager.instance.ShowInfoTacticalPauseOnNextBattle();
			}
		}
		PlayModeUIControl.instance.DestroyCountDownAudio();
		// Sends the OnDestroy message to every live defense so its cleanup code runs while the
		// object stays in the scene; DontRequireReceiver ignores defenses without that method.
		foreach (BattleObject i in ObjectCreationManager.ALL_DEFENSES)
		{
			if (i != null && i.obj != null)
			{
				i.obj.SendMessage("OnDestroy", SendMessageOptions.DontRequireReceiver);
			}
		}
		if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null)
		{
			MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
		}
		MoveAndSelectComponent.SELECTED_OBJECT = null;
		SoundManager.instance.StopMusic();
		StatsControl.turnOffAllBars();
		pauseButtonFrame.SetActive(false);
		UIManager.instance.retreatButton.SetActive(false);
		UIManager.instance.chooseAttackType.SetActive(false);
		TitanSelectButtonsManager.instance.titansPanelSelected.SetActive(false);
		if (sunRaysInCamera != null)
		{
			sunRaysInCamera.SetActive(false);
		}
		UIManager.instance.canvas.SetActive(false);
		UIManager.instance.canvasInfoBattle.SetActive(false);
		TitanSelectButtonsManager.instance.hidePanelSkills();
		SkillsManager.instance.clearAllSkillsInits(false);
		if (win)
		{
			statusText.gameObject.SetActive(false);
		}
		else
		{
			statusText.transform.parent.gameObject.SetActive(true);
			statusText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_lose");
		}
		
		// GetTheRewardTypes runs here before ManageFinishedLevel, so on a first clear the level is
		// not yet in the map list. For a first clear at 100%, both the FIRST_TIME and
		// FOR_100_PERCENT amounts are added to addU and addT, which analytics later receives.
		bool[] rewardsTypes = GetTheRewardTypes();
		if(rewardsTypes[0])
		{
			addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].u;
			addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].t;
		}
		if(rewardsTypes[1])
		{
			addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].u;
			addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].t;
		}
		if(rewardsTypes[2])
		{
			addU += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].u;
			addT += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].t;
		}
		
		// Forge packages from every matching reward table are added free to the player's forge.
		// This happens only on a PvE win; on a loss GetTheRewardTypes returns all false anyway.
		if (win && !MegaManagerBattle.instance.isPvP)
		{
			ForgeBuilding fb = PlayerManager.Instance.player.forge;
            if(rewardsTypes[0])
            {
            	MapRewards mr = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId];
                foreach (KeyValuePair<int, int> pair in mr.forge_packages)
                {
                    fb.AddFree(pair.Key, pair.Value);
                }
            }
            if(rewardsTypes[1])
            {
            	MapRewards mr = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId];
                foreach (KeyValuePair<int, int> pair in mr.forge_packages)
                {
                    fb.AddFree(pair.Key, pair.Value);
                }
            }
            if(rewardsTypes[2])
            {
                foreach (KeyValuePair<int, int> pair in GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].forge_packages)
                {
                    fb.AddFree(pair.Key, pair.Value);
                }
            }
		}
	}
	
	
	public static EndSequenceManager instance;
	/// <summary>
	/// These are the start sequences to take the call off the batlle controler.
	/// </summary>
	/// <param name="win">If set to <c>true</c> win.</param>
	public void StartEndSequence (bool win, bool imidietly = false)
	{
	    PrepareEndSequence(win);
	    // With multi-touch off, LateUpdate's single-touch check sees taps as one touch.
	    Input.multiTouchEnabled = false;
		if (!MegaManagerBattle.instance.isPvP)
		{
			StartCoroutine(PvE(win, imidietly));
		}
		else
		{
			StartCoroutine(PvP(win));
		}
	}

	/// <summary>
	/// In PvE, one medal is earned only when the turret percentage reaches 100; PvP never earns
	/// medals.
	/// </summary>
	private int GetMedals()
	{
		if (MegaManagerBattle.instance.isPvP) return 0;
		
		float percentge = GetTurrentsPercentage();
		if (percentge >= 100f)
		{
			return 1;
		}
		return 0;
	}
	
	public bool wasAutobattle = false;
	
	/// <summary>
	/// Percentage of defenses destroyed. A level with no turrets counts as 100 so it still earns
	/// the full-clear medal.
	/// </summary>
	private float GetTurrentsPercentage()
	{
		float percentage = 0;
		if (GlobalVariables.Statistics.ALL_TURRETS == 0)
		{
			percentage = 100;
		}
		else
		{
			// Example: 8 turrets with 2 remaining gives 100 - (2/8)*100 = 75.
			percentage = 100 - ((float)(ObjectCreationManager.instance.GetNumberOfRemaningDefenses()) / (float)GlobalVariables.Statistics.ALL_TURRETS) * 100;
		}
		return percentage;
	}
	
	
	private bool commandSent = false;
	
	/// <summary>
	/// Titans that took part, built once by prepareTitansArray; XP, analytics, commands, skill
	/// popups and the end shader all iterate it.
	/// </summary>
	List<UnityEngine.GameObject> _titans;
	
	/// <summary>
	/// Records the level result, then reports the battle to analytics and sends the PvE or
	/// autobattle end command. Callers use commandSent so the command goes out once.
	/// </summary>
	public void sendCommandFinishPVEBattle(bool win)
	{
		if (_titans == null)
		{
			// The list may still be empty if this is reached before PrepareEndSequence, so it is
			// built here on demand.
			prepareTitansArray();
		}

		// Runs before the command so the player's map records already include this win and medal
		// when the end data is sent.
		ManageFinishedLevel();
		
		if (wasAutobattle == false)
		{
            // Tutorial battles report level -1 to analytics; the server command still carries the
            // real level id.
            int lvl = TutorialManager.instance.active ? -1 : GlobalVariables.ruinLevelGenerationData.levelId;
            AnalyticsManager.Instance.BattleEnd(lvl, win, GlobalVariables.TIME_TO_LOOSE <= 0, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage(), addT, addU);
			CommandManager.Instance.SendPVEEndCommand(GlobalVariables.ruinLevelGenerationData.levelId, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, _titans, win, _fromReqatreatButton);
		}
		else
		{
		    AnalyticsManager.Instance.AutoBattle(GlobalVariables.ruinLevelGenerationData.levelId, _titans, win, autoBattleCompleted);
            PlayerManager.Instance.player.goals.AutoBattleUsed();
			CommandManager.Instance.SendPVEAutoBattleCommand(GlobalVariables.ruinLevelGenerationData.levelId, _titans, 0, win);
		}
	}

	/// <summary>
	/// Writes the win into the player's map list for the current PvE mode. A new level is added
	/// with its medal count. A known level is upgraded only when the new medal count is higher.
	/// Losses change nothing.
	/// </summary>
	private void ManageFinishedLevel()
	{
		int medals = GetMedals();
		if (_win)
		{
			if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId))
			{
				// Marks the first clear so later reward and tutorial checks still see it after the
				// Add below.
				wasAddedNowYoubastred = true;
				SingleMapController.WAS_CONQUERED = false;
				PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
			}
			else
			{
				SingleMapController.WAS_CONQUERED = true;
				// Example: stored 0 medals and now 1 replaces the entry and sets
				// medalWasJustAddedYouBatsrad, so GetTheRewardTypes still offers the 100% reward
				// afterwards.
				if (PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE][GlobalVariables.ruinLevelGenerationData.levelId] < medals)
				{
					medalWasJustAddedYouBatsrad = true;
					// replace available medals with highter
					PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Remove(GlobalVariables.ruinLevelGenerationData.levelId);
					PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
				}
			}
			// Tutorial battles also record the level in the tutorial's own map list.
			if (TutorialManager.instance.active)
			{
				TutorialManager.availablePveMaps.Add(GlobalVariables.ruinLevelGenerationData.levelId, medals);
			}
		}
	}
	
	private bool addedXp = false;
	
	private bool doesLevelUp = false;
	private int addU = 0, addT = 0;
	
	/// <summary>
	/// Grants player XP from the same reward tables that PrepareEndSequence used, once per
	/// sequence. It returns 0 for a loss, a repeated call, PvP or a tutorial battle. Otherwise it
	/// returns the value from AddXP, which GoToNextStep treats as the number of levels gained.
	/// </summary>
	public int ManagePlayerXp()
	{
		if (!_win)
		{
			return 0;
		}
		
		if (addedXp)
		{
			return 0;
		}
		
		int xp = 0;
	
		if (MegaManagerBattle.instance.isPvP)
		{
			return 0;
		}
		
		if (TutorialManager.instance.active)
		{
			return 0;
		}
		
		bool[] rewardsTypes = GetTheRewardTypes();
		
		if(rewardsTypes[0])
		{
			xp += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
		}
		if(rewardsTypes[1])
		{
			xp += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
		}
		if(rewardsTypes[2])
		{
			xp += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
		}
		 
		addedXp = true;
		
		// BackToNormalTime is handed to AddXP as its callback, which restores time and shows the
		// loading panels.
		int lvl = PlayerManager.Instance.player.AddXP(xp, BackToNormalTime);
	    return lvl;
	}
	
	//	pause time
	public void PauseTime ()
	{
	    Time.timeScale = 0;
	}

	// Resume time
	public void BackToNormalTime ()
	{
        UILoadingPanelText.instance.panel.SetActive(true);
        UILoadingPanelControl.instance._panel.SetActive(true);
        Time.timeScale = 1;
	}

	/// <summary>
	/// Computes pilot XP for the battle and fills one pilot card per titan. In PvE the XP comes
	/// from the reward tables; it is zero for a loss or a self-defense test. The XP is shared
	/// equally among titans whose armor slider is above zero.
	/// </summary>
	private void ShowPilots()
	{
		int numberOfAlive = 0;
		foreach (GameObject t in _titans)
		{
			// A titan counts as alive when its button's armor slider is above zero; destroyed
			// titans still get a card but share no XP.
			if (t.GetComponent<StatsControl>().armorSliderFromMyButton.value > 0)
			{
				numberOfAlive += 1;
			}
		}

		if (MegaManagerBattle.instance.isPvP == false)
		{
			GlobalVariables.Statistics.XP_EARNED = 0;
			
			bool[] rewardsTypes = GetTheRewardTypes();
			
			if(rewardsTypes[0])
			{
				GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].xp;
			}
			if(rewardsTypes[1])
			{
				GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId].xp;
			}
			if(rewardsTypes[2])
			{
				GlobalVariables.Statistics.XP_EARNED += GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].xp;
			}
		}

		if (_win == false || MegaManagerBattle.instance.isSelfDefenseTest)
		{
			GlobalVariables.Statistics.XP_EARNED = 0;
		}

		// Example: 100 XP with 3 alive titans gives 33.33, rounded to 33. With none alive, the
		// float division produces infinity or NaN, and the next line replaces the result with 0.
		int xpPerTitan = Mathf.RoundToInt((float)GlobalVariables.Statistics.XP_EARNED / numberOfAlive);
		if (numberOfAlive == 0) xpPerTitan = 0;
		int counter = 0;
		foreach (GameObject t in _titans)
		{
			float armor = t.GetComponent<StatsControl>().armorSliderFromMyButton.value;
			animateXP(pilots[counter], t.GetComponent<ObjectID>().titanClass.pilot, xpPerTitan, armor, t.GetComponent<ObjectID>().titanClass);
			counter += 1;
		}

		// The grid has three pilot slots; slots past the number of titans are hidden through their
		// parent object.
		for (int i = counter; i < 3; i++)
		{
			pilots[i].transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills one pilot card. It shows the pilot photo and the four stats, applies the XP through
	/// Utils.ManagePilotXP (which also animates the card's XP widgets), then reads the stats again.
	/// A plus label appears only for stats that rose.
	/// </summary>
	void animateXP(UINewEndScreenPilot tpes, PlayerPilot pilot, int xpPerTitan, float armor, Titan t)
	{
		if (xpAdded)
		{
			return;
		}
		
		tpes.lblDamagePlus.gameObject.SetActive(false);
		tpes.lblSpeedPlus.gameObject.SetActive(false);
		tpes.lblArmorPlus.gameObject.SetActive(false);
		tpes.lblResPlus.gameObject.SetActive(false);

		string skinName = pilot.name;
		
        tpes.img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(skinName, true);

		int dmgBefore = pilot.GetDamageStat();
		int speedBefore = pilot.GetSpeedStat();
		int armorBefore = pilot.GetArmorStat();
		int resBefore = pilot.GetResistance();

		tpes.lblDamage.text = dmgBefore.ToString();
		tpes.lblSpeed.text = speedBefore.ToString();
		tpes.lblArmor.text = armorBefore.ToString();
		tpes.lblRes.text = resBefore.ToString();

		// The titan's armor value is passed along, so Utils.ManagePilotXP can treat destroyed
		// titans differently from survivors.
		Utils.ManagePilotXP(pilot, xpPerTitan, true, tpes.initialXp, tpes.addXp, null, tpes.lblLevel, null, null, null, armor);

		int dmgAfter = pilot.GetDamageStat();
		int speedAfter = pilot.GetSpeedStat();
		int armorAfter = pilot.GetArmorStat();
		int resAfter = pilot.GetResistance();

		if (dmgAfter - dmgBefore > 0)
		{
			tpes.lblDamagePlus.text = "+" + (dmgAfter - dmgBefore);
			tpes.lblDamagePlus.gameObject.SetActive(true);
		}

		if (speedAfter - speedBefore > 0)
		{
			tpes.lblSpeedPlus.text = "+" + (speedAfter - speedBefore);
			tpes.lblSpeedPlus.gameObject.SetActive(true);
		}

		if (armorAfter - armorBefore > 0)
		{
			tpes.lblArmorPlus.text = "+" + (armorAfter - armorBefore);
			tpes.lblArmorPlus.gameObject.SetActive(true);
		}

		if (resAfter - resBefore > 0)
		{
			tpes.lblResPlus.text = "+" + (resAfter - resBefore);
			tpes.lblResPlus.gameObject.SetActive(true);
		}
	}
	
	
	/// <summary>
	/// PvE presentation. It grants parts and fills the pilot cards, then on a win frames the door
	/// and walks the titans to it. Next it opens the victory canvas with badge, sound and effects,
	/// flags a first boss kill, shows the collect button and starts the delayed end command.
	/// </summary>
	private IEnumerator PvE (bool win, bool imidietly)
	{

		// The first battle tutorial hides the pilot grid both here and again after the canvas
		// opens.
		if (TutorialManager.instance.activeBattleTutorial == 1)
		{
			pilotsGrid.gameObject.SetActive(false);
		}

		string pilotCardRewared = string.Empty;
		if (win)
		{
			// Parts are granted before the pilot cards are built, so the player's inventory
			// already holds them when the reward tables are shown.
			AddParts(ptp);
		}


		ShowPilots();

		if (win && !wasAutobattle)
		{
			CameraControl.instance.target = GridControl.instance.doorObject.transform;
			if (!CameraControl.instance.checkIfCameraAroundDoors())
			{
				// Waits briefly only when the camera is not already around the door, giving it
				// time to move to its new target.
				yield return new WaitForSeconds(_speedUp == false || TutorialManager.instance.active ? 0.2f : 0f);
			}
		}
		// With imidietly set, the sequence skips the pauses and the walk to the door and opens the
		// panel at once.
		if (!imidietly)
		{
			yield return new WaitForSeconds(_speedUp == false || TutorialManager.instance.active ? 1f : 0f);
			if (win)
			{
				if (TutorialManager.instance.active)
				{
					yield return new WaitForSeconds(0.5f);
				}
				moveAllTitansToDoorEntrance();
				// Gives the titans 3 seconds to walk through the door before the panel covers the
				// scene; tutorials always wait the full time.
				yield return new WaitForSeconds(_speedUp == false || TutorialManager.instance.active ? 3f : 0f);
			}
		}

		_speedUpForTut = true;
		//end movig
		canvasVictory.SetActive(true);
		popupBack.SetActive(true);
		MegaManager.Instance.topBar.ShowResources();
		MegaManager.Instance.topBar.ShowPlayerInfo(false);

		if (TutorialManager.instance.activeBattleTutorial == 1)
		{
			pilotsGrid.gameObject.SetActive(false);
		}
		else
		{
			// Slides the pilot grid back from its 3500-unit offset; rewardPilotShowed becomes true
			// only once the tween completes.
			LeanTween.move(pilotsGrid, pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
			{
				rewardPilotShowed = true;
			};
		}

		if (!win)
		{
			textVictory.SetActive(true);
		}
		else
		{
			victoryBadge.SetActive(true);
			// Elastic pop-in of the victory badge to its scale.
			LeanTween.scale(victoryBadge.GetComponent<RectTransform>(), Vector3.one * 0.9150873f, 0.48f).setEase(LeanTweenType.easeOutElastic);
		}
		
		if (win)
		{
			SoundManager.instance.playSound(Sounds.SID_ENDPANEL_WIN, false);
		}
		else
		{
			SoundManager.instance.playSound(Sounds.SID_ENDPANEL_LOOSE, false);
		}
		
		
		if (win)
		{
			// Short delay so the victory effect starts just after the badge pop.
			yield return new WaitForSeconds(_speedUp == false && win == true ? 0.18f : 0f);
			victoryFX.SetActive(true);
		}
		
		yield return new WaitForSeconds(_speedUp == false && win == true ? 1f : 0f);
		
		timer.SetActive(false);
		_speedUp = false;
		Time.timeScale = 1;
		
		// On a boss level, a first kill (level not yet recorded, or just added) stores the boss id
		// so the map screen can highlight it.
		if (win)
		{
			if (GlobalVariables.ruinLevelGenerationData.isBoss)
			{
                // if player doenst have medael atdion it. Or hav this monster medal. Means hes killing it first time and we have to highlight the button
				if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) ||
                    wasAddedNowYoubastred)                               
				{
					SingleMapController.WAS_BOSS_KILLED = GlobalVariables.ruinLevelGenerationData.bossId;
				}
			}
		}

		// Once the collect button is visible, LateUpdate turns the next single tap into a
		// GoToNextStep call.
		collectButton.SetActive(true);
		// In the first battle tutorial the pilot label is hidden and the first step runs by itself
		// instead of waiting for a tap.
		if (TutorialManager.instance.activeBattleTutorial == 1)
		{
			lblPilots.SetActive(false);
			StartCoroutine(GoToNextStep());
		}
		// The end command goes out after a short real-time delay, whether or not the player taps.
		StartCoroutine(waitBeforeSendCommand());
	}

	/// <summary>
	/// PvP presentation and result registration. On a win it walks the titans to the door and
	/// grants stolen parts. It shows the pilot cards and victory or defeat visuals and starts the
	/// trophy count-up. It then records the result locally, reports it to the server, settles the
	/// start and end commands and adds stolen artifacts to the player.
	/// </summary>
	private IEnumerator PvP (bool win)
	{
		//move friendry titans
		if (win)
		{
			CameraControl.instance.target = GridControl.instance.doorObject.transform;
			if (!CameraControl.instance.checkIfCameraAroundDoors())
			{
				yield return new WaitForSeconds(_speedUp == false || TutorialManager.instance.active ? 0.2f : 0f);
			}
		}
		if (win)
		{
			AddParts(ptp);
		}
		if (win)
		{
			moveAllTitansToDoorEntrance();
			yield return new WaitForSeconds(_speedUp == false ? 3f : 0f);
		}
		//end movig

		ShowPilots();
		
		_speedUpForTut = true;
		canvasVictory.SetActive(true);
		popupBack.SetActive(true);
		MegaManager.Instance.topBar.ShowResources();
		MegaManager.Instance.topBar.ShowPlayerInfo(false);

		LeanTween.move(pilotsGrid, pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic);

		if (!win)
		{
			textVictory.SetActive(true);
		}
		else
		{
			victoryBadge.SetActive(true);
			LeanTween.scale(victoryBadge.GetComponent<RectTransform>(), Vector3.one * 0.9150873f, 0.48f).setEase(LeanTweenType.easeOutElastic);
		}
		
		if (win)
		{
			SoundManager.instance.playSound(Sounds.SID_ENDPANEL_WIN, false);
		}
		else
		{
			SoundManager.instance.playSound(Sounds.SID_ENDPANEL_LOOSE, false);
		}
		
		
		if (win)
		{
			yield return new WaitForSeconds(_speedUp == false ? 0.18f : 0f);
			victoryFX.SetActive(true);
		}
		
		yield return new WaitForSeconds(_speedUp == false ? 1f : 0f);
		
		timer.SetActive(false);
		_speedUp = false;
		
		Time.timeScale = 1;
		// animate trophies
		if (_win)
			{textTrofiezWon.localization_id = "tid_trofiez_won";} else
			{textTrofiezWon.localization_id = "tid_trofiez_loose";}
		textTrofiezWon.gameObject.SetActive(true);
		yield return new WaitForSeconds(_speedUp == false ? 0.33f : 0f);
		
		middleTrfyyIcon.SetActive(true);
		middleTrofhyText.gameObject.SetActive(true);
		// The middle counter starts at 0, and LateUpdate increases it once per tick until it
		// reaches the bet.
		middleTrofhyText.text = 0.ToString();
		
		rankingTrophy.SetActive(true);
		mineTrohpies.text = PlayerManager.Instance.player.trophies.ToString();

		if (!_win)
		{
			middleTrofhyText.color = Color.red;
		}
		arrowUp.SetActive(_win);
		arrowDown.SetActive(!_win);
		
		_animateTrophies = true;
		
		#region pvp battle registration
		
		// A self-defense test registers nothing; the collect button still appears.
		if (!MegaManagerBattle.instance.isSelfDefenseTest)
		{
			PVPResultData resultData = new PVPResultData();
		
			if (win && !MegaManagerBattle.instance.isSelfDefenseTest)
			{
				// Loot goes into the result only on a win. The artifact draw is also kept in
				// stolenArtifacts so ShowRewardsNormal can display it.
				resultData.titanParts = parts;
				stolenArtifacts = resultData.artifacts = GlobalVariables.PvP.ENEMY_PLAYER.GetNumberOfRandomArtifacts(GlobalVariables.PvP.ARTIFACTS);
				resultData.t = GlobalVariables.PvP.T;
				resultData.u = GlobalVariables.PvP.U;
			}
			if (!MegaManagerBattle.instance.isSelfDefenseTest)
			{
				// Each participating titan adds its pilot, class, power and medals. total_power is
				// the player's overall titan power, set again on each pass.
				foreach (var titan in _titans)
				{
					PVPTitanData ptd = new PVPTitanData();
					Titan ti = titan.GetComponent<ObjectID>().titanClass;
					ptd.pilot = ti.pilot.name;
					ptd.titanClass = ti.titanClass.ToString().ToLower();
					ptd.power = (int)ti.withPilotPower;
					ptd.medals = ti.pilot.medals;
					resultData.titanData.Add(ptd);
					resultData.total_power = PlayerManager.Instance.player.totalTitanPower;
				}
			}
			
			PlayerManager.Instance.player.AddLocalBattleResult(RANDOM_SEED_TS, ConnectionManager.userID, GlobalVariables.PvP.ENEMY_PLAYER.UID, resultData);
			// The alliance defense-check mode stores the local result but does not send the ranked
			// result to the server.
			if (GlobalVariables.PvP.PVP_MODE != PvPMode.CHECK_DEFENSES_ALLIANCE)
			{
				ConnectionManager.Instance.SendPVPResult(win, GlobalVariables.PvP.ENEMY_PLAYER.UID, _titans, GlobalVariables.PvP.RANKING, RANDOM_SEED_TS, GlobalVariables.PvP.ENEMY_PLAYER.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));
			}

			if (_win)
			{
				PlayerManager.Instance.player.goals.PVP_WIN();
				GoalsManager.instance.RefreshGoals();
			}

			// If no start command went out during the battle, it is sent now so the server has a
			// start before the end command.
			if (!GlobalVariables.PvP.StartCommandSent)
			{
				List<Titan> lTitans = new List<Titan>();
				foreach (var titanObj in _titans)
				{
					lTitans.Add(titanObj.GetComponent<ObjectID>().titanClass);
				}
				if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
				{
					CommandManager.Instance.SendAlliancePVPStartCommand(MegaManagerBattle.instance.pvpName.Split('_')[0], MegaManagerBattle.instance.pvpName.Split('_')[1],
						lTitans);
				}
				else
				{
					// The PvP name is split on underscores. A name without an underscore uses the
					// enemy user id plus the whole name; "a_b" sends "a" and "b" as its two parts.
					string[] ss = MegaManagerBattle.instance.pvpName.Split('_');
					if (ss.Length == 1)
					{
						CommandManager.Instance.SendPVPStartCommand(GlobalVariables.PvP.ENEMY_USER_ID, ss[0], lTitans);
					}
					else
					{
						CommandManager.Instance.SendPVPStartCommand(ss[0], ss[1], lTitans);
					}
				}
			}
			if (GlobalVariables.PvP.EXIT_TARGET == PvPExitTarget.ALLIANCE)
			{
				
				CommandManager.Instance.SendAlliancePVPEndCommand(MegaManagerBattle.instance.pvpName, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, _titans, win, _fromReqatreatButton);
			}
			else
			{
				Debug.Log("Send PVP End command...");
				// Groups the stolen artifacts for the end command. For each artifact, it counts
				// how many stolen artifacts share its rarity and stores that count under the
				// artifact key the first time its rarity appears. Each entry is then added to the
				// player with its count.
				ObmelorDictionary<Artifact, int> dropsCollected = new ObmelorDictionary<Artifact, int>();
				foreach (var drop in stolenArtifacts)
				{
					int quantity = 0;
					foreach (var drop02 in stolenArtifacts)
					{
						if (drop.rarity == drop02.rarity)
						{
							quantity++;
						}
					}
					if (!dropsCollected.Keys.Any(a => a.rarity == drop.rarity))
					{
						dropsCollected.Add(drop, quantity);
					}
				}
				if (dropsCollected != null)
				{
					foreach (KeyValuePair<Artifact, int> pair in dropsCollected)
					{
						PlayerManager.Instance.player.AddArtifact(pair.Key, pair.Value);
					}
				}
				// The end command carries the turret total, titans, result data, earned XP,
				// grouped artifacts and the cloned stolen parts.
				CommandManager.Instance.SendPVPEndCommand(GlobalVariables.PvP.ENEMY_USER_ID, MegaManagerBattle.instance.pvpName, GlobalVariables.Statistics.TURRETS_DESTROYED_TOTAL, _titans, resultData, win, GlobalVariables.Statistics.XP_EARNED, dropsCollected, stolenParts, _fromReqatreatButton);
                AnalyticsManager.Instance.BattleEnd_PVP(_win, GlobalVariables.TIME_TO_LOOSE <= 0, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage(), GlobalVariables.PvP.LEVEL, 
                    PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE), GlobalVariables.PvP.T, GlobalVariables.PvP.U, GlobalVariables.PvP.PIECES, GlobalVariables.PvP.ARTIFACTS, 
                    !_win ? GlobalVariables.PvP.TROFIEZ_BET.lose : GlobalVariables.PvP.TROFIEZ_BET.win);
				// Clears the stored PvP data once the battle has been reported.
				Utils.CleanStorePVP();
			}
            // Cleared so the next PvP battle starts without a start command recorded.
            GlobalVariables.PvP.StartCommandSent = false;
		}
		#endregion
		collectButton.SetActive(true);
	}
	
	// Buy diamonds button
	public void ShowShop ()
	{
	    MegaManager.Instance.topBar.ShowShop();
	}

	/// <summary>
	/// Returns three flags that pick the reward tables: [0] first clear, [1] 100% reward, [2]
	/// repeat clear. A loss and PvP return all false. Example: a known level stored at 0 medals,
	/// now won at 100%, gives false, true, true.
	/// </summary>
	public bool[] GetTheRewardTypes()
	{
		bool[] rewardsTypes = new bool[3];
		if (!_win)
		{
			return rewardsTypes;
		}
		
		if (MegaManagerBattle.instance.isPvP == false)
		{
			int medals = GetMedals();
			//ПЕРВЫЙ ПРОХОЖДЕНИЯ УРОВНЯ
			if (!PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) || wasAddedNowYoubastred)
			{
				rewardsTypes[0] = true;
				if (medals > 0)
				{
					rewardsTypes[1] = true;
				}
			}
			else
			{
				// On a repeat clear, the full-clear table is added only when the medal count
				// improves now, or was improved earlier in this sequence.
				if (PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE][GlobalVariables.ruinLevelGenerationData.levelId] < medals ||  medalWasJustAddedYouBatsrad)
				{
					rewardsTypes[1] = true;
				}
				rewardsTypes[2] = true;
			}
		}
		return rewardsTypes;
	}

	private bool medalWasJustAddedYouBatsrad = false;
	
	private bool noMoreSpeedUpTime = false;
	
	/// <summary>
	/// Reports destroyed turrets by type to the player's goals once per sequence and refreshes the
	/// goals display. Self-defense tests are skipped.
	/// </summary>
	private void ApplyTurretsDestroyed()
	{
		if (MegaManagerBattle.instance.isSelfDefenseTest)
		{
			return;
		}
		if (_turretsAdded)
		{
			return;
		}
		_turretsAdded = true;
	    PlayerManager.Instance.player.goals.TurretsDestroyed(GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE);
	    foreach (KeyValuePair<string, int> kvp in GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE)
	    {
	        GoalsManager.instance.RefreshGoals();
	    }
	}

	/// <summary>
	/// On a win, or when force is set, opens the buildings listed for the level type, allows the
	/// listed titan classes and enables fusing when the level data asks for it. It flags main-menu
	/// popups for a newly opened defense or the support class. It always returns an empty string.
	/// </summary>
	public string UnlockThings(bool force = false)
	{
		_uncloked = true;
		if (_win || force)
		{
			List<string> unlockBuildings =
				GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].levelsUnlock;

			foreach (string bType in unlockBuildings)
			{
				PlayerManager.Instance.player.OpenBuilding(bType);
				PlayerBuilding pb = PlayerManager.Instance.player.GetBuildingByBuildingType(bType);
				// A defense building at level 1 right after opening is treated as newly unlocked
				// and queues its popup.
				if (pb.buildingType == BuildingType.DEFENSE && pb.currentLevel == 1)
				{
					MainMenuStaticVariables.SHOW_DEFENSE_UNLOCKED_POPUP = true;
				}
			}
			
			List<string> unlockClasses = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].classUnlock;

			foreach (string cType in unlockClasses)
			{
				// A class is added only when missing, so a replayed level neither duplicates it
				// nor repeats the popup.
				if (!PlayerManager.Instance.player.allowedClasses.Contains(Utils.GetClassByString(cType)))
				{
					PlayerManager.Instance.player.allowedClasses.Add(Utils.GetClassByString(cType));
					if (cType == "support")
					{
						MainMenuStaticVariables.SHOW_SUPPORT_UNLOCKED_POPUP = true;
					}
				}
			}


			bool fuse = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE]
				.fuserUnlock;
			if (fuse)
			{
				PlayerManager.Instance.player.canFuse = true;
			}
		}

		return string.Empty;
	}

	private bool _collected = false;
	private bool blockCollectPresed = false;

	private int _startU;
	private int _startT;

	/// <summary>
	/// Handles the collect button. If CheckUnlocked shows an unlock popup, it updates skills,
	/// applies turret goals and queues the PvE command, and leaves _collected false. Otherwise it
	/// snapshots titanium and uranium and starts AfterRewards once.
	/// </summary>
	public void CollectPressed()
	{
		if (_collected)
		{
			return;
		}
		if (this.CheckUnlocked())
		{
			Time.timeScale = 1f;
			this._speedUp = false;
			// Blocks LateUpdate from turning further taps into steps while the unlock popup is up.
			this.blockCollectPresed = true;
			if (!TutorialManager.instance.active && this._win)
			{
				this.UpdateSkills();
			}
			this.ApplyTurretsDestroyed();
			if (!MegaManagerBattle.instance.isPvP)
			{
				base.StartCoroutine(this.waitBeforeSendCommand(0.1f));
			}
		}
		else
		{
			_collected = true;
			_startT = PlayerManager.Instance.player.GetTitanium();
			_startU = PlayerManager.Instance.player.GetUranium();
			this._speedUp = false;
			Time.timeScale = 1f;
			StartCoroutine(AfterRewards());
		}
	}

	/// <summary>
	/// Slides the middle bar out 3000 units to the left and centres the bottom bar: 0.75 seconds on
	/// a win, almost instantly on a loss. It then turns the titans toward the camera and moves on
	/// to the final work.
	/// </summary>
	private IEnumerator AfterRewards()
	{
		_speedUp = false;
		Time.timeScale = 1f;
		LeanTween.move(middleBar.gameObject.GetComponent<RectTransform>(), middleBar.gameObject.GetComponent<RectTransform>().anchoredPosition + Vector2.left * 3000f,  _win ? 0.75f : 0.01f).setEase(LeanTweenType.easeInExpo);
		LeanTween.move(this.imageBottomBar, new Vector2(0, imageBottomBar.anchoredPosition.y), _win ? 0.75f : 0.01f).setEase(LeanTweenType.easeInExpo);
		// 0.8 seconds outlasts the 0.75-second tweens, so the bars have finished moving before the
		// panel changes.
		yield return new WaitForSeconds(0.8f);
		foreach (var titan in _titans)
		{
		    titan.transform.LookAt(CameraControl.instance.transform);
		    // LookAt can tilt the titan; resetting the z angle keeps it upright while it faces the
		    // camera.
		    titan.transform.localRotation = Quaternion.Euler(titan.transform.localRotation.eulerAngles.x, titan.transform.localRotation.eulerAngles.y, 0);
		}
		rewardsPanel.SetActive(false);
		if (_win)
		{
			CallAfterVictoryAnim();
		}
		else
		{
			LastThings();
		}
	}

	/// <summary>
	/// Guarded by _called, so repeated victory-animation callbacks reach LastThings only once.
	/// </summary>
	public void CallAfterVictoryAnim()
	{
		if (_called)
		{
			return;
		}
		_called = true;
		LastThings();
	}

	private bool _called = false;

	/// <summary>
	/// finish sets _finished, so the final work runs once however many paths reach here.
	/// </summary>
	private void LastThings()
	{
		if (!_finished)
		{
			finish();
		}
	}

	/// <summary>
	/// For every titan whose pilot has a skill ready to level up, it hides the titan model and pops
	/// the matching new-skill card with its icon, name and description. The card index follows the
	/// titan's position in _titans.
	/// </summary>
	private void UpdateSkills()
	{
		int counter = 0;
		foreach (GameObject titan in _titans)
		{
			string skillId = titan.GetComponent<ObjectID>().titanClass.pilot.CheckSkillsToLevelUp();
			// An empty string from the pilot means no skill is ready, and the counter still
			// advances to keep cards aligned with titans.
			if (skillId != string.Empty)
			{
				titan.SetActive(false);
				newSkills[counter].gameObject.SetActive(true);
				newSkills[counter].Init( SharedImagesManagerEx.Instance.GetSkillIcon(skillId),  LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name",skillId)),
					LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc",skillId)));
				// ignoretimescale keeps the pop animation running even if time is paused.
				iTween.ScaleFrom(newSkills[counter].gameObject, iTween.Hash("scale", Vector3.zero,"time",0.7f, "easetype", iTween.EaseType.easeOutElastic,"ignoretimescale", true));
			}
			counter++;
		}
	}
	public bool _win = false;

	/// <summary>
	/// PvE only. It sends the end command when none has been sent, then marks it sent.
	/// </summary>
	public void CheckAndSendPvEAndPvPEndCommand()
	{
		if (MegaManagerBattle.instance.isPvP)
		{
			return;
		}
		if (!commandSent)
		{
			sendCommandFinishPVEBattle(_win);
		}
		commandSent = true;
	}

	/// <summary>
	/// On a PvE win, shows at most one unlock popup for the level type and returns true when it
	/// did. It checks in order: a class unlock, then a building still at level 0 (opened here),
	/// then the fuser. A mini-tutorial number, when non-zero, swaps the popup's texts for that
	/// tutorial's texts.
	/// </summary>
	private bool CheckUnlocked()
	{
		if (MegaManagerBattle.instance.isPvP || !this._win)
		{
			return false;
		}
		List<string> cUnlock = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].classUnlock;
		int mintutNum = TutorialManager.instance.TestIfRunMinitutorial(MegaManagerBattle.LEVEL_TYPE, this.wasAddedNowYoubastred);
		if (cUnlock.Count > 0)
		{
			TutorialManager.instance.pilotPopupNewsControl.gameObject.SetActive(true);
			// The popup pilot depends on the mini-tutorial number (0 to 2 use one pilot, others
			// another); a healer unlock always uses its own pilot.
			string testpilot = (mintutNum == 0 || mintutNum == 1 || mintutNum == 2) ? "richy" : "sergio";
			if (cUnlock[0] == "healer")
			{
				testpilot = "jean";
			}
			if (mintutNum != 0)
			{
				TutorialManager.instance.pilotPopupNewsControl.Init(testpilot, "tid_minitut_title" + mintutNum, "tid_minitut_desc" + mintutNum, true, null);
			}
			else
			{
				TutorialManager.instance.pilotPopupNewsControl.Init(testpilot, "tid_class_unlocked_title_" + cUnlock[0], "tid_class_unlocked_desc_" + cUnlock[0], true, null);
			}
			return true;
		}
		if (!GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].fuserUnlock)
		{
			List<string> buildingsUnlock = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].levelsUnlock;
			// Only a building still at level 0 counts as newly unlocked; it is opened here before
			// the popup.
			if (buildingsUnlock.Count > 0 && PlayerManager.Instance.player.GetBuildingByBuildingType(buildingsUnlock[0]).currentLevel == 0)
			{
				PlayerManager.Instance.player.OpenBuilding(buildingsUnlock[0]);
				TutorialManager.instance.pilotPopupNewsControl.gameObject.SetActive(true);
				string testpilot = (mintutNum == 0 || mintutNum == 1 || mintutNum == 2) ? "richy" : "sergio";
				if (mintutNum != 0)
				{
					TutorialManager.instance.pilotPopupNewsControl.Init(testpilot, "tid_minitut_title" + mintutNum, "tid_minitut_desc" + mintutNum, true, null);
				}
				else
				{
					TutorialManager.instance.pilotPopupNewsControl.Init(testpilot, "tid_building_unlocked_title_" + buildingsUnlock[0], "tid_building_unlocked_desc_" + buildingsUnlock[0], true, null);
				}
				return true;
			}
			
		}
		else
		{
			// A fuser unlock enables fusing and saves at once before showing its popup.
			PlayerManager.Instance.player.canFuse = true;
			PlayerManager.Instance.player.SaveData();
			TutorialManager.instance.pilotPopupNewsControl.gameObject.SetActive(true);
			string testpilot = (mintutNum == 0 || mintutNum == 1 || mintutNum == 2) ? "richy" : "sergio";
			TutorialManager.instance.pilotPopupNewsControl.Init(testpilot, "tid_building_unlocked_title_fuser", "tid_building_unlocked_desc_fuser", true, null);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Final work shared by several paths: restores time, shows skill level-ups on a non-tutorial
	/// win, applies turret goals and queues the PvE end command.
	/// </summary>
	private void finish()
	{
		_finished = true;

		Time.timeScale = 1f;
		_speedUp = false;

		if (!TutorialManager.instance.active && _win)
		{
			UpdateSkills();
		}

		ApplyTurretsDestroyed();
		
		
		if (!MegaManagerBattle.instance.isPvP)
		{
			StartCoroutine(waitBeforeSendCommand(0.1f));
		}
	}

	/// <summary>
	/// Scales the current armor of every titan by the multiplier and plays the death animation for
	/// any that reach zero. This is skipped when prepareTitansArray reports that auto-repair filled
	/// armor. Example: 400 armor with 0.5 becomes 200.
	/// </summary>
	public void AssignArmor(float multiplier)
	{
		bool validTitan = prepareTitansArray();

		if (validTitan == false)
		{
			foreach (GameObject t in _titans)
			{
				StatsControl sc = t.GetComponent<StatsControl>();
				sc.SetArmor(sc.getCurrentArmor() * multiplier);
				if (sc.getCurrentArmor() <= 0)
				{
					t.GetComponent<TitansAnimationBase>().PlayDie();
				}
			}
		}
	}

	public GameObject glowLevelUp;
	public Transform centralWingTransform, afterWingTrasform;
	public GameObject lblCongrats;
	/// <summary>
	/// t1 is the grow time of the level-up glow and wings and sets the fade speed 1/t1; t2 is the
	/// delay before the second fades start.
	/// </summary>
	private float t1 = 0.5f, t2 = 1;
	public CanvasGroupFader bgLevelUp;
	
	/// <summary>
	/// Number of levels gained, kept so the level-up screens can look up the table for the level
	/// before the gain.
	/// </summary>
	private int much;

	public GameObject lblPilots;

	/// <summary>
	/// Grants titan parts once per sequence and keeps them in parts. A boss win grants the given
	/// part plus every listed piece reward. A normal PvE win grants its defined piece, plus extras,
	/// only if the level is not yet in the normal map list. A PvP win takes random pieces from the
	/// enemy. Tutorial battles grant nothing but still leave parts as an empty list.
	/// </summary>
	private void AddParts(PlayerTitanPart ptp)
	{
		if (parts != null)
		{
			return;
		}
		parts = new List<PlayerTitanPart>();
		if (!TutorialManager.instance.active)
		{
			if (!MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.isBoss && ptp != null)
			{
				PlayerTitanPart part = ptp;
				bool emptyAdd = false;
				PlayerManager.Instance.player.AddTitanPart(part, ref emptyAdd);
				parts.Add(part);
				if (GlobalVariables.ruinLevelGenerationData.piecesRewards != null)
				{
					foreach (JSONNode json in GlobalVariables.ruinLevelGenerationData.piecesRewards)
					{
						PlayerTitanPart ptp2 = RandomPartCreator.GetDefinedTitanPartBoss(json.AsObject);
						emptyAdd = false;
						PlayerManager.Instance.player.AddTitanPart(ptp2, ref emptyAdd);
						parts.Add(ptp2);
					}
				}
			}
			else if (!MegaManagerBattle.instance.isPvP)
			{
				if (GlobalVariables.ruinLevelGenerationData.pieceReward != null &&
				    !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId))
				{
					PlayerTitanPart part = RandomPartCreator.GetDefinedTitanPartBoss(GlobalVariables.ruinLevelGenerationData.pieceReward);
					bool emptyAdd = false;
					PlayerManager.Instance.player.AddTitanPart(part, ref emptyAdd);
					parts.Add(part);
					if (GlobalVariables.ruinLevelGenerationData.piecesRewards != null)
					{
						foreach (JSONNode json in GlobalVariables.ruinLevelGenerationData.piecesRewards)
						{
							PlayerTitanPart ptp2 = RandomPartCreator.GetDefinedTitanPartBoss(json.AsObject);
							emptyAdd = false;
							PlayerManager.Instance.player.AddTitanPart(ptp2, ref emptyAdd);
							parts.Add(ptp2);
						}
					}
				}
			}
			else if (!MegaManagerBattle.instance.isSelfDefenseTest)
			{
				// Each stolen piece is cloned before it is added. The player owns the clones,
				// which stolenParts keeps for display and the end command, while parts keeps the
				// enemy's pieces for the result data.
				parts = GlobalVariables.PvP.ENEMY_PLAYER.GetNumberOfRandomPieces(GlobalVariables.PvP.PIECES);
                stolenParts = new List<PlayerTitanPart>();
                foreach (var part in parts)
                {
                    var clone = part.Clone(true);
                    bool equalSlotFound = false;
                    PlayerManager.Instance.player.AddTitanPart(clone, ref equalSlotFound);
                    stolenParts.Add(clone);
                }
			}
		}
		else
		{
			Debug.Log("tut");
		}
	}
	
	/// <summary>
	/// Waits in real time, so a zero time scale does not hold it. It then sends the PvE end command
	/// if none went out. On the first call after a win, it also asks the tutorial manager for a
	/// mini-tutorial and moves the titans 150 units below the scene for mini-tutorial ids other
	/// than 0 and 1.
	/// </summary>
	public System.Collections.IEnumerator waitBeforeSendCommand(float delay = 0.1f)
	{
		yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
		if (!commandSent)
		{
			// Send end battle command
			sendCommandFinishPVEBattle(_win);
		}
		int minitutId = 0;
		if (_win)
		{
			// sendCommandFinishPVEBattle does not set commandSent, so these checks still see the
			// pre-send state and run only on the first pass through this coroutine.
			if (!commandSent && !TutorialManager.instance.active)
			{
				minitutId = TutorialManager.instance.TestIfRunMinitutorial(MegaManagerBattle.LEVEL_TYPE, wasAddedNowYoubastred);
			}
			if (!commandSent && minitutId != 0 && minitutId != 1)
			{
				foreach (var tit in _titans)
				{
					tit.transform.position = Vector3.down * 150;
				}
			}
		}
		commandSent = true;
	}

	public void FinishedLevelUp(UnityEngine.Object o)
	{
		
	}

	/// <summary>
	/// Applies pilot XP without any card widgets and with full armor.
	/// </summary>
	private void ManagePilotsXP(PlayerPilot pilot, int xpPerTitan)
	{
		Utils.ManagePilotXP(pilot, xpPerTitan, false, null, null, null, null, null, null, null, 1f);
	}

	/// <summary>
	/// Switches the titan's renderers to the end-screen shader in white. Transparent unlit meshes,
	/// the tank shield and the range plane keep their look.
	/// </summary>
	private void setTheTitanShaderEndScreen(Transform t) 
	{
		MeshRenderer[] meshRenderers = t.GetComponentsInChildren<MeshRenderer>();
		foreach (var meshRenderer in meshRenderers) 
		{
			if (meshRenderer.material.shader.name == "Unlit/Transparent")
			{
				continue;
			}

			if (meshRenderer.gameObject.name == "Tank_Skill_Shield(Clone)")
			{
				continue;
			}

			if (meshRenderer.gameObject.name == "RangePlane(Clone)")
			{
				continue;
			}

			for (int i = 0; i < meshRenderer.materials.Length; i++)
			{
				// Reading Renderer.materials gives this renderer its own material copies, so the
				// swap does not affect other objects that share the material.
				meshRenderer.materials[i].shader = EffectsManager.instance.titansShaderEndScreen;
				meshRenderer.materials[i].color = Color.white;
			}
		}
	}
	
	/// <summary>
	/// Builds _titans once. In an autobattle it first takes the titans held by the titan buttons.
	/// It then adds grid titans and destroyed titans whose buttons were deployed. On an unconquered
	/// PvE level listed for tutorial auto-repair, it restores full armor and updates the button
	/// slider. It returns true when any armor was restored; destroyParticles also removes every
	/// particle system under the titans.
	/// </summary>
	private bool prepareTitansArray (bool destroyParticles = false)
	{
		bool checkMaxArmor = false;
		// A PvP battle never counts as unconquered; in PvE, a level missing from the normal map
		// list or just added still counts.
		bool notConquered = !MegaManagerBattle.instance.isPvP && (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(GlobalVariables.ruinLevelGenerationData.levelId) || wasAddedNowYoubastred);
		if (_titans == null)
		{
			_titans = new List<GameObject>();
			if (wasAutobattle)
			{
				foreach (var titanButton in UITitanButton.ALL_TITAN_BUTTONS)
				{
					if (titanButton.myTitan != null)
					{
						_titans.Add(titanButton.myTitan);
					}
				}
			}
			foreach (BattleObject b in ObjectCreationManager.ALL_TITANS_ON_GRID)
			{
				if (b.titansPilotComponent.myTitanButton != null)
				{
					if (b.titansPilotComponent.myTitanButton.titanDeployed)
					{
						_titans.Add(b.obj);
						// Auto-repair on these tutorial levels makes the titans look intact on the
						// end screen and fills their button armor to match.
						JSONArray repairtut = GameDataManager.Instance.tutorialConsts["battle_tutorials_autorepair"].AsArray;
						if (!MegaManagerBattle.instance.isPvP)
						{
							if (notConquered && repairtut.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString()))
							{
								checkMaxArmor = true;
								b.titansPilotComponent.GetComponent<StatsControl>().SetMaxArmor();
								b.titansPilotComponent.myTitanButton.myTitanStatsControl.armor = b.titansPilotComponent.GetComponent<StatsControl>().getCurrentArmor();
								b.titansPilotComponent.myTitanButton.myTitanStatsControl.armorSlider.normalizedValue = 1;
							}
							
						}
					}
				}
			}
			foreach (GameObject bO in ObjectCreationManager.ALL_DESTROYED_TITANS)
			{
				TitansPilotComponent tpc = bO.GetComponent<TitansPilotComponent>();
				if (tpc.myTitanButton != null)
				{
					if (tpc.myTitanButton.titanDeployed)
					{
						_titans.Add(bO);
						//auto repair
						JSONArray repairtut = GameDataManager.Instance.tutorialConsts["battle_tutorials_autorepair"].AsArray;
						Debug.Log(repairtut);
						Debug.Log(TutorialManager.instance.activeBattleTutorial);
						if (!MegaManagerBattle.instance.isPvP)
						{
							if (notConquered && repairtut.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString()))
							{
								checkMaxArmor = true;
								tpc.GetComponent<StatsControl>().SetMaxArmor();
								tpc.myTitanButton.myTitanStatsControl.armor = tpc.GetComponent<StatsControl>().getCurrentArmor();
								tpc.myTitanButton.myTitanStatsControl.armorSlider.normalizedValue = 1;
							}
						}
					}
				}
			}

			// The end-screen shader is applied only when the list is first built.
			foreach (GameObject t in _titans)
			{
				setTheTitanShaderEndScreen(t.transform);
			}
		}

		if (destroyParticles)
		{
			foreach (GameObject t in _titans)
			{
				var bs = t.transform.GetComponentsInChildren<ParticleSystem>();

				foreach (var b in bs)
				{
					// Emission is stopped before each particle object is destroyed, so no new
					// particles spawn in the meantime.
					b.enableEmission = false;
					Destroy(b.gameObject);
				}
			}
		}
		return checkMaxArmor;
	}

	/// <summary>
	/// Moves every live defense, except those with id 7, to a point 1000 units out on every axis so
	/// it leaves the view without being destroyed.
	/// </summary>
	private void RemoveDefenses ()
	{
		foreach (BattleObject bO in ObjectCreationManager.ALL_DEFENSES)
		{
			if (bO != null)
			{
				if (bO.obj != null && bO.objectId.myID != 7)
				{
					bO.transform.position = Vector3.one * 1000;
				}
			}
		}
	}

    /// <summary>
    /// Shows the 100% reward table: slides it in from 3500 units to the right, grants its titanium
    /// and uranium, and creates one card each for XP, titanium, uranium and every forge package.
    /// Each card flies a trail to its top-bar label when its own animation ends. The collect button
    /// returns after one second.
    /// </summary>
    private IEnumerator ShowRewards100Percent()
    {
        fullRewardTable.gameObject.SetActive(true); 
        fullRewardTable.anchoredPosition3D += Vector3.right * 3500;
        LeanTween.move(fullRewardTable, fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic);
        
        MapRewards mr = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId];
        int toAddXp = mr.player_xp;
        mr = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId];
        int t = mr.t;
        mr = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId];
        int u = mr.u;
        List<KeyValuePair<int, int>> packages = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][GlobalVariables.ruinLevelGenerationData.levelId]
                .forge_packages;
        
        // Grants the table's resources immediately; the cards only show what was already added.
        AddResources(t, u);
        SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
        TopBarController topBar = MegaManager.Instance.topBar;
        
        if (toAddXp > 0)
        {
            // Each card is a copy of the template's parent, placed beside the template with the
            // same scale, rotation and position, so the layout of the parent orders the copies.
            GameObject card = ObjectsInstantiator.LoadObject(xpFullCard.transform.parent.gameObject);
            card.transform.SetParent(xpFullCard.transform.parent.parent);
            card.transform.localScale = xpFullCard.transform.parent.localScale;
            card.transform.localRotation = xpFullCard.transform.parent.localRotation;
            card.transform.localPosition = xpFullCard.transform.parent.localPosition;
            card.SetActive(true);
            
            // When the card's own animation finishes, an XP trail flies to the top bar's XP bar,
            // which then animates.
            card.transform.Find("FullXpCard").GetComponent<FullXpCard>().Init(toAddXp, true, 0.5f, 0.5f,
                delegate()
                {
                    CreateResourceTrailFx(fxMngr.xpTrailFx, card.transform, topBar.newXPBar.transform, () => { topBar.AnimateXP(toAddXp); });
                });
        }
        if (t > 0)
        {
            GameObject resCard = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
            resCard.transform.SetParent(resources.transform.parent.parent);
            resCard.transform.localScale = resources.transform.parent.localScale;
            resCard.transform.localRotation = resources.transform.parent.localRotation;
            resCard.transform.localPosition = resources.transform.parent.localPosition;
            resCard.SetActive(true);

            resCard.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(t, 0, 0, true, 0.5f, 0.5f,
                delegate()
                {
                    CreateResourceTrailFx(fxMngr.titaniumTrailFx, resCard.transform, topBar.lblTitanium.transform, () => {
                        Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
                        topBar.UpdateTopBar();
                    });
                });
        }
        if (u > 0)
        {
            GameObject resCard = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
            resCard.transform.SetParent(resources.transform.parent.parent);
            resCard.transform.localScale = resources.transform.parent.localScale;
            resCard.transform.localRotation = resources.transform.parent.localRotation;
            resCard.transform.localPosition = resources.transform.parent.localPosition;
            resCard.SetActive(true);

            resCard.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, u, 0, true, 0.5f, 0.5f,
                delegate()
                {
                    CreateResourceTrailFx(fxMngr.uraniumTrailFx, resCard.transform, topBar.lblUranium.transform, () => {
                        Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
                        topBar.UpdateTopBar();
                    });
                });
        }
        
        foreach (KeyValuePair<int, int> kvp in packages)
        {
            GameObject o = ObjectsInstantiator.LoadObject(forge.transform.parent.gameObject);
            o.transform.SetParent(forge.transform.parent.parent);
            o.transform.localScale = forge.transform.parent.localScale;
            o.transform.localRotation = forge.transform.parent.localRotation;
            o.transform.localPosition = forge.transform.parent.localPosition;
            o.SetActive(true);

            o.transform.Find("ForgeCard").GetComponent<ForgeTypeSmall>().Init(kvp.Key, kvp.Value, true);
        }
        // The collect button returns one second after the table starts sliding in.
        yield return new WaitForSeconds(1f);
        collectButton.SetActive(true);
    }

	/// <summary>
	/// Starts the level-up screen for aMuch gained levels. It hides the victory visuals, slides any
	/// shown reward tables out to the left, fades in the background and starts the wings animation
	/// chain.
	/// </summary>
	public IEnumerator ShowLevelUpRewards(int aMuch)
	{
		much = aMuch;
		lblCongrats.gameObject.SetActive(false);
		lblLvlUpLevel.text = PlayerManager.Instance.player.Level.ToString();

		victoryBadge.SetActive(false);
		textVictory.gameObject.SetActive(false);

		rootLvlUpRewards.SetActive(false);
		rootLvlUpForges.SetActive(false);
		textTurretsDestroyed.gameObject.SetActive(false);
		textTurretsDestoryedNumber.gameObject.SetActive(false);
		
		if(rewardShowed)
        {
            LeanTween.move(normalRewardTable, normalRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
            {
                normalRewardTable.gameObject.SetActive(false);
            };
            if(fullRewardTable.gameObject.activeSelf)
            {
                LeanTween.move(fullRewardTable, fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
                {
                    fullRewardTable.gameObject.SetActive(false);
                };
            }
        }
		
        rootLvlUp.gameObject.SetActive(false);
        bgLevelUp.gameObject.SetActive(true);
        // Fades the background toward 0.6 at speed 1/t1, i.e. 2 per second with t1 at 0.5.
        StartCoroutine(bgLevelUp.StartFade(0.6f, 0f, 1f / t1, 0f, null));
        LevelUpStart();
        yield return null;
    }

    /// <summary>
    /// First step of a callback chain: glow and wings grow from 0.25 to 1.5 scale over t1 at the
    /// central position, then LevelUpShown, Stamp, Stamped and ShowResources follow through tween
    /// and fade completions.
    /// </summary>
    public void LevelUpStart()
    {
        glowLevelUp.transform.localScale = Vector3.one * 0.25f;
        glowLevelUp.transform.position = centralWingTransform.position;
        glowLevelUp.gameObject.SetActive(true);
        LeanTween.scale(glowLevelUp, Vector3.one * 1.5f, t1).setEase(LeanTweenType.easeInExpo);

        lvlUpWings.transform.localScale = Vector3.one * 0.25f;
        lvlUpWings.transform.position = centralWingTransform.position;
        lvlUpWings.gameObject.SetActive(true);
        LeanTween.scale(lvlUpWings, Vector3.one * 1.5f, t1).setEase(LeanTweenType.easeInExpo).setOnComplete(LevelUpShown);
    }
    
    /// <summary>
    /// After the delay t2, the background fades out and the glow fades in; the glow fade calls
    /// Stamp when it completes.
    /// </summary>
    public void LevelUpShown()
    {
        StartCoroutine(bgLevelUp.StartFade(0, 0.6f, 1f / t1, t2));
        StartCoroutine(glowLevelUp.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1f / t1, t2, new Action(Stamp)));
    }

    /// <summary>
    /// Shrinks the wings to 0.75 and moves them to their final position over 0.25 seconds, then
    /// calls Stamped.
    /// </summary>
    public void Stamp()
    {
        LeanTween.scale(lvlUpWings, Vector3.one * 0.75f, 0.25f).setEase(LeanTweenType.easeInExpo).setOnComplete(Stamped);
        LeanTween.move(lvlUpWings, afterWingTrasform.position, 0.25f).setEase(LeanTweenType.easeInExpo);
    }
    
    public void Stamped()
    {
        ShowResources();
        lblCongrats.gameObject.SetActive(true);
    }

    /// <summary>
    /// Grants the new level's resource rewards and shows the matching cards. The panel slides in
    /// from the hidden to the centre anchor and then shows the collect button. With no resources,
    /// it goes straight on to the other level-up rewards.
    /// </summary>
    private void ShowResources()
    {
        Debug.Log("ShowResources");
        
        rootLvlUp.gameObject.SetActive(true);
        PlayerLevel pl = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level];
        // The level before the gain is the current level minus much; a gain of 2 at level 7 reads
        // level 5.
        PlayerLevel plPrevious = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level - much];

		int tVal = 0;
		int uVal = 0;
		int cVal = 0;

        SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
        TopBarController topBar = MegaManager.Instance.topBar;

        bool hasSomething = false;
		foreach (var resPair in pl.resources)
		{
			// Keys "t", "u" and "c" are each granted through AddResources with the level-up source
			// tags, and each fills its own card; other keys grant nothing but still count toward
			// hasSomething.
			if (resPair.Key == "t")
			{
				tVal = resPair.Value.AsInt;
				PlayerManager.Instance.player.AddResources(tVal, 0, 0, false, "level_up_reward", "levelup", false);
				lvlUpTitanium.Init(tVal, uVal, cVal, true, 0.5f, 0.5f,
				    delegate()
				    {
				        CreateResourceTrailFx(fxMngr.titaniumTrailFx, lvlUpTitanium.transform, topBar.lblTitanium.transform, () => {
    				        Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
                            topBar.UpdateTopBar();
				        });
				    });
			}
			else if (resPair.Key == "u")
			{
				uVal = resPair.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, uVal, 0, false, "level_up_reward", "levelup", false);
				lvlUpUranium.Init(tVal, uVal, cVal, true, 0.5f, 0.5f,
				    delegate()
				    {
				        CreateResourceTrailFx(fxMngr.uraniumTrailFx, lvlUpUranium.transform, topBar.lblUranium.transform, () => {
    				        Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
                            topBar.UpdateTopBar();
				        });
				    });
			}
			else if (resPair.Key == "c")
			{
				cVal = resPair.Value.AsInt;
				PlayerManager.Instance.player.AddResources(0, 0, cVal, false, "level_up_reward", "levelup", false);
				lvlUpCredits.Init(tVal, uVal, cVal, true, 0.5f, 0.5f,
				    delegate()
				    {
				        CreateResourceTrailFx(fxMngr.titaniumTrailFx, lvlUpCredits.transform, topBar.lblTitanium.transform, () => {
    				        Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
                            topBar.UpdateTopBar();
				        });
				    });
			}
			hasSomething = true;
		}
		// Only cards with a positive amount stay visible.
		lvlUpUranium.gameObject.SetActive(uVal > 0);
		lvlUpTitanium.gameObject.SetActive(tVal > 0);
	    lvlUpCredits.gameObject.SetActive(cVal > 0);
		rootLvlUpResources.SetActive(hasSomething);

		// GoToNextStep reads this flag to know the next tap should show the remaining level-up
		// rewards.
		lvlUpResourcesShown = true;

		if (hasSomething)
		{
		    rootLvlUpResources.transform.position = transformLevelUpPanelHidden.position;
		    LeanTween.move(rootLvlUpResources, transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
		}
		else
		{
		    StartCoroutine(ShowRewards(false));
		}
	}

    /// <summary>
    /// Completion callback for every level-up panel slide: it lets the player tap on to the next
    /// step.
    /// </summary>
    private void LevelUpResourcesMoved()
    {
        collectButton.SetActive(true);
    }

    /// <summary>
    /// Spawns a trail effect at the start transform and tweens it to the canvas position of the
    /// target. When it arrives, it destroys the trail and runs the callback, which usually
    /// refreshes the top bar.
    /// </summary>
    private void CreateResourceTrailFx(GameObject trailPrefab, Transform initialPosTr, Transform finalPosTr, Action callback = null)
    {
        GameObject trail = CreateFx(trailPrefab, initialPosTr);
        LeanTween.moveLocal(trail, GetPosInCanvas(finalPosTr.position), ResourcesAnimTime).setEase(LeanTweenType.easeInOutExpo).setOnComplete(() => {
            Destroy(trail);
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Instantiates an effect under the victory canvas at the canvas position matching the given
    /// transform, with rotation cleared and unit scale.
    /// </summary>
    private GameObject CreateFx(GameObject prefab, Transform posTr)
    {
        GameObject fx = ObjectsInstantiator.LoadObject(prefab);
        Transform tr = fx.transform;
        tr.SetParent(canvasVictory.transform, false);

        tr.localPosition = GetPosInCanvas(posTr.position);
        tr.localEulerAngles = Vector3.zero;
        tr.localScale = Vector3.one;
        return fx;
    }

    /// <summary>
    /// Converts a world position to a local position on the victory panel. The viewport 0..1 range
    /// is mapped to -1..1 and then scaled by half the panel size. The camera and panel size are
    /// cached on first use. Example: viewport x 0.75 on a 1000-wide panel gives (0.5)*500 = 250.
    /// </summary>
    private Vector3 GetPosInCanvas(Vector3 posInWorld)
    {
        if (_cam == null)
        {
            _cam = Camera.main;
            Rect r = (this.victoryScreenPanel.transform as RectTransform).rect;
            _halfPanelSize = new Vector2(r.width, r.height) * 0.5f;
        }
        Vector3 viewportPos = _cam.WorldToViewportPoint(posInWorld);
        viewportPos = new Vector3(Mathf.Lerp(-1f, 1f, viewportPos.x), Mathf.Lerp(-1f, 1f, viewportPos.y), 0f);
        Vector2 posInPanel = new Vector2(viewportPos.x * _halfPanelSize.x, viewportPos.y * _halfPanelSize.y);
        return new Vector3(posInPanel.x, posInPanel.y);
    }

    private Vector2 _halfPanelSize;

    public void HideLevelUpResources()
    {
        rootLvlUpResources.gameObject.SetActive(false);
    }

    
    
    private Camera _cam = null;
    
    /// <summary>
    /// Grants and shows the non-resource level-up rewards. The resource panel slides away first.
    /// Speed-ups, an autobattle unlock, building upgrades and forge cards follow. It then sends the
    /// level-up command and records any level-up offers for the new level.
    /// </summary>
    private IEnumerator ShowRewards(bool resourcesShown)
	{
		if (rootLvlUpResources.activeSelf)
		{
			LeanTween.move(rootLvlUpResources, transformLevelUpPanelShown.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(HideLevelUpResources);
		}
        lvlUpRewardsShown = true;
        bool hasSomething = false;
        
        PlayerLevel pl = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level];
        PlayerLevel plPrevious = GameDataManager.Instance.playerXp[PlayerManager.Instance.player.Level - much];

        lvlUpBuilding.gameObject.SetActive(false);
        lvlUpUnlock.gameObject.SetActive(false);
        lvlUpSpeedup.gameObject.SetActive(false);

		foreach (KeyValuePair<string, JSONNode> kvp in pl.speedUps)
		{
			if (!rootLvlUpRewards.activeSelf)
			{
                rootLvlUpRewards.gameObject.SetActive(true);
			}
			// Speed-up keys are numeric type ids stored as strings; int.Parse throws on any other
			// key.
			int type = int.Parse(kvp.Key);
            PlayerManager.Instance.player.AddSpeedUp(type, kvp.Value.AsInt);
            lvlUpSpeedup.gameObject.SetActive(true);
            lvlUpSpeedup.Init(type, kvp.Value.AsInt, true, 0.5f, 0.5f);
            hasSomething = true;
        }
        
        // The autobattle unlock is granted when its bit (the configured value minus 1) is clear in
        // the new level's mask and set in the previous level's mask.
        if (!Tools.IsBitSet(pl.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] - 1) && Tools.IsBitSet(plPrevious.unlock, GameDataManager.Instance.unlocksBitValues["autobattle"] - 1))
        {
			if (!rootLvlUpRewards.activeSelf)
			{
                rootLvlUpRewards.gameObject.SetActive(true);
			}
			lvlUpUnlock.gameObject.SetActive(true);
            lvlUpUnlock.Init("autobattle", true, 0.5f, 0.5f);
            PlayerManager.Instance.player.autoBattleUnlocked = true;
            hasSomething = true;
        }
	    
		foreach (KeyValuePair<string, JSONNode> kvp in pl.buildings)
		{
		    // Building keys are parsed into BuildingType after upper-casing, so a key without a
		    // matching enum name throws.
		    BuildingType bt = (BuildingType) Enum.Parse(typeof(BuildingType), kvp.Key.ToUpper());
			// Only buildings already built and below the target level are upgraded; unbuilt ones
			// are skipped.
			if (PlayerManager.Instance.player.GetBuildingLevelByBuildingType(bt) > 0 && PlayerManager.Instance.player.GetBuildingLevelByBuildingType(bt) < kvp.Value.AsInt)
			{
				if (!rootLvlUpRewards.activeSelf)
				{
                    rootLvlUpRewards.gameObject.SetActive(true);
				}
                lvlUpBuilding.gameObject.SetActive(true);
                lvlUpBuilding.Init(kvp.Key, kvp.Value.AsInt, true, 0.5f, 0.5f);
                UpgradeBuilding(bt, kvp.Value.AsInt);
                hasSomething = true;
            }

        }
		
		bool hasForges = false;
		int iForge = 1;
		// Each forge entry gets a fresh copy of the card template under the same parent,
		// initialised with its numeric type and count.
		foreach (KeyValuePair<string, JSONNode> kvp in pl.forge)
		{
			if (!rootLvlUpForges.activeSelf)
			{
                rootLvlUpForges.gameObject.SetActive(true);
			}

		    GameObject o = ObjectsInstantiator.LoadObject(lvlUpForgeCard.gameObject);
		    o.transform.SetParent(lvlUpForgeCard.transform.parent);
		    o.transform.localScale = lvlUpForgeCard.transform.localScale;
		    o.transform.localRotation = lvlUpForgeCard.transform.localRotation;
		    o.transform.localPosition = lvlUpForgeCard.transform.localPosition;
		    o.SetActive(true);
			o.GetComponent<ForgeTypeSmall>().Init(int.Parse(kvp.Key), kvp.Value.AsInt, true);
			hasForges = true;
        }

        if (hasSomething)
        {
            rootLvlUpRewards.transform.position = transformLevelUpPanelHidden.position;
            LeanTween.move(rootLvlUpRewards, transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
        }
		if (hasForges)
        {
            rootLvlUpForges.transform.position = transformLevelUpPanelHidden.position;
            LeanTween.move(rootLvlUpForges, transformLevelUpPanelCenter.position, 0.9f).setEase(LeanTweenType.easeOutCubic).setOnComplete(LevelUpResourcesMoved);
        }
        // With nothing to show, the sequence moves straight to the next step instead of waiting
        // for a tap.
        if (!hasSomething && !hasForges)
        {
            StartCoroutine(GoToNextStep());
        }

		string[] emptyNames = new string[0];

		CommandManager.Instance.SendPlayerLevelUpCommand(emptyNames);
		
		int lvl = PlayerManager.Instance.player.Level;
        
		// Every level-up offer whose level equals the new level is stored with the current
		// timestamp.
		foreach (KeyValuePair<string, JSONClass> kvp in GameDataManager.Instance.offers[OfferTypes.PLAYER_LEVEL_UP])
		{
		    if (kvp.Value["level"].AsInt == lvl)
		    {
                PlayerManager.Instance.player.offers[OfferTypes.PLAYER_LEVEL_UP].Add(lvl.ToString(), Utils.GetTimestamp());
		    }
		}
		yield return null;
	}

	/// <summary>
	/// Starts an upgrade to targetLevel, timed from now. The building is set one level below the
	/// target so the normal upgrade flow finishes at the target. Any running upgrade for the same
	/// building key is replaced. The main menu bars refresh only when the main menu controller
	/// exists.
	/// </summary>
	public void UpgradeBuilding(BuildingType buildingType, int targetLevel)
    {
        var pb = PlayerManager.Instance.player.GetBuildingByBuildingType(buildingType);
        pb.currentLevel = targetLevel - 1;
        UpgradeInfo ui = new UpgradeInfo();
        ui.upgradeTime = Utils.GetTimestamp() + pb.buildingData.GetUpgradeTime(targetLevel);
        ui.building = pb;
        // The key is the lower-cased building type, so each building has one entry.
        if (PlayerManager.Instance.player.upgradeInfo.ContainsKey(buildingType.ToString().ToLower()))
        {
            PlayerManager.Instance.player.upgradeInfo[buildingType.ToString().ToLower()] = ui;
        }
        else
        {
            PlayerManager.Instance.player.upgradeInfo.Add(buildingType.ToString().ToLower(), ui);
        }
        ui.StartUpgrading(buildingType, targetLevel);
        if (MainMenuController.Instance != null)
        {
            MegaManager.Instance.UpdateTopBar();
            MainMenuController.Instance.RefreshBars();
        }
    }
    
    /// <summary>
    /// Grants titanium and uranium on a win only, tagging analytics and the player's resource log
    /// with the source: "pvp", "autobattle" or "pve" plus the level id, e.g. "pve_12".
    /// </summary>
    private void AddResources(int t, int u)
    {
        if (_win)
        {
            // The amounts are passed by reference, so the helper may change them based on the main
            // base level before they are logged and added.
            Tools.CheckIfAddResources(ref t, ref u, PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE));
            string rst = string.Empty;
            string rs = string.Empty;
            if(!MegaManagerBattle.instance.isPvP)
            {
                if(instance.wasAutobattle)
                {
                    rst = "autobattle_" + GlobalVariables.ruinLevelGenerationData.levelId;
                    rs = "autobattle";
                }
                else
                {
                    rst = "pve_" + GlobalVariables.ruinLevelGenerationData.levelId;
                    rs = "pve";
                }
            }
            else
            {
                rst = "pvp";
                rs = "pvp";
            }
            AnalyticsManager.Instance.ResourcesObtained(t, u, 0, rst, rs);
            PlayerManager.Instance.player.AddResources(t, u, 0, false, rst, rs, false);
        }
    }

    /// <summary>
    /// Shows the normal reward table. It slides in from the right, and the 100% table slides out if
    /// it is visible. PvE uses the first-clear table or the repeat table; PvP uses the stored PvP
    /// resources, zero in a self-defense test. Resources are granted at once, cards are created as
    /// in the 100% table, and PvP also lists the stolen parts and artifacts.
    /// </summary>
    private IEnumerator ShowRewardsNormal()
    {
        float animTime = 0.9f;
        bool[] rewardsTypes = GetTheRewardTypes();
        normalRewardTable.gameObject.SetActive(true); 
        normalRewardTable.anchoredPosition3D += Vector3.right * 3500;
        LeanTween.move(normalRewardTable, normalRewardTable.anchoredPosition3D + Vector3.left * 3500f, animTime).setEase(LeanTweenType.easeOutCubic);
        if(fullRewardTable.gameObject.activeSelf)
        {
            LeanTween.move(fullRewardTable, fullRewardTable.anchoredPosition3D + Vector3.left * 3500f, animTime).setEase(LeanTweenType.easeOutCubic).onComplete = () =>
            {
                fullRewardTable.gameObject.SetActive(false);
            };
        }

		int toAddXp = 0;
		int t = 0;
		int u = 0;
		List<KeyValuePair<int,int>> packages = new List<KeyValuePair<int, int>>();
		
        if (MegaManagerBattle.instance.isPvP)
        {
            t = GlobalVariables.PvP.T;
            u = GlobalVariables.PvP.U;
            if (MegaManagerBattle.instance.isSelfDefenseTest)
            {
                t = 0;
                u = 0;
            }
        }
        else
        {
            // In PvE, a first clear reads the FIRST_TIME table and anything else reads ANY_OTHER.
            // After a 100% first clear, the player receives both the 100% table shown earlier and
            // this one.
            toAddXp = rewardsTypes[0] ? GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].player_xp : GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].player_xp;
            t = rewardsTypes[0] ? GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].t : GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].t;       
            u = rewardsTypes[0] ? GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId].u : GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId].u;
            packages = rewardsTypes[0] ? GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][GlobalVariables.ruinLevelGenerationData.levelId]
                .forge_packages : GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][GlobalVariables.ruinLevelGenerationData.levelId]
                .forge_packages;
        }

		AddResources(t, u);
		
        SharedEffectsManager fxMngr = SharedEffectsManager.Instance;
        TopBarController topBar = MegaManager.Instance.topBar;
        
        if (toAddXp > 0)
        {
            GameObject card = ObjectsInstantiator.LoadObject(xpFullCard.transform.parent.gameObject);
            card.transform.SetParent(normalRewardsContent);
            card.transform.localScale = xpFullCard.transform.parent.localScale;
            card.transform.localRotation = xpFullCard.transform.parent.localRotation;
            card.transform.localPosition = xpFullCard.transform.parent.localPosition;
            card.SetActive(true);
            
            card.transform.Find("FullXpCard").GetComponent<FullXpCard>().Init(toAddXp, true, 0.5f, 0.5f,
                delegate()
                {
                    CreateResourceTrailFx(fxMngr.xpTrailFx, card.transform, topBar.newXPBar.transform, () => { topBar.AnimateXP(toAddXp); });
                });
        }

		if (t > 0)
		{
    	    GameObject resCard = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
    	    resCard.transform.SetParent(normalRewardsContent);
    	    resCard.transform.localScale = resources.transform.parent.localScale;
    	    resCard.transform.localRotation = resources.transform.parent.localRotation;
    	    resCard.transform.localPosition = resources.transform.parent.localPosition;
    	    resCard.SetActive(true);

    	    resCard.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(t, 0, 0, true, 0.5f, 0.5f,
    	        delegate()
    	        {
    	            CreateResourceTrailFx(fxMngr.titaniumTrailFx, resCard.transform, topBar.lblTitanium.transform, () => {
    	                Destroy(CreateFx(fxMngr.titaniumShineFx, topBar.lblTitanium.transform), ShineLifeTime);
                        topBar.UpdateTopBar();
    	            });
    	        });
		}
		if (u > 0)
		{
		    GameObject resCard = ObjectsInstantiator.LoadObject(resources.transform.parent.gameObject);
		    resCard.transform.SetParent(normalRewardsContent);
		    resCard.transform.localScale = resources.transform.parent.localScale;
		    resCard.transform.localRotation = resources.transform.parent.localRotation;
		    resCard.transform.localPosition = resources.transform.parent.localPosition;
		    resCard.SetActive(true);

		    resCard.transform.Find("FullResources").GetComponent<FullResourcesCard>().Init(0, u, 0, true, 0.5f, 0.5f,
		        delegate()
		        {
		            CreateResourceTrailFx(fxMngr.uraniumTrailFx, resCard.transform, topBar.lblUranium.transform, () => {
		                Destroy(CreateFx(fxMngr.uraniumShineFx, topBar.lblUranium.transform), ShineLifeTime);
                        topBar.UpdateTopBar();
		            });
		        });
		}
		foreach (KeyValuePair<int, int> kvp in packages)
		{
            GameObject o = ObjectsInstantiator.LoadObject(forge.transform.parent.gameObject);
            o.transform.SetParent(normalRewardsContent);
            o.transform.localScale = forge.transform.parent.localScale;
            o.transform.localRotation = forge.transform.parent.localRotation;
            o.transform.localPosition = forge.transform.parent.localPosition;
            o.SetActive(true);

            o.transform.Find("ForgeCard").GetComponent<ForgeTypeSmall>().Init(kvp.Key, kvp.Value, true);
		}
        
        // Stolen-part cards use the clones actually given to the player; artifact cards use the
        // draw made in the PvP coroutine.
        if (MegaManagerBattle.instance.isPvP && !MegaManagerBattle.instance.isSelfDefenseTest)
        {
            for (int index = 0; index < stolenParts.Count; index++)
            {
            	PlayerTitanPart ptp = stolenParts[index];
            	GameObject pieceObj = ObjectsInstantiator.LoadObject(piece.transform.parent.gameObject);
            	pieceObj.transform.SetParent(normalRewardsContent);
            	pieceObj.transform.localScale = piece.transform.parent.localScale;
            	pieceObj.transform.localRotation = piece.transform.parent.localRotation;
            	pieceObj.transform.localPosition = piece.transform.parent.localPosition;
            	pieceObj.SetActive(true);
            	pieceObj.transform.Find("FullCardPiece").GetComponent<FullCardPiece>().Init(ptp, null, true);
            }
            foreach (Artifact a in stolenArtifacts)
			{
				GameObject artifactObj = ObjectsInstantiator.LoadObject(artifact.transform.parent.gameObject);
				artifactObj.transform.SetParent(normalRewardsContent);
				artifactObj.transform.localScale = artifact.transform.parent.localScale;
				artifactObj.transform.localRotation = artifact.transform.parent.localRotation;
				artifactObj.transform.localPosition = artifact.transform.parent.localPosition;
				artifactObj.SetActive(true);

				artifactObj.transform.Find("FullArtifact").GetComponent<FullCardArtifact>().Init(a, true);
			}
        }
        
        rewardShowed = true;
        
        // On the first clear of levels 4 and 5, a tutorial pilot popup is shown over the reward
        // table.
        if (MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.levelId == 4)
        {
            if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4) || wasAddedNowYoubastred)
            {
                TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
                TutorialManager.instance.pilotPopupControl.Init(Vector2.left * 0.4f + Vector2.up * 0.2f, "tid_tut_battle_04_03", string.Empty, null, TextAnchor.UpperRight, null, true);
            }
        }
        
        if (MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.levelId == 5)
        {
            if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5) || wasAddedNowYoubastred)
            {
                TutorialManager.instance.pilotPopupControl.gameObject.SetActive(true);
                TutorialManager.instance.pilotPopupControl.Init(Vector2.left * 0.4f + Vector2.up * 0.25f, "tid_tut_battle_05_01", string.Empty, null, TextAnchor.UpperRight, null, true);
            }
        }
        yield return new WaitForSeconds(1f);
        collectButton.SetActive(true);
    }

    public bool rewardShowed = false;
    public bool rewardPilotShowed = false;
    /// <summary>
    /// Advances the end screen by one step on each call, usually a tap. After a level-up, the first
    /// tap shows the remaining rewards and the next goes home. Step 1 on a win shows the turret
    /// percentage and a reward table; on a loss it goes home. On a win with the 100% table shown,
    /// step 2 shows the normal table and step 3 finishes; otherwise step 2 finishes. Finishing
    /// grants XP and opens the level-up screens or goes home.
    /// </summary>
    private IEnumerator GoToNextStep()
    {
        collectButton.SetActive(false);
        step += 1;
        bool[] rewards = GetTheRewardTypes();
        // Levels in the tutorial constant list never show the 100% table, even when it was earned.
        bool hide100 = !MegaManagerBattle.instance.isPvP && GameDataManager.Instance.tutorialConsts["hide_100_reward_levels"].AsArray.Contains(GlobalVariables.ruinLevelGenerationData.levelId.ToString());
        if (lvlUp > 0)
        {
            if (lvlUpResourcesShown && !lvlUpRewardsShown)
            {
                StartCoroutine(ShowRewards(false));   
            }
            else
            {
                homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
            }
        }
		else if (step == 1)
        {
			// On a win, the trophy and pilot visuals are cleared and the pilot grid slides out to
			// make room for the turret percentage.
			if (_win)
            {
                lblPilots.SetActive(false);
				textTrofiezWon.gameObject.SetActive(false);
                middleTrfyyIcon.SetActive(false);
                middleTrofhyText.gameObject.SetActive(false);
                arrowUp.SetActive(false);
                arrowDown.SetActive(false);
                
                LeanTween.move(pilotsGrid, pilotsGrid.anchoredPosition3D + Vector3.left * 3500f, 0.9f).setEase(LeanTweenType.easeInCubic);
                
                textTurretsDestroyed.gameObject.SetActive(true);
                // Autobattles show their completion value instead, e.g. 75 becomes "75%".
                textTurretsDestoryedNumber.text = !wasAutobattle ? GetTurrentsPercentage().ToString("F0") + "%" : autoBattleCompleted.ToString("F0") + "%";
                yield return new WaitForSeconds(0.6f);
                textTurretsDestoryedNumber.gameObject.SetActive(true);
                if(!hide100 && rewards[1] && _win)
                {
                    StartCoroutine(ShowRewards100Percent());
                }
                else
                {
                    StartCoroutine(ShowRewardsNormal());
                }
            }
            else
            {
                homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
            }
        }
        else if (step == 2 && !hide100 && rewards[1] && _win)
        {
            // Second step after the 100% table: the normal table follows it.
            StartCoroutine(ShowRewardsNormal());              
        }
        else if (step == 2 || step == 3 || !_win)
        {
            // Final step: finish, then mark tutorials 4 or 5 as active on their first clear.
            finish();
            if (_win)
            {
                if (MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.levelId == 4)
                {
                    if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4) || wasAddedNowYoubastred)
                    {
                        TutorialManager.instance.activeBattleTutorial = 4;
                    }
                }
                if (MegaManagerBattle.instance != null && !MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.levelId == 5)
                {
                    if (!PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5) || wasAddedNowYoubastred)
                    {
                        TutorialManager.instance.activeBattleTutorial = 5;
                    }
                }
            }
            // XP is granted only once; lvlUp keeps the number of levels gained for later taps, and
            // the player's server-side level is synced to the new level.
            if (lvlUp == 0)
            {
                lvlUp = ManagePlayerXp();
                PlayerManager.Instance.player.levelServerSide = PlayerManager.Instance.player.Level;
            }
		    if (lvlUp > 0)
            {
                AnalyticsManager.Instance.PlayerLevelUp(lvlUp);
                StartCoroutine(ShowLevelUpRewards(lvlUp));   
            }
			else
            {
                homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
            }
        }
        else
        {
            homeButtonBase.GetComponent<BaseOrMapEndScreenButton>().OnClick();
        }
    }


    private bool lvlUpResourcesShown = false;
    private bool lvlUpRewardsShown = false;
    private int step;
    private int lvlUp;
    private float _countTimeToSoundTick;
    private float _countTimeToNextTrohpy;
    private float _timeToNextTrohpy;
    private float _coubtTimeToShowTrophyIcon;
    /// <summary>
    /// Runs after all updates. It waits for the sequence to start and for the improve-army popup to
    /// close. In a finished tutorial it only keeps time at normal speed. A single finished touch
    /// while the collect button is visible advances one step. It also drives the PvP trophy
    /// count-up.
    /// </summary>
    private void LateUpdate()
    {
        if (!_initiated || popupImproveArmy.activeSelf)
        {
            return;
        }
        if (TutorialManager.instance.active && _finished)
        {
            Time.timeScale = 1f;
            return;
        }
        if (Input.touchCount == 1)
        {
            // The tap is used up here even when a popup blocks stepping, so it never reaches the
            // trophy animation.
            if (Input.GetTouch(0).phase == TouchPhase.Ended && collectButton.activeSelf)
            {
                if (blockCollectPresed == false)
                {
                    StartCoroutine(GoToNextStep());
                }
                return;
            }
        }
        if (_animateTrophies)
        {
            int trophiesBet = !_win ? GlobalVariables.PvP.TROFIEZ_BET.lose : GlobalVariables.PvP.TROFIEZ_BET.win;
            // The whole bet takes about 2 seconds: a bet of 20 adds one trophy every 0.1 seconds.
            // A flying icon is spawned at most every 0.5 seconds, so the icons stay sparse.
            _timeToNextTrohpy = 2f / trophiesBet;
            _countTimeToNextTrohpy += Time.deltaTime;
            _coubtTimeToShowTrophyIcon -= Time.deltaTime;
            if (_countTimeToNextTrohpy >= _timeToNextTrohpy)
            {
                if (_coubtTimeToShowTrophyIcon <= 0f)
                {
                    _coubtTimeToShowTrophyIcon = 0.5f;
                    GameObject icon = ObjectsInstantiator.LoadObject(middleTrfyyIcon, Vector3.zero, Quaternion.identity);
                    icon.transform.SetParent(middleTrfyyIcon.transform.parent);
                    icon.transform.localScale = middleTrfyyIcon.transform.localScale;
                    icon.transform.position = middleTrfyyIcon.transform.position;
                    icon.transform.rotation = middleTrfyyIcon.transform.rotation;
                    LeanTween.move(icon, rankingTrophy.transform.position, 0.5f).setEase(LeanTweenType.linear).onComplete = () =>
                    {
                        Destroy(icon);
                    };
                }
                _countTimeToNextTrohpy = 0;
                middleTrofhyText.text = (int.Parse(middleTrofhyText.text) + 1).ToString();
                // The player's running total goes down on a loss and up on a win, one trophy per
                // tick, and is mirrored in the top bar and the ranking label.
                startTrophies += !_win ? -1 : 1;
                MegaManager.Instance.topBar.OverrideTrophies(startTrophies);
                mineTrohpies.text = startTrophies.ToString();
                if (int.Parse(middleTrofhyText.text) >= trophiesBet)
                {
                    _animateTrophies = false;
                }
            }
        }
    }

    /// <summary>
    /// Once per sequence, frees the door from the battle and orders every live titan standing on a
    /// valid tile to walk to the door tile. Positions are rounded to whole grid coordinates. In
    /// tutorial mode it also builds the titan list, reports a tutorial battle end to analytics and
    /// advances the tutorial after two seconds.
    /// </summary>
    public void moveAllTitansToDoorEntrance(bool tut = false)
    {
        if (_titansMovde)
        {
            return;
        }
        _titansMovde = true;
        GridControl.instance.doorObject.GetComponent<DoorsControl>().unregisterTheDoorForEndSequence();
        int doorX = Mathf.RoundToInt(GridControl.instance.doorObject.transform.position.x);
        int doorZ = Mathf.RoundToInt(GridControl.instance.doorObject.transform.position.z);
        foreach (BattleObject battleObject in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (battleObject != null && battleObject.obj != null)
            {
                int titanX = Mathf.RoundToInt(battleObject.transform.position.x);
                int titanZ = Mathf.RoundToInt(battleObject.transform.position.z);
                // Titans outside the grid range are left where they are, since a path cannot start
                // from there.
                if (Tools.CheckIfTileInRange(titanX, titanZ))
                {
                    battleObject.moveAndSelectComponent.initMove(new int[] { titanX, titanZ }, new int[] { doorX, doorZ }, false, null, null, true, null);
                }
            }
        }
        if (tut)
        {
            prepareTitansArray();
            AnalyticsManager.Instance.BattleEnd(-1, true, GlobalVariables.TIME_TO_LOOSE <= 0, GlobalVariables.TIME_TO_LOOSE, _titans, GetTurrentsPercentage(), 0, 0);
            StartCoroutine(WaitBeforeGoToNextStep());
        }
    }

    /// <summary>
    /// Gives the titans two seconds of walking before the tutorial moves on.
    /// </summary>
    private IEnumerator WaitBeforeGoToNextStep()
    {
        yield return new WaitForSeconds(2f);
        TutorialManager.instance.GoToNextStep();
    }
}
