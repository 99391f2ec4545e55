/*
 * Runs the game's battle, tutorial, PvE, PvP, auto-battle and defense-editor flows end to end
 * under xUnit. Each test boots the game through TestGame, builds the scene's objects by hand with
 * the private builders at the bottom (BattleScene, PlayScene, MenuScene, DefenseEditor and their
 * parts), then presses buttons and steps frames with TestGame.Run until a condition holds. Results
 * are checked on the client's objects and on the test server's record, through the commands it
 * received and a copy of its state. Booting again from the same data folder shows what that server
 * kept. Private game methods that only touches or coroutines reach (Place, Deploy, GoToNextStep)
 * are called through reflection, and all builders share one static inactive prefab holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using GameServer;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// Booting on a new data folder puts the player straight into the BattleEditor scene with the
	/// main tutorial active. The test gives that scene the sound camera, UI canvas, grid door, one
	/// creation slot and the intro, then drives the tutorial by clicking the blocker's Button.
	/// </summary>
	[Fact]
	public void ANewPlayersFirstTutorialRunsItsStepsFromTheBattleToEndTutorialWhichSendsInitState()
	{
		TestGame.Boot(TestGame.NewDataFolder());
		Assert.Equal("BattleEditor", TestGame.Scene);
		TutorialManager tutorial = TutorialManager.instance;
		Assert.True(tutorial.active);
		tutorial.panscan = new GameObject("panscan");
		GameObject scene = new GameObject("BattleEditor");
		Sound(scene);
		Child(TestGame.Make<UIManager>(0).canvas.transform, "TutBlocker");
		scene.AddComponent<TitanSelectButtonsManager>();
		scene.AddComponent<GridControl>().doorObject = new GameObject("door");
		scene.AddComponent<ObjectCreationManager>().slotsObjects = new List<GameObject> { new GameObject("slot") };
		scene.AddComponent<IntroControl>();
		scene.AddComponent<Battle0Controller>();
		// The intro's finish callback is only assigned during frames after the components are
		// added, so frames are stepped until it is non-null; calling it before that would throw.
		TestGame.Run(() => IntroControl.instance.callWhenFinishedForTutorial != null);
		// The blocker's Button child is the tap target for every step, so the same reference is
		// clicked twice below.
		Button button = tutorial.blocker.transform.Find("Button").GetComponent<Button>();

		// The end of the battle's intro hands on to the tutorial's first step.
		IntroControl.instance.callWhenFinishedForTutorial();
		Assert.True(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		// The first click moves the tutorial to step 2; the second ends it.
		button.onClick.Invoke();
		Assert.Equal(2, tutorial.stepId);
		button.onClick.Invoke();

		// On its end the tutorial goes inactive and saves "1" under its PlayerPrefs key; over the
		// next frames init_state reaches the server, whose state then has a non-zero start for the
		// extractor_t building.
		Assert.False(tutorial.active);
		Assert.Equal("1", PlayerPrefs.GetString(TutorialManager._TUTORIAL_KEY_NAME));
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "init_state"));
		Assert.NotEqual(0, (int)TestGame.ServerPlayer.CopyState()["buildings"]["extractor_t"]["start"]);
	}

	/// <summary>
	/// TestIfRunMinitutorial(1, true) returns 1, the mini tutorial to run; the end screen's home
	/// button then leads to the main menu, where its pilot popup shows and one tap ends it.
	/// </summary>
	[Fact]
	public void TheMiniTutorialOfANewlyWonLevelRunsInTheMainMenuToItsEnd()
	{
		TestGame.BootPastTutorial();
		TutorialManager tutorial = TutorialManager.instance;
		Assert.Equal(1, tutorial.TestIfRunMinitutorial(1, true));

		new GameObject("home").AddComponent<BaseOrMapEndScreenButton>().OnClick();
		TestGame.Run(() => tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		tutorial.blocker.transform.Find("Button").GetComponent<Button>().onClick.Invoke();

		// activeMiniTutorial back at 0 means none is running, and the seen mark is kept in
		// PlayerPrefs under minitut_01.
		Assert.Equal(0, tutorial.activeMiniTutorial);
		Assert.Equal("1", PlayerPrefs.GetString("minitut_01"));
	}

	/// <summary>
	/// Checks all three tutorial kinds against a step id that none of them has: each GoToNextStep
	/// call finds no step and ends its tutorial instead of failing.
	/// </summary>
	[Fact]
	public void AMiniBattleOrContextTutorialWhoseCurrentStepIsMissingEndsOnTheNextStep()
	{
		TestGame.BootPastTutorial();
		TutorialManager tutorial = TutorialManager.instance;
		// The battle and context tutorials need the tutorial's canvas to carry a Canvas component,
		// so one is given before they start.
		tutorial.canvas = new GameObject("TutorialCanvas");
		tutorial.canvas.AddComponent<Canvas>();
		Assert.Equal(1, tutorial.TestIfRunMinitutorial(1, true));
		new GameObject("home").AddComponent<BaseOrMapEndScreenButton>().OnClick();
		TestGame.Run(() => tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		tutorial.stepId = 99;
		tutorial.GoToNextStepMini();
		// Mini and battle tutorials end at 0, while the context tutorial ends at
		// ContextTutorials.COUNT.
		Assert.Equal(0, tutorial.activeMiniTutorial);

		// Starting battle tutorial 4 at step 1 needs the top bar with its building info hidden and
		// a disabled main menu controller with an empty building button array.
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(1, t => t.buildingInfo.gameObject.SetActive(false));
		TestGame.Make<MainMenuController>(1, m => { m.enabled = false; m.buildingButtons = new BuildingButton[0]; });
		tutorial.StartMainMenuBattleTutorial(4, 1);
		tutorial.stepId = 99;
		tutorial.GoToNextStepBattle();
		Assert.Equal(0, tutorial.activeBattleTutorial);

		tutorial.StartDefenseTut();
		tutorial.stepId = 99;
		tutorial.GoToNextStepContext();
		Assert.Equal(ContextTutorials.COUNT, tutorial.activeContextTutorial);
		// Even when ended through a missing step, "defense" is recorded among the player's seen
		// context tutorials.
		Assert.Contains("defense", PlayerManager.Instance.player.contextTutorials);
	}

	/// <summary>
	/// DelayedCall keeps only one pending call: a second call replaces the first, and
	/// CancelDelayedCall drops whatever is pending.
	/// </summary>
	[Fact]
	public void ANewDelayedCallOfTheTutorialReplacesThePendingOneAndACancelledOneNeverRuns()
	{
		TestGame.BootPastTutorial();
		TutorialManager tutorial = TutorialManager.instance;
		List<string> ran = new List<string>();
		tutorial.DelayedCall(() => ran.Add("first"), 0.2f);
		tutorial.DelayedCall(() => ran.Add("second"), 0.2f);
		// Both calls use 0.2 s; when the list first gets an entry, only "second" has run.
		TestGame.Run(() => ran.Count > 0);
		tutorial.DelayedCall(() => ran.Add("third"), 0.2f);
		tutorial.CancelDelayedCall();
		// Waiting 0.5 s, well past the 0.2 s delay of "third", shows the cancelled call never
		// fires and the list stays { "second" }.
		float end = Time.time + 0.5f;
		TestGame.Run(() => Time.time > end);
		Assert.Equal(new[] { "second" }, ran);
	}

	/// <summary>
	/// Moves an unwalkable in editor mode and checks that it keeps its own tile while the target is
	/// held, then moves its claim once it reaches a free tile.
	/// </summary>
	[Fact]
	public void AnUnwalkableMovedInTheEditorOntoAHeldTileKeepsItsOwnTileUntilItReachesAFreeOne()
	{
		TestGame.BootPastTutorial();
		GridControl grid = new GameObject("grid").AddComponent<GridControl>();
		grid.InitObjects();
		// IN_PLAY_MODE is static; false puts the grid in editor mode, and the finally block sets
		// it back to true so later tests start in play mode.
		GlobalVariables.IN_PLAY_MODE = false;
		try
		{
			GameObject wall = new GameObject("wall");
			wall.transform.position = new Vector3(3f, 0f, 3f);
			UnwalkableControl unwalkable = wall.AddComponent<UnwalkableControl>();
			// One frame lets the wall claim the tile under it; gridIDs is indexed [layer, x, z],
			// so (3, 0, 3) lands at [0, 3, 3].
			StandIn.EngineLoop.RunFrame();
			Assert.Equal(unwalkable.ID, grid.gridIDs[0, 3, 3]);
			// Tile (4, 4) is marked held by id 5, so the next move has no free tile to take.
			grid.gridIDs[0, 4, 4] = 5;

			// After two frames on the held tile, the wall still owns (3, 3) and id 5 is left
			// untouched.
			wall.transform.position = new Vector3(4f, 0f, 4f);
			StandIn.EngineLoop.RunFrames(2);
			Assert.Equal(unwalkable.ID, grid.gridIDs[0, 3, 3]);
			Assert.Equal(5, grid.gridIDs[0, 4, 4]);

			// On the free tile (5, 5) the claim moves: (3, 3) drops back to 0 and (5, 5) takes the
			// wall's ID.
			wall.transform.position = new Vector3(5f, 0f, 5f);
			StandIn.EngineLoop.RunFrame();
			Assert.Equal(0, grid.gridIDs[0, 3, 3]);
			Assert.Equal(unwalkable.ID, grid.gridIDs[0, 5, 5]);
		}
		finally
		{
			GlobalVariables.IN_PLAY_MODE = true;
		}
	}

	/// <summary>
	/// Loads level 1's scenario into a bare battle scene, builds a titan from the player's model
	/// next to the level's mortar, and checks one melee hit against the stats both were given.
	/// </summary>
	[Fact]
	public void ATitanOfThePlayersModelHitsATurretOfTheLevelsGridForTheMeleeDamageOfItsStats()
	{
		TestGame.BootPastTutorial();
		// Both are statics read by the scenario load; SELECTED_TITANS starts from null here.
		UIAndCreationControl.CURRENT_LOADED_LEVEL = "1";
		GlobalVariables.SELECTED_TITANS = null;
		BattleScene();

		// The grid is set up before the scenario fills it; initSetStatsToAllObjects then gives
		// each placed object its stats, which gives the mortar at [0, 16, 115] an armour of 200.
		GridControl.instance.InitObjects();
		SaveLoadManager.loadScenarioXml(UIAndCreationControl.CURRENT_LOADED_LEVEL);
		SetStatsManager.instance.initSetStatsToAllObjects();

		GameObject turret = GridControl.instance.gridGameObjects[0, 16, 115];
		StatsControl turretStats = turret.GetComponent<StatsControl>();
		Assert.Equal(ObjectID.MORTAR_ID, turret.GetComponent<ObjectID>().myID);
		Assert.Equal(200f, turretStats.armor);

		Titan titan = PlayerManager.Instance.player.completedTitans["1"];
		// The titan prefab carries the pilot and tank animation components, a dust particle child
		// and an energy shield child, and is tagged TANK_ID before being copied to (16, 0, 114),
		// one tile short of the mortar's z of 115.
		GameObject prefab = BattlePrefab("titan", typeof(TitansPilotComponent), typeof(TitanTankAnimationControl));
		new GameObject("Pfb_FX_Dust_Loop").AddComponent<ParticleSystem>().transform.SetParent(prefab.transform);
		new GameObject("FX_Energy_Shield").transform.SetParent(prefab.transform);
		prefab.GetComponent<ObjectID>().myID = ObjectID.TANK_ID;
		GameObject titanObject = UnityEngine.Object.Instantiate(prefab, new Vector3(16, 0, 114), Quaternion.identity);
		titanObject.GetComponent<ObjectID>().titanClass = titan;
		// prepareArmsForTitan then setStatsToThisTitan give the copy the arms and stats of the
		// player's titan 1.
		SetStatsManager.instance.prepareArmsForTitan(titanObject, titan);
		SetStatsManager.instance.setStatsToThisTitan(titanObject.GetComponent<StatsControl>(), titan, false);
		BattleComponent battle = titanObject.GetComponent<BattleComponent>();

		battle.attackMelee(turret.transform);
		TestGame.Run(() => turretStats.getCurrentArmor() < 200f);

		// One hit takes meleeDamage times melee_cadency: for example damage 20 at cadency 1.5
		// leaves 200 - 30 = 170, compared to three decimals.
		float damage = titan.stats.meleeDamage * titan.baseStatsByClass.melee_cadency;
		Assert.Equal(200f - damage, turretStats.getCurrentArmor(), 3);
	}

	/// <summary>
	/// Wires the auto-battle control to bare labels and a refill button, presses refill, and checks
	/// both the local credits and the server's record after autobattle_buy.
	/// </summary>
	[Fact]
	public void RefillingTheAutoBattlePointsTakesTheirPriceInCreditsAndSendsAutobattleBuy()
	{
		TestGame.BootPastTutorial();
		Sound(new GameObject("Main Camera"));
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(0);
		Player player = PlayerManager.Instance.player;
		player.autoBattleTs = Utils.GetTimestamp();
		AutoBattleControl control = new GameObject("autoBattle").AddComponent<AutoBattleControl>();
		Text points = new GameObject("points").AddComponent<Text>();
		// ManageSelectTeamButtons gets the points label, refill button and credits and time labels
		// that RefillPressed updates; the titan list is empty and the other two arguments null.
		control.ManageSelectTeamButtons(null, points, new GameObject("refill").AddComponent<AutBattlePointsRefillButton>(), new GameObject("credits").AddComponent<Text>(), new GameObject("time").AddComponent<Text>(), new List<Titan>(), null);

		control.RefillPressed();

		// The refill's price leaves 45 credits at once; the points label shows 3 only after frames
		// run, and the server holds the same 45.
		Assert.Equal(45, player.GetCredits());
		TestGame.Run(() => points.text == "3");
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "autobattle_buy"));
		Assert.Equal(45, (int)TestGame.ServerPlayer.CopyState()["resources"]["c"]);
	}

	/// <summary>
	/// Builds the defense evolution popup from a single defense template, adds one point to the
	/// canon's first upgrade, sends it, then resets the points twice: once with enough credits and
	/// once without.
	/// </summary>
	[Fact]
	public void APointAddedToATurretsEvolutionIsSpentAndSentWhenThePopupClosesAndThePointsAreGivenBackForCredits()
	{
		TestGame.BootPastTutorial();
		TopBar();
		PvPTests.MakeSoundAndPopups();
		// The template is parented under this inactive holder so it never wakes; Init copies it
		// under rootDefenses, and the first UIDefense found there is the canon's.
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		DefenseEvolutionController popup = TestGame.Make<DefenseEvolutionController>(0);
		popup.upgradePanel = TestGame.Make<UIDefenseUpgradePanel>(0);
		// The panel and popup point at each other, so AddPointPressed on the panel reaches the
		// popup's data.
		popup.upgradePanel.controller = popup;
		popup.defensePrefab = TestGame.Make<UIDefense>(0).gameObject;
		popup.defensePrefab.AddComponent<Toggle>();
		UIDefenseUpgrade upgrade = TestGame.Make<UIDefenseUpgrade>(0);
		upgrade.gameObject.AddComponent<Toggle>();
		upgrade.transform.SetParent(popup.defensePrefab.transform);
		popup.defensePrefab.GetComponent<UIDefense>().upgrades = new[] { upgrade };
		popup.defensePrefab.transform.SetParent(_prefabs.transform);
		popup.Init();
		UIDefense canon = popup.rootDefenses.GetComponentInChildren<UIDefense>();

		// Selecting the upgrade then adding a point raises evos[0] to 1 and takes one of the three
		// points: the label goes from 3/3 to 2/3.
		canon.upgrades[0].Pressed();
		popup.upgradePanel.AddPointPressed();

		Assert.Equal(1, PlayerManager.Instance.player.defenses["canon"].evos[0]);
		Assert.Equal("2/3", popup.lblPoints.text);
		// The point stays local until SendDefensesUpgradeCommand sends defense_upgrade, after
		// which the server's canon array holds 1 at index 0.
		popup.SendDefensesUpgradeCommand();
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "defense_upgrade"));
		Assert.Equal(1, (int)TestGame.ServerPlayer.CopyState()["buildings"]["defense"]["defenses"]["canon"][0]);

		// reset_points_credits: 10
		popup.ResetPointsPressed();
		// The reset gives the point back (evos[0] 0, label 3/3) and leaves 40 credits after its
		// price of 10; defense_buy brings the server to the same evos and credits.
		Assert.Equal(0, PlayerManager.Instance.player.defenses["canon"].evos[0]);
		Assert.Equal("3/3", popup.lblPoints.text);
		Assert.Equal(40, PlayerManager.Instance.player.GetCredits());
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "defense_buy"));
		Assert.Equal(0, (int)TestGame.ServerPlayer.CopyState()["buildings"]["defense"]["defenses"]["canon"][0]);
		Assert.Equal(40, (int)TestGame.ServerPlayer.CopyState()["resources"]["c"]);
		// Taking 35 more leaves 5, below the reset's price, so the second reset opens the store
		// popup and the credits stay at 5.
		PlayerManager.Instance.player.RemoveResources(0, 0, 35, "test", "defense");
		popup.ResetPointsPressed();
		Assert.True(PopupManager.Instance.popupStore.gameObject.activeSelf);
		Assert.Equal(5, PlayerManager.Instance.player.GetCredits());
	}

	[Fact]
	public void ANewPlayersDefenseTutorialRunsToItsEndWhichSendsTutorialEndAndTheNextStartKeepsItSeen()
	{
		// A new player has a defense building and has seen no context tutorial, so the main menu's start starts the defense one.
		string data = TestGame.BootPastTutorial();
		// The test relies on the boot's player having a defense building above level 0 and no
		// "defense" entry yet.
		Player player = PlayerManager.Instance.player;
		Assert.True(player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel > 0);
		Assert.DoesNotContain("defense", player.contextTutorials);
		TutorialManager tutorial = TutorialManager.instance;
		tutorial.StartDefenseTut();
		// The defense tutorial has a single tap step: one click ends it, closes the pilot popup
		// and puts activeContextTutorial at COUNT.
		Assert.True(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		tutorial.blocker.transform.Find("Button").GetComponent<Button>().onClick.Invoke();

		Assert.Equal(ContextTutorials.COUNT, tutorial.activeContextTutorial);
		Assert.False(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "tutorial_end" && (string)c["tutorial"] == "defense"));
		// Booting again from the same data folder reloads the player from the server, so "defense"
		// being there shows tutorial_end was kept.
		TestGame.Boot(data);
		Assert.Contains("defense", PlayerManager.Instance.player.contextTutorials);
	}

	/// <summary>
	/// Starting battle tutorial 4 at step 1 reaches a checkpoint, which goes to the server as
	/// funnel_checkpoint with id 2 and is stored under funnels.checkpoint.
	/// </summary>
	[Fact]
	public void TheStepOfABattleTutorialThatIsACheckpointRecordsItWithFunnelCheckpoint()
	{
		TestGame.BootPastTutorial();
		TutorialManager tutorial = TutorialManager.instance;
		// As in the missing-step test, the tutorial's canvas needs a Canvas component before a
		// battle tutorial starts.
		tutorial.canvas = new GameObject("TutorialCanvas");
		tutorial.canvas.AddComponent<Canvas>();

		tutorial.StartMainMenuBattleTutorial(4, 1);

		Assert.True(tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "funnel_checkpoint" && (int)c["id"] == 2));
		Assert.Equal(2, (int)TestGame.ServerPlayer.CopyState()["funnels"]["checkpoint"]);
	}

	[Fact]
	public void APvEAttackFromTheRadarMapTakesTheRuinsCostSendsPveStartAndTheBattleRunsToTheDoorsFallAndSendsPveEnd()
	{
		// An alliance war's battle earlier in the session left its taller grid and far door (GridControl.Awake).
		GridControl.WORLD_HEIGHT = 400;
		// Both are statics set before the boot, so the battle scene starts from these leftovers
		// and the run shows the level's own door is used.
		GridControl.DOORS_POSITION = new int[] { 16, 399 };
		string data = TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		Titan titan = player.completedTitans["1"];
		// A value of 0 marks level 1 as cleared without its medal, which keeps battle tutorial 01
		// from starting.
		player.availablePveMaps[PVEMode.NORMAL][1] = 0;
		SingleMapController map = RadarMap();
		RuinInfo ruin = Level1Ruin();
		// Picking the ruin then the battle button pays the level's titanium cost at once, before
		// the scene changes: for example 500 - 20 = 480.
		map.ButtonPressed(ruin);
		map.BattlePressed();
		Assert.Equal(500 - ruin.cost_titanium, player.GetTitanium());
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		// pve_start names the team by titan uid as numbers, here titan 1, and the server's
		// titanium already matches the paid amount.
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_start" && (int)c["titans"][0] == 1));
		Assert.Equal(player.GetTitanium(), (int)TestGame.ServerPlayer.CopyState()["resources"]["t"]);

		// Dropped two tiles short of the mortar, the titan breaks it, walks to the door and breaks it, hit by the mortar's shots.
		PlayScene();
		// From here the battle runs with no further input until pve_end reaches the server.
		StatsControl deployed = Deploy(16, 113).GetComponent<StatsControl>();
		EndSequenceManager end = EndSequenceManager.instance;
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_end"));
		JsonNode sent = TestGame.ServerPlayer.Commands.Last(c => (string)c["cmd"] == "pve_end");
		Assert.True((bool)sent["win"]);
		// The sent armour is the titan's remaining armour rounded as Mathf.RoundToInt does (e.g.
		// 812.6 to 813); it must lie strictly between 0 and the titan's full armour.
		Assert.Equal(Mathf.RoundToInt(deployed.getCurrentArmor()), (int)sent["titans"]["1"]);
		Assert.InRange((int)sent["titans"]["1"], 1, (int)titan.stats.armor - 1);
		// The mortar down, the level is cleared with its medal. Three taps on the end screen (LateUpdate turns each into
		// GoToNextStep): the full clear's reward table, the replay's, then the xp and home.
		Assert.Equal(1, player.availablePveMaps[PVEMode.NORMAL][1]);
		for (int tap = 0; tap < 3; tap++)
		{
			// Each tap waits for the collect button, since the end screen only takes the next tap
			// once it shows.
			TestGame.Run(() => end.collectButton.activeSelf);
			TapEndScreen();
		}
		// Locally the titanium and xp take both level 1's ANY_OTHER reward and its FOR_100_PERCENT
		// medal reward; the mortar also counts once in the player's goals.
		MapRewards reward = GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][1], medal = GameDataManager.Instance.mapRewardsData[MapRewardsType.FOR_100_PERCENT][1];
		Assert.Equal(500 - ruin.cost_titanium + reward.t + medal.t, player.GetTitanium());
		Assert.Equal(reward.player_xp + medal.player_xp, player.xp);
		Assert.Equal(1, player.goals.goalsData.GetNumDestroyedTurrets("mortar"));
		TestGame.Run(() => TestGame.Scene == "MainMenuScene");
		// The next start: the win's rewards, xp and progress; pve_end names no medal, so not the full clear's.
		TestGame.Boot(data);
		// Reloaded, titanium and player xp carry only the ANY_OTHER reward, the pilot gains that
		// reward's xp, and level 1 is back at 0.
		Player next = PlayerManager.Instance.player;
		Assert.Equal(500 - ruin.cost_titanium + reward.t, next.GetTitanium());
		Assert.Equal(reward.player_xp, next.xp);
		Assert.Equal(reward.xp, next.completedTitans["1"].pilot.xp);
		Assert.Equal(0, next.availablePveMaps[PVEMode.NORMAL][1]);
	}

	/// <summary>
	/// A player who has never cleared level 1 goes from the radar map into the battle with battle
	/// tutorial 01, clears it with two end-screen taps, and on the next start can replay it with no
	/// tutorial.
	/// </summary>
	[Fact]
	public void ANewPlayersFirstClearOfLevel1FromTheMapRunsBattleTutorial01FromTheDropToTheDoorsFallAndTheNextStartHasTheLevelWonWithNoTutorialOnAReplay()
	{
		string data = TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		// No key for level 1 means it was never cleared, which is what sends this run through
		// battle tutorial 01.
		Assert.False(player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1));
		SingleMapController map = RadarMap();
		RuinInfo ruin = Level1Ruin();
		map.ButtonPressed(ruin);
		map.BattlePressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		PlayScene();

		// The intro's end starts battle tutorial 01: its dialog goes on by itself, then the drop on its tile, then a tap on the door's tile.
		TutorialManager tutorial = TutorialManager.instance;
		// Step 1's dialog shows and then closes by itself as the tutorial reaches step 2, with no
		// tap from the test.
		TestGame.Run(() => tutorial.activeBattleTutorial == 1 && tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		TestGame.Run(() => tutorial.stepId == 2 && !tutorial.pilotPopupNewsControl.gameObject.activeSelf);
		// The drop on the tutorial's tile (16, 113) moves it to step 3; the tap on (16, 119), the
		// door's tile, moves it to step 4.
		Deploy(16, 113);
		TestGame.Run(() => tutorial.stepId == 3);
		MoveTargetControl.instance.updateTap(16, 119);
		TestGame.Run(() => tutorial.stepId == 4);

		// The titan walks to the door and breaks it; the battle's end ends the tutorial.
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_end"));
		Assert.True((bool)TestGame.ServerPlayer.Commands.Last(c => (string)c["cmd"] == "pve_end")["win"]);
		// With the win sent, activeBattleTutorial is back at 0.
		Assert.Equal(0, tutorial.activeBattleTutorial);
		// The first clear's end screen takes two taps, one fewer than the medal clear in the test
		// above.
		for (int tap = 0; tap < 2; tap++)
		{
			TestGame.Run(() => EndSequenceManager.instance.collectButton.activeSelf);
			TapEndScreen();
		}
		// Titanium gains level 1's FIRST_TIME reward, and the reload below shows the server
		// granted the same amount.
		MapRewards reward = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][1];
		Assert.Equal(500 - ruin.cost_titanium + reward.t, player.GetTitanium());
		TestGame.Run(() => TestGame.Scene == "MainMenuScene");

		// The next start has the level won and the first clear's rewards; a replay starts no tutorial.
		TestGame.Boot(data);
		Assert.True(PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1));
		Assert.Equal(500 - ruin.cost_titanium + reward.t, PlayerManager.Instance.player.GetTitanium());
		map = RadarMap();
		map.ButtonPressed(Level1Ruin());
		map.BattlePressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		PlayScene();
		// Waiting until the titan buttons are deploying gives the intro's end time to start a
		// tutorial before checking that none did.
		TestGame.Run(() => TitanSelectButtonsManager.instance.deployingTitan);
		Assert.Equal(0, TutorialManager.instance.activeBattleTutorial);
	}

	[Fact]
	public void TwoTitansPickedInTheSelectTeamPopupThatTheMapOpensGoIntoTheBattleAsTwoModelsOfTheirOwnAndBothEndInPveEnd()
	{
		// A second tank and a second pilot in it, in the player's state.
		string data = TestGame.BootPastTutorial();
		// UpdateState writes straight into the server's state: pieces 5 to 8 form tank titan 2
		// (body, legs and two melee arms), with a pilot in it; the boot below loads them.
		TestGame.ServerPlayer.UpdateState(s =>
		{
			string[] parts = { "body", "legs", "arm_melee", "arm_melee" };
			for (int i = 0; i < 4; i++)
				s["pieces"][(5 + i).ToString()] = JsonNode.Parse("{\"class\": \"tank\", \"part\": \"" + parts[i] + "\", \"cat\": \"basic\", \"mod\": \"x\", \"rarity\": \"poor\", \"titan\": \"2\"}");
			s["titans"]["2"] = JsonNode.Parse("{\"body\": \"5\", \"legs\": \"6\", \"arml\": \"7\", \"armr\": \"8\", \"xp\": 1}");
			s["pilots"]["richy"] = JsonNode.Parse("{\"titan\": \"2\", \"xp\": 0, \"medals\": 1, \"skills\": {}}");
		});
		TestGame.Boot(data);
		// Level 1 marked cleared without its medal, so no battle tutorial starts.
		PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL][1] = 0;
		SingleMapController map = RadarMap();

		// Past the tutorial levels the map's battle button opens the select-team popup (NewUI/PopupSelectTeam).
		map.StartSelectTeamPopup(Level1Ruin());
		SelectTeamPopupControl_NEW popup = map.selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW>();
		// Pressing every titan icon in the hangar grid picks both titans, so pve_start carries two
		// uids.
		foreach (TitanSelectTeamPopupControl_NEW icon in popup.gridTitansFromHangar.GetComponentsInChildren<TitanSelectTeamPopupControl_NEW>())
			icon.TitanPressed();
		popup.AttackPressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_start" && c["titans"].AsArray().Count == 2));

		PlayScene();
		GameObject first = Deploy(16, 113);
		// The second titan button selects the other titan; dropped at (12, 113), four tiles beside
		// the first, it must be a separate object.
		TitanSelectButtonsManager.instance.buttonsTitans[1].GetComponent<UITitanButton>().OnClick();
		GameObject second = Deploy(12, 113);
		Assert.NotSame(first, second);
		// Sorting the uids keeps the check independent of which button held which titan; pve_end's
		// titans object has one key per deployed titan.
		Assert.Equal(new[] { "1", "2" }, new[] { first, second }.Select(t => t.GetComponent<ObjectID>().titanClass.uid).OrderBy(u => u));
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_end"));
		JsonNode sent = TestGame.ServerPlayer.Commands.Last(c => (string)c["cmd"] == "pve_end");
		Assert.True((bool)sent["win"]);
		Assert.Equal(new[] { "1", "2" }, sent["titans"].AsObject().Select(t => t.Key).OrderBy(u => u));
	}

	/// <summary>
	/// Deploys titan 1 on level 1, answers yes to the pause popup's retreat question, and checks
	/// the armour kept locally, in pve_end and in the server's state.
	/// </summary>
	[Fact]
	public void ARetreatFromAPvEBattleLosesTheRetreatShareOfTheTitansArmourAndSendsPveEndWithWinFalse()
	{
		TestGame.BootPastTutorial();
		Titan titan = PlayerManager.Instance.player.completedTitans["1"];
		AttackLevel1(titan);
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		PlayScene();
		StatsControl deployed = Deploy(16, 113).GetComponent<StatsControl>();
		float armor = deployed.getCurrentArmor();

		// The pause popup's "yes" to the retreat question.
		TestGame.Make<UIYesNoPopupPauseButtonControl>(0, b => b.yes = true).OnClick();

		// The retreat keeps armor times RETREAT_ARMOR: for example 800 times 0.75 keeps 600, sent
		// rounded with win false and retreat true.
		float left = armor * GameDataManager.Instance.GetGlobal(GLOBAL.RETREAT_ARMOR).AsFloat;
		Assert.Equal(left, deployed.getCurrentArmor(), 3);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_end" && !(bool)c["win"] && (bool)c["retreat"] && (int)c["titans"]["1"] == Mathf.RoundToInt(left)));
		Assert.Equal(Mathf.RoundToInt(left), (int)TestGame.ServerPlayer.CopyState()["titans"]["1"]["armor"]);
	}

	/// <summary>
	/// With auto-battle unlocked, the select-team popup's auto-battle button plays level 1 without
	/// a fight; the outcome comes from the last roll step of the auto-battle config.
	/// </summary>
	[Fact]
	public void AnAutoBattleRollsTheLevelFromTheAutobattleConfigAndTheTeamsPowerGivesTheRewardsAndSendsPveAutobattle()
	{
		TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		Titan titan = player.completedTitans["1"];
		// Unlocked by an earlier level-up reward.
		player.autoBattleUnlocked = true;
		SelectTeamPopupControl_NEW popup = OpenLevel1(titan);
		popup.AutobattlePressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");
		PlayScene();

		// The team's power against the level's difficulty lands past the config's last roll step: a sure win with a tenth of the armour lost.
		AutoBattleRollData roll = GameDataManager.Instance.newAutoBattleData.rollData.Last();
		// pve_autobattle names the team by uid, here titan 1, and the end sequence is marked as a
		// win.
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pve_autobattle" && (int)c["titans"][0] == 1));
		Assert.True(EndSequenceManager.instance._win);
		// Armour after the roll is full armour less round(full times armorMin), clamped to between
		// 0 and full: for example 1000 with armorMin 0.25 gives 1000 - 250 = 750.
		Assert.Equal(Mathf.Clamp(titan.stats.armor - Mathf.RoundToInt(titan.stats.armor * roll.armorMin), 0, titan.stats.armor), titan.armor);
		// One tap collects the reward: titanium reaches 500 plus level 1's ANY_OTHER titanium.
		TapEndScreen();
		TestGame.Run(() => player.GetTitanium() == 500 + GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][1].t);
	}

	/// <summary>
	/// Attacks an opponent's saved defense map from the PvP screen, deploys a titan against its
	/// canon, ends the battle as a win, and checks what is stolen, posted, sent and stored.
	/// </summary>
	[Fact]
	public void APvPAttackOnAnotherPlayersMapSendsPvpStartAndItsWinPostsTheResultAndSendsPvpEndAttackerWithTheTrophies()
	{
		TestGame.BootPastTutorial();
		// The opponent is the id the first boot's connection holds; its map is stored under that
		// id as a number, with its canon at (10, 22) and one slot.
		string opponent = ConnectionManager.userID;
		// The opponent's defense map as its defense editor saved it (POST player/map): its canon before the slot.
		BattleRoutes.Maps[int.Parse(opponent)] = "{\"grid\": [{\"x\": 10, \"z\": 22, \"id\": 4}], \"slots\": [{\"w\": 15, \"h\": 6, \"x\": 8, \"z\": 24}], \"obstacles\": []}";
		// A spare piece and an artifact the opponent holds, for the winner to steal.
		TestGame.ServerPlayer.UpdateState(st =>
		{
			// Piece 5 and one poor artifact are written into the server's state before the second
			// boot loads it.
			st["pieces"]["5"] = new System.Text.Json.Nodes.JsonObject { ["class"] = "tank", ["part"] = "body", ["cat"] = "basic", ["mod"] = "x", ["rarity"] = "poor" };
			st["artifacts"]["poor"] = 1;
		});
		TestGame.BootPastTutorial();
		Player player = PlayerManager.Instance.player;
		MenuScene();
		// Three opponent colonies are given; once the connected panel shows, the one whose map
		// data names the opponent's id is attacked.
		PVPManager pvp = TestGame.Make<PVPManager>(1, m => m.oponentColonies = new[] { TestGame.Make<PVPOponentColony>(), TestGame.Make<PVPOponentColony>(), TestGame.Make<PVPOponentColony>() });
		pvp.Open();
		TestGame.Run(() => pvp.connectedPanel.activeSelf);
		pvp.oponentColonies.Single(c => c.mapData != null && c.mapData["player"].Value == opponent).AttackPressed();
		TestGame.Run(() => TestGame.Scene == "BattleEditor");

		PlayScene();
		TestGame.Run(() => GridControl.instance.doorObject != null);
		SelectTeamPopupControl_NEW popup = SelectTeam();
		// The popup gets no ruin and the PvP level's maxTitans; AttackPressedPvP sends pvp_start
		// and puts a stored_pvp key in PlayerPrefs while the battle runs.
		popup.Init(null, new GameObject[0], false, GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].maxTitans);
		popup.gridTitansFromHangar.GetComponentInChildren<TitanSelectTeamPopupControl_NEW>().TitanPressed();
		popup.AttackPressedPvP();
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_start"));
		Assert.True(PlayerPrefs.HasKey("stored_pvp"));
		// Dropped at (10, 20), two tiles short of the canon at (10, 22); the test only waits for
		// the canon's armour to fall below full.
		BattleComponent deployed = Deploy(10, 20).GetComponent<BattleComponent>();
		StatsControl canon = GridControl.instance.gridGameObjects[0, 10, 22].GetComponent<StatsControl>();
		deployed.attackMelee(canon.transform);
		TestGame.Run(() => canon.getCurrentArmor() < canon.armor);
		// As the door's fall would, after the titan's first hit.
		EndSequenceManager.instance.StartEndSequence(true);

		// The win sends pvp_end_attacker naming the defender's id, the stolen piece 5 and one poor
		// artifact, and posts result=win to pvp/result.
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "pvp_end_attacker" && (bool)c["win"] && (int)c["defender"] == int.Parse(opponent) && c["pieces"].AsObject().ContainsKey("5") && (int)c["artifacts"]["poor"] == 1));
		TestGame.Run(() => TestGame.ServerPlayer.Requests.Any(r => r.Path == "pvp/result" && r.Fields["result"] == "win"));
		// Once the result is posted the stored_pvp key is gone, the player holds the poor
		// artifact, and the trophies equal the bet's win value.
		Assert.False(PlayerPrefs.HasKey("stored_pvp"));
		Assert.Equal(1, player.artifacts["poor"]);
		TestGame.Run(() => player.trophies == GlobalVariables.PvP.TROFIEZ_BET.win);
		// A tap on the end screen shows the reward table, which adds the stolen resources.
		TestGame.Run(() => EndSequenceManager.instance.collectButton.activeSelf);
		TapEndScreen();
		// The reward table adds GlobalVariables.PvP.T titanium to the starting 500, and the
		// server's state agrees on titanium and artifact.
		TestGame.Run(() => player.GetTitanium() == 500 + GlobalVariables.PvP.T);
		Assert.Equal(player.GetTitanium(), (int)TestGame.ServerPlayer.CopyState()["resources"]["t"]);
		Assert.Equal(1, (int)TestGame.ServerPlayer.CopyState()["artifacts"]["poor"]);
	}

	/// <summary>
	/// Builds the defense editor, places the player's titan as a defender and a canon, saves the
	/// map, and on the next start checks that the player's map hash matches the saved text.
	/// </summary>
	[Fact]
	public void TheDefenseEditorLaysOutTheMapAPlacedTitanDefendsAndTheSavedMapHoldsItAndATurret()
	{
		string data = TestGame.BootPastTutorial();
		DefenseEditorManager editor = DefenseEditor();
		// The defense building's level gives the editor exactly one slot.
		Assert.Single(ObjectCreationManager.instance.slotsObjects);

		// A turret's icon left selected when the titan button is pressed.
		DefensesBottomPanel.instance.iconsControls[0].OnClick();
		PickTitanToDeploy();
		// Tile (15, 103) places the picked titan as a defender: it becomes the only entry of
		// titansDefenders, goes out in titans_defending, and the server locks it under
		// titans_defense.
		TapGround(15, 103);
		Assert.Equal(new[] { "1" }, PlayerManager.Instance.player.titansDefenders);
		TestGame.Run(() => TestGame.ServerPlayer.Commands.Any(c => (string)c["cmd"] == "titans_defending" && c["titans"].AsArray().Single().GetValue<int>() == 1));
		Assert.Equal("1", (string)TestGame.ServerPlayer.CopyState()["locked"]["titans_defense"][0]);
		// Selecting the turret icon again and tapping (10, 101) places a canon there.
		DefensesBottomPanel.instance.iconsControls[0].OnClick();
		TapGround(10, 101);
		bool saved = false;
		// SaveScenario calls back once saved; by then the map text is on the server under the
		// player's id and the same text is in PlayerPrefs.
		editor.SaveScenario(() => saved = true);

		TestGame.Run(() => saved);
		string map = BattleRoutes.Maps[TestGame.ServerPlayer.Id];
		// The slot is saved at z 100; the grid holds the canon at (10, 101) with its id and the
		// titan at (15, 103) with TITAN_5_ID and an ai value of 10001.
		Assert.Equal(100, SimpleJSON.JSON.Parse(map)["slots"][0]["z"].AsInt);
		Assert.Equal(map, PlayerPrefs.GetString(SaveLoadManager.DEFENCE_EDITOR_SAVE_NAME));
		SimpleJSON.JSONArray grid = SimpleJSON.JSON.Parse(map)["grid"].AsArray;
		Assert.Contains(grid, e => e["x"].AsInt == 10 && e["z"].AsInt == 101 && e["id"].AsInt == DefenseEditorManager.getDefenseIDBasedOnName("canon"));
		Assert.Contains(grid, e => e["x"].AsInt == 15 && e["z"].AsInt == 103 && e["id"].AsInt == Tools.TITAN_5_ID && e["ai"].AsInt == 10001);
		// Placing the canon brought the turret icon's count down to 0.
		Assert.Equal(0, DefensesBottomPanel.instance.iconsControls[0].number);
		// The next start: the player's settings name the saved map by its hash, as the alliance's members list does.
		TestGame.Boot(data);
		// AllianceMainController keeps its player in a private field, read through reflection once
		// it is set; its mapHash must be ServerState.Hash of the map's UTF-8 bytes.
		AllianceMainController alliance = AllianceTests.AllianceScene().controller;
		FieldInfo me = typeof(AllianceMainController).GetField("player", BindingFlags.NonPublic | BindingFlags.Instance);
		TestGame.Run(() => me.GetValue(alliance) != null);
		Assert.Equal(ServerState.Hash(System.Text.Encoding.UTF8.GetBytes(map)), ((AlliancePlayer)me.GetValue(alliance)).mapHash);
	}

	/// <summary>
	/// Inactive holder for every prefab and card template; each scene builder replaces it, and
	/// Prefab, BattlePrefab and Card read it, so one of those builders must run first.
	/// </summary>
	private static GameObject _prefabs;

	// The DefenseEditor scene's objects (MegaManagerDefense lays out the player's map on the defense building's level), until the scenario is built.
	private static DefenseEditorManager DefenseEditor()
	{
		// The new holder is inactive from the start, so nothing parented to it wakes.
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		new GameObject("MainRoot");
		GameObject scene = new GameObject("DefenseEditor");
		Sound(scene);
		scene.AddComponent<CameraControl>();
		scene.AddComponent<GridControl>().isDefenseEditor = true;
		scene.AddComponent<SetStatsManager>();
		scene.AddComponent<OptimizationManager>();
		scene.AddComponent<UIManager>().panelBack = new GameObject("panelBack");
		UIAndCreationControl ui = scene.AddComponent<UIAndCreationControl>();
		ui.slotPrefab = Prefab("slot", typeof(SlotControl));
		new GameObject("mesh02").transform.SetParent(ui.slotPrefab.transform);
		new GameObject("SlotTurretsTarget").transform.SetParent(ui.slotPrefab.transform);
		ObjectCreationManager objects = scene.AddComponent<ObjectCreationManager>();
		// Room for 24 object ids; only the door's slot is filled, and all four doors share that
		// one prefab.
		objects.objects = new GameObject[24];
		objects.objects[ObjectCreationManager.DOOR_ID] = BattlePrefab("door", typeof(DoorsControl));
		Child(objects.objects[ObjectCreationManager.DOOR_ID].transform, "AddtitionalColliders");
		objects.doors = Enumerable.Repeat(objects.objects[ObjectCreationManager.DOOR_ID], 4).ToArray();
		DefenseEditorManager editor = scene.AddComponent<DefenseEditorManager>();
		editor.btnDeployTitan = new GameObject("btnDeployTitan").AddComponent<Button>();
		// The deploy button is wired to TestTitanPressed, which is what PickTitanToDeploy's click
		// reaches.
		editor.btnDeployTitan.onClick.AddListener(editor.TestTitanPressed);
		// The select-team popup is loaded, set to deployTitan and closed until the titan button
		// opens it.
		editor.selectTitanPopup = SelectTeam();
		editor.selectTitanPopup.deployTitan = true;
		editor.selectTitanPopup.gameObject.SetActive(false);
		editor.newDefensesPopupControl = Closed<NewOptionsDefensePopup>();
		editor.defensesEvoPopup = Closed<DefenseEvolutionController>();
		editor.turretsPerSlotPrefab = TestGame.Make<UISlotTurretsControl>(0).gameObject;
		editor.turretsPerSlotPrefab.AddComponent<RectTransform>();
		editor.turretsPerSlotPrefab.transform.SetParent(_prefabs.transform);
		// The bottom panel gets a titan icon and one turret icon whose button has a Button, nested
		// under Scroll/Mask/Grid.
		TestGame.Make<DefensesBottomPanel>(0, p =>
		{
			p.titanButtonControl = TestGame.Make<DefenseIconControl>(0, c => c.titanIconButton = true);
			TestGame.Make<DefenseIconControl>(0, c => c.button.AddComponent<Button>()).transform.SetParent(Child(Child(Child(p.transform, "Scroll"), "Mask"), "Grid"));
		});
		scene.AddComponent<MegaManagerDefense>();
		// MegaManagerDefense lays the map out over frames; the builder returns only once
		// SCENARIO_INITIATED is set.
		TestGame.Run(() => DefenseEditorManager.SCENARIO_INITIATED);
		return editor;
	}

	// A tap on the ground's tile (x, z): DefenseEditorManager.Update hands it to its private Place, which only a touch reaches.
	private static void TapGround(int x, int z)
	{
		// Place is looked up by name and invoked on the editor's instance with the tile's x and z
		// as ints.
		typeof(DefenseEditorManager).GetMethod("Place", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DefenseEditorManager.instance, new object[] { x, z });
	}

	// The titan button opens the editor's select-team popup (deployTitan): the player's titan picked, then its deploy button.
	private static void PickTitanToDeploy()
	{
		// The click opens the popup; the first titan icon in the hangar grid is picked and deploy
		// pressed, which leaves the next ground tap to place it.
		DefenseEditorManager.instance.btnDeployTitan.onClick.Invoke();
		SelectTeamPopupControl_NEW popup = DefenseEditorManager.instance.selectTitanPopup;
		Assert.True(popup.gameObject.activeSelf);
		popup.gridTitansFromHangar.GetComponentInChildren<TitanSelectTeamPopupControl_NEW>().TitanPressed();
		popup.DeployPressed();
	}

	// The select-team popup opened on level 1 (cleared before without its medal, so its battle tutorial doesn't run), the titan picked and the attack pressed.
	private static RuinInfo AttackLevel1(Titan titan)
	{
		// Returns the ruin the popup holds in its static _sellectedRuinInfo after the attack.
		SelectTeamPopupControl_NEW popup = OpenLevel1(titan);
		popup.AttackPressed();
		return SelectTeamPopupControl_NEW._sellectedRuinInfo;
	}

	/// <summary>
	/// Marks level 1 cleared without its medal, builds the menu scene and the select-team popup for
	/// level 1, and picks the first titan icon; the caller presses attack or auto-battle.
	/// </summary>
	private static SelectTeamPopupControl_NEW OpenLevel1(Titan titan)
	{
		PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL][1] = 0;
		MenuScene();
		SelectTeamPopupControl_NEW popup = SelectTeam();
		popup.Init(Level1Ruin(), new GameObject[0]);
		popup.gridTitansFromHangar.GetComponentInChildren<TitanSelectTeamPopupControl_NEW>().TitanPressed();
		return popup;
	}

	// A tap on a tile of the deploy slot (TitanSelectButtonsManager.Deploy) once the titan buttons are up (the first one selected) drops the titan there.
	private static GameObject Deploy(int x, int z)
	{
		// Waits for the titan buttons to be deploying, invokes the private Deploy with the tile,
		// then finds the titan on the grid whose rounded x and z match; First throws if none
		// stands there. It then waits until the titan's ObjectID is no longer blocked before
		// returning its GameObject.
		TestGame.Run(() => TitanSelectButtonsManager.instance.deployingTitan);
		typeof(TitanSelectButtonsManager).GetMethod("Deploy", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TitanSelectButtonsManager.instance, new object[] { x, z });
		BattleObject deployed = ObjectCreationManager.ALL_TITANS_ON_GRID.First(t => Mathf.RoundToInt(t.transform.position.x) == x && Mathf.RoundToInt(t.transform.position.z) == z);
		TestGame.Run(() => !deployed.objectId.blocked);
		return deployed.obj;
	}

	// The radar map's controller as the RadarScene holds it, with the auto-battle control and the 3D canvas that its popup opens under; its Start, which lays the ruins out from the scene's art, is left out (disabled).
	private static SingleMapController RadarMap()
	{
		// The controller is disabled so its Start never runs; the 3D canvas, an empty list of
		// canvases to turn off and an Image on the battle button are given by hand.
		MenuScene();
		new GameObject("autoBattle").AddComponent<AutoBattleControl>();
		Canvas canvas = new GameObject("canvas3D").AddComponent<Canvas>();
		canvas.worldCamera = Camera.main;
		return TestGame.Make<SingleMapController>(0, m =>
		{
			m.enabled = false;
			m.canvas3D = canvas.gameObject;
			m.canvasesToTurnOff = new GameObject[0];
			m.btnBattle.gameObject.AddComponent<Image>();
		});
	}

	// Level 1's ruin as RuinInfo.Init sets it from the level's data, with its name label (RuinName).
	private static RuinInfo Level1Ruin()
	{
		// Level 1's NORMAL generator data supplies maxTitans and titaniumCost, which the tests
		// read back as cost_titanium.
		LevelGeneratorData level = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][1];
		return TestGame.Make<RuinInfo>(1, r => { r.levelId = 1; r.levelData = level; r.maxTitans = level.maxTitans; r.cost_titanium = level.titaniumCost; });
	}

	// The select-team popup as SingleMapController and UIManager load it (NewUI/PopupSelectTeam), under a 3D canvas.
	internal static SelectTeamPopupControl_NEW SelectTeam()
	{
		// Each call makes a fresh 3D canvas using the main camera, then instantiates the cached
		// NewUI/PopupSelectTeam resource under it.
		Canvas canvas = new GameObject("canvas3D").AddComponent<Canvas>();
		canvas.worldCamera = Camera.main;
		GameObject popup = ObjectsInstantiator.LoadObject(GenericSingleton<CachingLoader>.Instance.Load<GameObject>("NewUI/PopupSelectTeam"));
		popup.transform.SetParent(canvas.transform);
		return popup.GetComponent<SelectTeamPopupControl_NEW>();
	}

	/// <summary>
	/// Stands for one tap on the end screen: the private GoToNextStep coroutine is fetched through
	/// reflection, cast to IEnumerator and started on the manager, then two frames let it run.
	/// </summary>
	private static void TapEndScreen()
	{
		EndSequenceManager end = EndSequenceManager.instance;
		end.StartCoroutine((System.Collections.IEnumerator)typeof(EndSequenceManager).GetMethod("GoToNextStep", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(end, null));
		StandIn.EngineLoop.RunFrames(2);
	}

	// A reward card template of the end screen: the card under the holder that each reward clones.
	private static GameObject Card<T>(string name) where T : Component
	{
		// Each card sits under its own cardHolder child of the inactive prefab holder, so the
		// template itself never wakes.
		T card = TestGame.Make<T>(1, c => c.name = name);
		card.transform.SetParent(Child(_prefabs.transform, "cardHolder"));
		return card.gameObject;
	}

	// A skill button of the battle's skill panel, its widgets only (the titan it serves is set when it is deployed).
	private static GameObject SkillButton(string name)
	{
		UITitanSkillButton b = new GameObject(name).AddComponent<UITitanSkillButton>();
		// Every public field typed GameObject or of a UnityEngine.UI type gets a new object: a
		// bare GameObject, or one with that component added. The button goes under a new skills
		// parent, which is what is returned.
		foreach (FieldInfo f in typeof(UITitanSkillButton).GetFields().Where(f => f.FieldType == typeof(GameObject) || f.FieldType.Namespace == "UnityEngine.UI"))
			f.SetValue(b, f.FieldType == typeof(GameObject) ? (object)new GameObject(f.Name) : new GameObject(f.Name).AddComponent(f.FieldType));
		b.transform.SetParent(new GameObject("skills").transform);
		return b.transform.parent.gameObject;
	}

	// The main menu's camera, top bar and loading doors.
	private static void MenuScene()
	{
		// Tagged and given a Camera, this camera becomes Camera.main, which the canvases made
		// later use.
		Sound(new GameObject("Main Camera"));
		TopBar();
		LoadingDoors();
	}

	/// <summary>
	/// Sets a top bar on MegaManager with its goal button filled through TestGame.Fill, its
	/// notification text "0" and its building info hidden.
	/// </summary>
	private static void TopBar()
	{
		MegaManager.Instance.topBar = TestGame.Make<TopBarController>(0, t => { TestGame.Fill(t.goalButton, 0); t.goalButton.notificationText.text = "0"; t.buildingInfo.gameObject.SetActive(false); });
	}

	// The scenes' loading doors (UILoadingPanelControl finds its panel and doors by name).
	private static void LoadingDoors()
	{
		// The panel starts inactive, so UILoadingPanelControl's Awake waits until SetActive(true),
		// by which time the panel and both named doors exist.
		GameObject loading = new GameObject("UILoadingPanel");
		loading.SetActive(false);
		loading.AddComponent<RectTransform>();
		Transform panel = Child(loading.transform, "panel");
		foreach (string door in new[] { "DoorRight", "DoorLeft" })
			Child(panel, door).gameObject.AddComponent<RectTransform>();
		loading.AddComponent<UILoadingPanelControl>();
		loading.SetActive(true);
	}

	// BattleScene with the managers, panels and buttons that a battle in play mode reads.
	private static void PlayScene()
	{
		// Builds on BattleScene, so the later lines can read the instances it created
		// (MegaManagerBattle, UIAndCreationControl, EffectsManager, ObjectCreationManager,
		// GridControl).
		BattleScene();
		LoadingDoors();
		MegaManagerBattle.instance.retreatButton = new GameObject("retreat");
		TopBar();
		GameObject scene = MegaManagerBattle.instance.gameObject;
		scene.AddComponent<DropsManager>();
		// The info panels that the intro's end and the first drop show (none on level 1) and the titan buttons' titans are set at run time.
		TestGame.Make<IntroControl>(0, i => { i.gameObject.AddComponent<Camera>(); i.panelToShowOnFinish = null; });
		scene.AddComponent<OptimizationManager>();
		scene.AddComponent<SkillsManager>();
		scene.AddComponent<TaskManager>();
		// The slot prefab's mesh02 child gets a MeshFilter and MeshRenderer; the same slot prefab
		// also serves as the grid's back slot and the effects' slot flash.
		UIAndCreationControl.instance.slotPrefab.transform.Find("mesh02").gameObject.AddComponent<MeshFilter>().gameObject.AddComponent<MeshRenderer>();
		// One empty TextureHolder per EnviroTypes value, the same array used for both ground
		// texture fields.
		ObjectCreationManager.instance.groundTexturesHolder = ObjectCreationManager.instance.groundTexturesNormalHolder = Enum.GetValues(typeof(EnviroTypes)).Cast<EnviroTypes>().Select(e => new TextureHolder()).ToArray();
		GridControl.instance.backSlotPrefab = UIAndCreationControl.instance.slotPrefab;
		EffectsManager.instance.slotFlash = UIAndCreationControl.instance.slotPrefab;
		TestGame.Make<UIManager>(0, m =>
		{
			Child(m.canvas.transform, "TutBlocker");
			m.attackMeeleArrow = TestGame.Make<UIAttackMeeleArrowControl>(0, a => { Child(a.transform, "arrowRoot").gameObject.AddComponent<RectTransform>(); a.transform.SetParent(_prefabs.transform); }).gameObject;
			m.skillsPanelTitans = TestGame.Make<SkillsPanelOverTitansControl>(0).gameObject;
			m.floatingDamageNumber = TestGame.Make<UIFloatingDamageNumberControl>(0, c => c.gameObject.AddComponent<Text>()).gameObject;
			m.floatingDamageNumber.transform.SetParent(_prefabs.transform);
		});
		TestGame.Make<InfoBattlePanelManager>(0);
		TestGame.Make<PlayModeUIControl>(0, p => p.timerTextRectTransform.gameObject.AddComponent<Text>());
		TestGame.Make<TitanSelectButtonsManager>(0, m =>
		{
			m.panelInfotoShow = null;
			// Three titan buttons start with no titan, and three skill buttons are built from the
			// names listed.
			m.buttonsTitans = Enumerable.Range(0, 3).Select(i => TestGame.Make<UITitanButton>(0, b => b.myTitan = null).gameObject).ToArray();
			m.buttonsSkills = new[] { "skill_button01", "skill_button02", "skill_button" }.Select(SkillButton).ToArray();
		});
		TestGame.Make<MoveTargetControl>(0);
		TestGame.Make<UIBattlePauseButtonControl>(0, b => { b.gameObject.AddComponent<Button>(); b.gameObject.AddComponent<Image>(); });
		// One object serves as both the dust fall effect and the selection plane prefab, moved
		// under the inactive holder.
		EffectsManager.instance.dustFallFxPrefab = UIAndCreationControl.instance.selectionPlanePrefab = new GameObject("fx");
		EffectsManager.instance.dustFallFxPrefab.transform.SetParent(_prefabs.transform);
		TestGame.Make<EndSequenceManager>(1, e =>
		{
			e.textTrofiezWon.gameObject.AddComponent<Text>();
			e.homeButtonBase.AddComponent<BaseOrMapEndScreenButton>();
			// Three pilot cards, each under its own slot child of pilotsGrid, three new-skill
			// entries, and the resources and xp card templates; the resources card's three object
			// arrays share one two-object array.
			e.pilots = Enumerable.Range(0, 3).Select(i => TestGame.Make<UINewEndScreenPilot>(0, c => c.transform.SetParent(Child(e.pilotsGrid, "slot")))).ToArray();
			e.newSkills = Enumerable.Range(0, 3).Select(i => TestGame.Make<NewSkillEndScreen>(0)).ToArray();
			e.resources = Card<FullResourcesCard>("FullResources");
			ResourcesCard r = e.resources.GetComponent<FullResourcesCard>().card;
			r.titaniumObjs = r.uraniumObjs = r.creditsObjs = new[] { new GameObject(), new GameObject() };
			e.xpFullCard = Card<FullXpCard>("FullXpCard");
		});
	}

	// The battle scene's managers, with the prefabs that the scene's fields hold.
	private static void BattleScene()
	{
		// Replaces the prefab holder, so every prefab below goes under this scene's inactive
		// holder.
		_prefabs = new GameObject("prefabs");
		_prefabs.SetActive(false);
		GameObject scene = new GameObject("Battle");
		Sound(scene);
		scene.AddComponent<CameraControl>();
		scene.AddComponent<MegaManagerBattle>();
		scene.AddComponent<GridControl>();
		scene.AddComponent<SetStatsManager>();
		EffectsManager effects = scene.AddComponent<EffectsManager>();
		effects.meleeHit = Prefab("meleeHit");
		effects.lineForDragging = Prefab("line", typeof(LineRenderer));
		UIAndCreationControl ui = scene.AddComponent<UIAndCreationControl>();
		ui.slotPrefab = Prefab("slot", typeof(SlotControl));
		new GameObject("mesh02").transform.SetParent(ui.slotPrefab.transform);
		ui.unwalkablePrefab = Prefab("unwalkable");
		ObjectCreationManager objects = scene.AddComponent<ObjectCreationManager>();
		objects.objects = new GameObject[24];
		// The mortar prefab sits at MORTAR_ID with a Dummy_Shot_R child; the door is filled
		// through TestGame.Fill and used for all four doors.
		objects.objects[ObjectID.MORTAR_ID] = BattlePrefab("mortar", typeof(DefensesAnimationControl));
		Child(objects.objects[ObjectID.MORTAR_ID].transform, "Dummy_Shot_R");
		GameObject door = BattlePrefab("door", typeof(DoorsControl));
		TestGame.Fill(door.GetComponent<DoorsControl>(), 0);
		objects.objects[ObjectCreationManager.DOOR_ID] = door;
		objects.doors = new[] { door, door, door, door };
	}

	// The main camera with the sound manager and its sounds, as each scene holds them.
	private static void Sound(GameObject camera)
	{
		// The sound arrays are sized by the Sounds and Music enums so every value has a slot;
		// volumes stay 0 and the pitch range is (1, 1).
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		SoundManager sound = camera.AddComponent<SoundManager>();
		int sounds = Enum.GetValues(typeof(Sounds)).Length;
		sound.sounds = new AudioClip[sounds];
		sound.soundsVolume = new float[sounds];
		sound.soundsRandomPitch = Enumerable.Repeat(Vector2.one, sounds).ToArray();
		sound.musics = new AudioClip[Enum.GetValues(typeof(Music)).Length];
		sound.musicsVolume = new float[sound.musics.Length];
	}

	// The tutorial's arrow, pilot popups and see-through button, as the scene holds them: closed, kept with the tutorial between scenes.
	// A popup the scene holds closed.
	private static T Closed<T>() where T : Component
	{
		// The object is inactive before AddComponent, so the popup's Awake waits until something
		// opens it.
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	private static Transform Child(Transform parent, string name)
	{
		Transform child = new GameObject(name).transform;
		child.SetParent(parent);
		return child;
	}

	/// <summary>
	/// Relies on Prefab's mesh child: DragControl goes on it, and the movement and battle
	/// components on the root.
	/// </summary>
	private static GameObject BattlePrefab(string name, params Type[] components)
	{
		GameObject g = Prefab(name, components);
		g.transform.Find("mesh").gameObject.AddComponent<DragControl>();
		g.AddComponent<MoveAndSelectComponent>();
		g.AddComponent<BattleComponent>();
		return g;
	}

	// A prefab as the scene's fields hold it: kept under an inactive holder, so only its copies wake.
	private static GameObject Prefab(string name, params Type[] components)
	{
		// Parented under the inactive holder first, so none of the components added below wakes;
		// each prefab gets a mesh child with a BoxCollider, an ObjectID and a StatsControl before
		// the extra components in the given order.
		GameObject g = new GameObject(name);
		g.transform.SetParent(_prefabs.transform);
		new GameObject("mesh").AddComponent<BoxCollider>().transform.SetParent(g.transform);
		g.AddComponent<ObjectID>();
		g.AddComponent<StatsControl>();
		foreach (Type t in components)
			g.AddComponent(t);
		return g;
	}
}
