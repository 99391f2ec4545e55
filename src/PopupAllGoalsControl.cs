/*
 * Drives the goals popup, whose four category tabs each rebuild a scrolling list of goal rows from
 * GameDataManager's goal table. UpdateGoals destroys the old rows and refreshes the ready-to-claim
 * badges. It then creates a row per goal with its localized texts and orders the rows so claimable
 * goals come first and finished ones last. Update counts down to the next daily interval and
 * rebuilds the daily list when a new interval begins. Opening and closing the popup toggle
 * MainMenuStaticVariables.inMainMenu and the top bar's player info.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

using SimpleJSON;

public class PopupAllGoalsControl : MonoBehaviour
{
	public GameObject hideForTut;
	public GameObject gridObj;
	public ScrollRect scroll;
	public GameObject goalPrefab;
	public Image buttonBattleFaceImage;
	public Image buttonUpgradeFaceImage;
	public Image buttonTitansFaceImage;
	public Image buttonDailyFaceImage;

	public GameObject notificationBattle;
	public GameObject notificationUpgrade;
	public GameObject notificationTitans;
	public GameObject notificationDaily;
	public Text notificationBattleNumber;
	public Text notificationUpgradeNumber;
	public Text notificationTitansNumber;
	public Text notificationDailyNumber;
	public Slider progressBarTimer;
	public Text lblTimer;

	/// <summary>
	/// Category whose goals are listed. It is set to DAILY in Awake and changed by the four tab
	/// handlers, each of which rebuilds the list afterwards.
	/// </summary>
	public GoalCategory currentCategory;

	public GameObject btnOpenMarket;

	/// <summary>
	/// Start of the interval seen by the previous Update. It is 0 before the first frame, which
	/// keeps that frame from counting as a change, and it keeps its value while the popup is
	/// hidden.
	/// </summary>
	private int lastInterval;

	/// <summary>
	/// During battle tutorial 1, UpdateGoals stores the second goal row here, and that row is
	/// created inactive.
	/// </summary>
	public GameObject tutNextGoal;

	void	OnDestroy()
	{
		gridObj = null;
		scroll = null;
		goalPrefab = null;

		notificationBattleNumber = null;
		notificationUpgradeNumber = null;
		notificationTitansNumber = null;
		notificationDailyNumber = null;

		progressBarTimer = null;

		lblTimer = null;

		btnOpenMarket = null;
		
		CleanUpUtils.CleanUp(ref buttonBattleFaceImage);
		CleanUpUtils.CleanUp(ref buttonUpgradeFaceImage);
		CleanUpUtils.CleanUp(ref buttonTitansFaceImage);
		CleanUpUtils.CleanUp(ref buttonDailyFaceImage);
	}

	void Awake()
	{
		currentCategory = GoalCategory.DAILY;
	}

	/// <summary>
	/// Each opening leaves main-menu state, hides the top bar's player info and rebuilds the list
	/// for the category last selected.
	/// </summary>
	void OnEnable()
	{
		MainMenuStaticVariables.inMainMenu = false;

		MegaManager.Instance.topBar.HidePlayerInfo();
		
		UpdateGoals();
	}

	void OnDisable()
	{
		MainMenuStaticVariables.inMainMenu = true;
	}

	/// <summary>
	/// Without sessionStart, selecting the daily tab already rebuilds the list, so UpdateGoals then
	/// runs a second time. With sessionStart, the current category and tab colours are kept.
	/// </summary>
	public void Init(bool sessionStart = false)
	{
		if (!sessionStart)
			DailyCommanderPressed();

		UpdateGoals();
	}

	public void ButtonPressed()
	{
			if (currentCategory == GoalCategory.BATTLE)
				BattleCommanderPressed();
			else
				if (currentCategory == GoalCategory.DAILY)
					DailyCommanderPressed();
			else
				if (currentCategory == GoalCategory.TITANS)
					TitansCommanderPressed();
			else
				if (currentCategory == GoalCategory.UPGRADE)
					UpgradeCommanderPressed();
	}

	/// <summary>
	/// Destroying children while iterating the grid works because Unity defers Destroy to the end
	/// of the frame. Until then the old rows remain children alongside the new rows.
	/// </summary>
	public void CleanGoals()
	{
		foreach (Transform go in gridObj.transform)
		{
			Destroy(go.gameObject);
		}
	}

	void Update()
	{
		// Splits time into intervals of 86400 / numIntervals seconds, so numIntervals must be
		// non-zero. Example: with 4 intervals the length is 21600. now = 100000 gives val ≈ 4.63
		// and lastIntervalEnd (the current interval's start) 86400. The next boundary is then
		// 108000 and the timer shows 8000 s.
		var now = Utils.GetTimestampDouble();
		var nowInt = Utils.GetTimestamp();
		var intervalLength = 86400 / GameDataManager.Instance.goalsConst.numIntervals;
		var val = now / intervalLength;
		var lastIntervalEnd = (int)Math.Floor(val) * intervalLength;

		var nextIntervalEnd = lastIntervalEnd + intervalLength;
		// Bar value comes from the current interval's start and length, clamped to at least 0.12.
		progressBarTimer.value = Mathf.Max(0.12f, Utils.GetProgressBarValue(lastIntervalEnd, intervalLength));

		lblTimer.text = Utils.SecondsToTimer(nextIntervalEnd - nowInt);

		// Rebuilds once per boundary crossing, and only on the daily tab. Update stops while the
		// popup is hidden, so the first frame after reopening in a later interval also counts as a
		// crossing and rebuilds again.
		if (lastInterval != 0 && lastInterval != lastIntervalEnd)
		{
			if (currentCategory == GoalCategory.DAILY)
			{
				UpdateGoals();
			}
		}

		lastInterval = lastIntervalEnd;
	}

	/// <summary>
	/// Each tab badge is shown with its count when that category has at least one goal ready to
	/// claim, and hidden at zero without changing its text.
	/// </summary>
	public void UpdateNotifications()
	{
		int battleNumber = GoalsManager.instance.GetNumberOfReadyToClaimGoals(GoalCategory.BATTLE);
		int upgradeNumber = GoalsManager.instance.GetNumberOfReadyToClaimGoals(GoalCategory.UPGRADE);
		int titansNumber = GoalsManager.instance.GetNumberOfReadyToClaimGoals(GoalCategory.TITANS);
		int dailyNumber = GoalsManager.instance.GetNumberOfReadyToClaimGoals(GoalCategory.DAILY);

		if (battleNumber > 0)
		{
			notificationBattle.SetActive(true);

			notificationBattleNumber.text = battleNumber.ToString();
		}
		else
		{
			notificationBattle.SetActive(false);
		}

		if (upgradeNumber > 0)
		{
			notificationUpgrade.SetActive(true);

			notificationUpgradeNumber.text = upgradeNumber.ToString();
		}
		else
		{
			notificationUpgrade.SetActive(false);
		}

		if (titansNumber > 0)
		{
			notificationTitans.SetActive(true);

			notificationTitansNumber.text = titansNumber.ToString();
		}
		else
		{
			notificationTitans.SetActive(false);
		}

		if (dailyNumber > 0)
		{
			notificationDaily.SetActive(true);

			notificationDailyNumber.text = dailyNumber.ToString();
		}
		else
		{
			notificationDaily.SetActive(false);
		}
	}
	
	public void UpdateGoals() 
	{
		CleanGoals();

		UpdateNotifications();

		// Outside battle tutorial 1 this shows hideForTut. During the tutorial it is left as it
		// is, and BattleCommanderPressed hides it after rebuilding.
		if (TutorialManager.instance.activeBattleTutorial != 1)
			hideForTut.SetActive(true);

		GoalsManager.instance.CheckDeleteProgressDaily();

		List<GoalUIElementControl> allGoals = new List<GoalUIElementControl>();

		int counter = 0;

		foreach (KeyValuePair<int, Goal> pair in GameDataManager.Instance.goals [currentCategory])
		{
			// Finished goals are dropped from every tab except daily, where they are kept and
			// sorted to the bottom below.
			if (pair.Value.finished && currentCategory != GoalCategory.DAILY)
			{
				continue;
			}

			GoalUIElementControl goalRow = null;

			GameObject goal;

			// SetParent keeps world position and scale by default, so the local scale is reset to
			// one afterwards to undo any scaling from the new parent.
			goal = ObjectsInstantiator.LoadObject(goalPrefab, gridObj.transform.position, gridObj.transform.rotation);

			goal.transform.SetParent(gridObj.transform);

			goal.transform.localScale = Vector3.one;

			// In battle tutorial 1 only the first row is active. With three goals, row 0 is shown,
			// row 1 is hidden and kept in tutNextGoal, and row 2 is hidden.
			if (TutorialManager.instance.activeBattleTutorial == 1)
			{
				if (counter == 0)
					goal.SetActive(true);
				else
					goal.SetActive(false);

				if (counter == 1)
					tutNextGoal = goal;

				counter++;
			}
			else
			{
				goal.SetActive(true);
			}

			goalRow = goal.GetComponent<GoalUIElementControl>();

			allGoals.Add(goalRow);

			goalRow.Init(pair.Value, this);
			
			goalRow.progressText.text = pair.Value.GetProgressText();
			
			// The long description key comes from the lower-cased type name, so PILOT_DAILY reads
			// tid_goals_goal_description_pilot_daily. Radar building goals overwrite this text
			// below.
			goalRow.goalDescriptionBig.text = LocalizationManager.Instance.GetText("tid_goals_goal_description_" + pair.Value.specifcType.ToString().ToLower());

			// Sets the short description for each goal type. Each case casts the goal with as to
			// the subclass it expects and reads the fields its format string takes. A type without
			// a case keeps the row's existing text.
			switch (pair.Value.specifcType)
			{
			case GoalTypes.DESTROY_TURRETS_DAILY:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_destroy_NUM_of_turrets"), (pair.Value as GoalBattle).number);
				break;
			case GoalTypes.AUTOBATTLE:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_autobattle"), (pair.Value as GoalAutoBattle).number);
				break;
			case GoalTypes.DESTROY_TURRETS_OF_TYPE:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_destroy_NUM_of_turrets_TYPE"), (pair.Value as GoalBattle).number, LocalizationManager.Instance.GetText((pair.Value as GoalBattle).type));
				break;
			case GoalTypes.PVE_CONQUER_NUMBER_OF_LEVELS:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_conquer_NUM_of_levels_NUM"), (pair.Value as GoalMap).number, (pair.Value as GoalMap).level);
				break;
			case GoalTypes.PVE_CONQUER_DAILY:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_conquer_NUM"), (pair.Value as GoalMap).number);
				break;
			case GoalTypes.PVE_CONQUER_ALL_LEVELS:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_conquer_all_levels_NUM"), (pair.Value as GoalMap).level);
				break;
			case GoalTypes.PIECE_FORGE:
			case GoalTypes.PIECE_DAILY:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_forge_NUM_of_pieces"), (pair.Value as GoalPiece).number);
				break;
			case GoalTypes.PLAY_PVP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_play_pvp_NUM"), (pair.Value as GoalPlayPVP).number);
				break;
			case GoalTypes.WIN_PVP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_win_pvp_NUM"), (pair.Value as GoalWinPVP).number);
				break;
			case GoalTypes.PIECE_RANK_UP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_rank_up_piece_of_titan_CLASS_to_RANK"), (pair.Value as GoalPiece).titanClass.ToString().ToUpper(), (pair.Value as GoalPiece).rank.ToString());
				break;
			case GoalTypes.PIECE_RANK_UP_SPECIFIC:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_rank_up_piece_TYPE_of_titan_CLASS_to_RANK"), (pair.Value as GoalPiece).partType.ToString().ToUpper(), (pair.Value as GoalPiece).titanClass.ToString().ToUpper(), (pair.Value as GoalPiece).rank.ToString());
				break;
			case GoalTypes.PIECE_USE_FUSER:
			case GoalTypes.PIECE_FUSE_DAILY:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_use_the_fuser"));
				break;
			case GoalTypes.PILOT_HIRE:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_hire_pilot_of_titan_CLASS"), (pair.Value as GoalPilot).titanClass.ToString().ToUpper());
				break;
			case GoalTypes.PILOT_LEVEL_UP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_level_up_pilot_to_LEVEL"), (pair.Value as GoalPilot).level);
				break;
			case GoalTypes.PILOT_DAILY:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_level_up_pilot"));
				break;
			case GoalTypes.SKILL_LEVEL_UP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_level_up_skill_to_of_titan_CLASS_to_LEVEL"), (pair.Value as GoalSkill).titanClass.ToString().ToUpper(), (pair.Value as GoalSkill).level);
				break;
			case GoalTypes.SKILL_UNLOCK:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_unlock_skill_of_titan_CLASS"), (pair.Value as GoalSkill).titanClass.ToString().ToUpper());
				break;
			case GoalTypes.TITAN_COMBO_MODIFICATION:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_combo_titan_CLASS_of_MOD"), (pair.Value as GoalTitan).titanClass.ToString().ToUpper(), (pair.Value as GoalTitan).modification);
				break;
			case GoalTypes.TITAN_CREATE:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_create_titan"), (pair.Value as GoalTitan).titanClass.ToString().ToUpper());
				break;
			case GoalTypes.TITAN_DAILY:
				goalRow.goalDescription.text
					= LocalizationManager.Instance.GetText("tid_goals_create_titan");
				break;
			case GoalTypes.TITAN_REACH_POWER:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_reach_POWER_of_titan_CLASS"), (pair.Value as GoalTitan).power, (pair.Value as GoalTitan).titanClass.ToString().ToUpper());
				break;
			case GoalTypes.BUILDING_BUILD:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_build_building_NAME"), PlayerManager.Instance.player.GetBuildingByBuildingType((pair.Value as GoalBuilding).building).buildingData.name);
				break;
			case GoalTypes.BUILDING_LEVEL_UP:
				goalRow.goalDescription.text
					= String.Format(LocalizationManager.Instance.GetText("tid_goals_level_up_building_NAME_to_level_NUM"), PlayerManager.Instance.player.GetBuildingByBuildingType((pair.Value as GoalBuilding).building).buildingData.name, (pair.Value as GoalBuilding).level);

				if ((pair.Value as GoalBuilding).building == "radar")
				{
					goalRow.goalDescriptionBig.text
						= LocalizationManager.Instance.GetText("tid_goals_level_up_radar_description");
				}

				break;
			case GoalTypes.BUILDING_DAILY:
				goalRow.goalDescription.text
					= LocalizationManager.Instance.GetText("tid_goals_level_up_building");

				if ((pair.Value as GoalBuilding).building == "radar")
				{
					goalRow.goalDescriptionBig.text
						= LocalizationManager.Instance.GetText("tid_goals_level_up_radar_description");
				}
				break;
			}

			if (pair.Value.readyToClaim())
			{
				goal.transform.SetAsFirstSibling();
			}

			// Set inside the loop, so the timer bar is shown only for daily, and an empty category
			// leaves it as it was.
			progressBarTimer.gameObject.SetActive(currentCategory == GoalCategory.DAILY);
		}

		// Reorders the new rows: each claimable one moves to the top and each finished one to the
		// bottom, with finished taking precedence. Rows A(ready), B, C(finished), D(ready) end as
		// D, A, B, C, because the later claimable row is moved up last.
		foreach (var goal in allGoals)
		{
			if (goal.goal.readyToClaim())
			{
				goal.transform.SetAsFirstSibling();
			}
			
			if (goal.goal.finished)
			{
				goal.transform.SetAsLastSibling();
			}
		} 

		// scroll to top
		if (gameObject.activeSelf)
		{
			// Waits until the end of the frame, after the new rows have been laid out, before
			// scrolling to the top.
			StartCoroutine(SetTop());
		}
		else
		{
			// An inactive GameObject cannot start coroutines, so the position is set at once; 1 is
			// the top of the vertical range.
			scroll.verticalNormalizedPosition = 1f;
		}
	}

	public IEnumerator SetTop()
	{
		yield return new WaitForEndOfFrame();

		scroll.verticalNormalizedPosition = 1f;
	}
	
	/// <summary>
	/// Hiding the popup also fires OnDisable. The blocker is then turned off and the top bar's
	/// player info restored.
	/// </summary>
	public void ClosePressed()
	{
		MainMenuStaticVariables.inMainMenu = true;

		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		
		gameObject.SetActive(false);
		
		GoalsManager.instance.blocker.SetActive(false);
		
		MegaManager.Instance.topBar.ShowPlayerInfo();
	}

	/// <summary>
	/// Each tab handler plays a click, whitens its own tab and greys the other three, and sets the
	/// category. It then shows the market button only for daily and rebuilds the list.
	/// </summary>
	public void BattleCommanderPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		buttonBattleFaceImage.color = Color.white;
		buttonUpgradeFaceImage.color = Color.gray;
		buttonTitansFaceImage.color = Color.gray;
		buttonDailyFaceImage.color = Color.gray;
		
		currentCategory = GoalCategory.BATTLE;
		
		btnOpenMarket.SetActive(false);
		
		UpdateGoals();

		// Runs after UpdateGoals, so during battle tutorial 1 hideForTut ends hidden whatever
		// state it had.
		if (TutorialManager.instance.activeBattleTutorial == 1)
			hideForTut.SetActive(false);
	}

	public void UpgradeCommanderPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		buttonBattleFaceImage.color = Color.gray;
		buttonUpgradeFaceImage.color = Color.white;
		buttonTitansFaceImage.color = Color.gray;
		buttonDailyFaceImage.color = Color.gray;

		currentCategory = GoalCategory.UPGRADE;
		
		btnOpenMarket.SetActive(false);
		
		UpdateGoals();
	}

	public void TitansCommanderPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		buttonBattleFaceImage.color = Color.gray;
		buttonUpgradeFaceImage.color = Color.gray;
		buttonTitansFaceImage.color = Color.white;
		buttonDailyFaceImage.color = Color.gray;

		currentCategory = GoalCategory.TITANS;
		
		btnOpenMarket.SetActive(false);
		
		UpdateGoals();
	}

	public void DailyCommanderPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		buttonBattleFaceImage.color = Color.gray;
		buttonUpgradeFaceImage.color = Color.gray;
		buttonTitansFaceImage.color = Color.gray;
		buttonDailyFaceImage.color = Color.white;

		currentCategory = GoalCategory.DAILY;
		
		btnOpenMarket.SetActive(true);
		
		UpdateGoals();
	}

	/// <summary>
	/// Closes the popup first, then asks the main menu controller to open the market.
	/// </summary>
	public void OpenMarketPressed()
	{
		ClosePressed();

		MainMenuController.Instance.OpenMarket();
	}
}
